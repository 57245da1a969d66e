using System;

namespace ObdaLin
{
    public class MessagePopup
    {
        /// <summary>
        /// These values are passed as Type and handed unchanged to the dialog as DialogType.
        /// </summary>
        public const int TYPE_OK = 0;
        public const int TYPE_OK_CANCEL = 1;
        public const int TYPE_YES_NO = 2;
        public const int TYPE_YES_NO_CANCEL = 3;
        
        public static System.Windows.Forms.DialogResult Show(System.Windows.Forms.IWin32Window Owner, string DisplayMessage)
        {
            // The short form uses an empty caption and the plain OK button set.
            return (MessagePopup.Show(Owner, DisplayMessage, "", MessagePopup.TYPE_OK));
        }
        public static System.Windows.Forms.DialogResult Show(System.Windows.Forms.IWin32Window Owner, string DisplayMessage, string Caption, int Type)
        {
            using (MessageDlg dlg = new MessageDlg())
            {
                dlg.DisplayMessage = DisplayMessage;
                dlg.DialogType = Type;
                dlg.Text = Caption;

                // The user's choice is whatever ShowDialog returns for this owner. The dialog is
                // disposed once it closes.
                return dlg.ShowDialog(Owner);
            }
        }
        /// <summary>
        /// The WinForms button sets are mapped to the TYPE_ values, whose numbers differ (YesNo is
        /// 4 there and TYPE_YES_NO is 2); a set with no TYPE_ value shows OK.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(System.Windows.Forms.IWin32Window Owner, string DisplayMessage, string Caption, System.Windows.Forms.MessageBoxButtons Buttons)
        {
            int Type;
            switch (Buttons)
            {
                case System.Windows.Forms.MessageBoxButtons.OKCancel:
                    Type = MessagePopup.TYPE_OK_CANCEL;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNo:
                    Type = MessagePopup.TYPE_YES_NO;
                    break;
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    Type = MessagePopup.TYPE_YES_NO_CANCEL;
                    break;
                default:
                    Type = MessagePopup.TYPE_OK;
                    break;
            }
            return (MessagePopup.Show(Owner, DisplayMessage, Caption, Type));
        }
    }
}
