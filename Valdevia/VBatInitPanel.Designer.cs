namespace Valdevia
{
    partial class VBatInitPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabSettings.SuspendLayout();
            this.pnlMeasurement.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageAlerts
            // 
            this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
            this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
            // 
            // VBatInitPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VBatInitPanel";
            this.tabSettings.ResumeLayout(false);
            this.pnlMeasurement.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
