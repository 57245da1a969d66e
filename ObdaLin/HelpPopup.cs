/*
 * Shows a help popup for a control: the two shorter overloads pass empty strings for the error
 * message and, in the first, the value range, then the five-argument overload fills a new Popup
 * and shows it.
 */
using System.Windows.Forms;

namespace ObdaLin
{
    public class HelpPopup
    {
        public static void DisplayHelpPopup(Control ctrl, string Description, string DescriptionLabel)
        {
            HelpPopup.DisplayHelpPopup(ctrl /*owner */, "" /*ErrorMessage*/, Description, DescriptionLabel, "" /*ValueRange*/);
        }
        public static void DisplayHelpPopup(Control ctrl, string Description, string DescriptionLabel, string ValueRange)
        {
            HelpPopup.DisplayHelpPopup(ctrl /*owner */, "" /*ErrorMessage*/, Description, DescriptionLabel, ValueRange);
        }
        public static void DisplayHelpPopup(Control ctrl, string ErrorMessage, string Description, string DescriptionLabel, string ValueRange)
        {
            Popup popup = new Popup();

            // Every field is assigned before Show, so the values are in place when the popup
            // opens.
            popup.ctrl = ctrl;
            popup.Description = Description;
            popup.ErrorMessage = ErrorMessage;
            popup.ValueRange = ValueRange;
            popup.DescriptionLabel = DescriptionLabel;

            // The same control is both stored on the popup and passed to Show as its owner.
            popup.Show(ctrl);
        }
    }
}
