using System.Drawing;
using System.Windows.Forms;

namespace ObdaLin
{
    /// <summary>
    /// The message box of both programs: shows DisplayMessage with the buttons that
    /// DialogType (MessagePopup.TYPE_*) names and returns the one pressed; closing the
    /// window gives Cancel.
    /// </summary>
    public class MessageDlg : Form
    {
        private Label lblMessage = new Label();
        private FlowLayoutPanel pnlButtons = new FlowLayoutPanel();

        public string DisplayMessage { get { return lblMessage.Text; } set { lblMessage.Text = value; } }
        public int DialogType = MessagePopup.TYPE_OK;

        public MessageDlg()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            lblMessage.AutoSize = true;
            lblMessage.MaximumSize = new Size(400, 0);
            lblMessage.Padding = new Padding(12);
            lblMessage.Dock = DockStyle.Top;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.AutoSize = true;
            pnlButtons.Dock = DockStyle.Bottom;
            Controls.Add(lblMessage);
            Controls.Add(pnlButtons);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            switch (DialogType)
            {
                case MessagePopup.TYPE_OK_CANCEL:
                    AddButtons(DialogResult.OK, DialogResult.Cancel);
                    break;
                case MessagePopup.TYPE_YES_NO:
                    AddButtons(DialogResult.Yes, DialogResult.No);
                    break;
                case MessagePopup.TYPE_YES_NO_CANCEL:
                    AddButtons(DialogResult.Yes, DialogResult.No, DialogResult.Cancel);
                    break;
                default:
                    AddButtons(DialogResult.OK);
                    break;
            }
            // Sized from the measured text: under Mono an auto-sized form gives its docked label
            // and buttons no width, a wrapped auto-size label comes out a line short, and an
            // auto-sized button row grows to two rows under the label.
            AutoSize = false;
            lblMessage.AutoSize = false;
            Size text = TextRenderer.MeasureText(DisplayMessage, lblMessage.Font, new Size(376, 0), TextFormatFlags.WordBreak);
            Size buttons = pnlButtons.GetPreferredSize(Size.Empty);
            pnlButtons.AutoSize = false;
            pnlButtons.Height = buttons.Height;
            lblMessage.Height = text.Height + 24;
            ClientSize = new Size(System.Math.Max(text.Width + 24, buttons.Width), lblMessage.Height + buttons.Height);
            base.OnLoad(e);
        }

        private void AddButtons(params DialogResult[] results)
        {
            // The panel lays out right to left, so the last button is added first.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                Button btn = new Button();
                btn.Text = results[i].ToString();
                btn.DialogResult = results[i];
                pnlButtons.Controls.Add(btn);
                if (i == 0) AcceptButton = btn;
            }
        }
    }
}
