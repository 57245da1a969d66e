using System.Drawing;
using System.Windows.Forms;

namespace ObdaLin
{
    /// <summary>
    /// A small help window shown beside ctrl with the description, the error and the valid
    /// range; it closes itself when clicked or when it loses focus.
    /// </summary>
    public class Popup : Form
    {
        public Control ctrl;
        public string Description = "";
        public string ErrorMessage = "";
        public string ValueRange = "";
        public string DescriptionLabel = "";

        private Label lblText = new Label();

        public Popup()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Info;
            lblText.Padding = new Padding(6);
            lblText.Click += delegate { Close(); };
            Controls.Add(lblText);
            Deactivate += delegate { Close(); };
        }

        protected override void OnLoad(System.EventArgs e)
        {
            Text = DescriptionLabel;
            string s = Description;
            if (ErrorMessage != "") s = ErrorMessage + "\n\n" + s;
            if (ValueRange != "") s += "\n\n" + ValueRange;
            lblText.Text = s;
            // Sized from the measured text; a wrapped auto-size label comes out a line short on Mono.
            Size text = TextRenderer.MeasureText(s, lblText.Font, new Size(320, 0), TextFormatFlags.WordBreak);
            lblText.Size = new Size(text.Width + 12, text.Height + 12);
            if (ctrl != null)
                Location = ctrl.PointToScreen(new Point(ctrl.Width, 0));
            base.OnLoad(e);
        }
    }
}
