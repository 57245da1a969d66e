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
            MessageDlg dlg = new MessageDlg();
            
            dlg.DisplayMessage = DisplayMessage;
            dlg.DialogType = Type;
            dlg.Text = Caption;

            // The user's choice is whatever ShowDialog returns for this owner.
            return dlg.ShowDialog(Owner);
        }
    }
}
