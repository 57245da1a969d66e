/*
 * Builds the About dialog entirely in code, with the name and version taken from the assembly that
 * holds this form. The controls have fixed bounds inside a 300 by 120 client area, so text longer
 * than its label does not widen the dialog.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Valdevia
{
    /// <summary>
    /// Help > About: the program's name and version, read from the assembly, and an OK button.
    /// </summary>
    public class AboutBox1 : Form
    {
        private Label lblProduct = new Label();
        private Label lblVersion = new Label();
        private Button btnOK = new Button();

        public AboutBox1()
        {
            AssemblyName name = typeof(AboutBox1).Assembly.GetName();

            Text = "About " + name.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 120);

            lblProduct.Text = name.Name;
            lblProduct.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            lblProduct.SetBounds(12, 12, 276, 24);
            lblVersion.Text = "Version " + name.Version;
            lblVersion.SetBounds(12, 44, 276, 20);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(213, 85, 75, 23);

            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            // Escape presses the same button, so Enter, Escape and a click all close the dialog
            // with OK.
            CancelButton = btnOK;
        }
    }
}
