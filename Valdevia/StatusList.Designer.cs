namespace Valdevia
{
    partial class StatusList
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
            this.viewer1 = new PictureViewer.Viewer();
            this.SuspendLayout();
            // 
            // viewer1
            // 
            this.viewer1.AutoScroll = true;
            this.viewer1.BackColor = System.Drawing.Color.White;
            this.viewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewer1.Image = null;
            this.viewer1.ImageSizeMode = PictureViewer.SizeMode.Scrollable;
            this.viewer1.Location = new System.Drawing.Point(0, 0);
            this.viewer1.Name = "viewer1";
            this.viewer1.Size = new System.Drawing.Size(261, 218);
            this.viewer1.TabIndex = 0;
            // 
            // StatusList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.viewer1);
            this.Name = "StatusList";
            this.Size = new System.Drawing.Size(261, 218);
            this.ResumeLayout(false);

        }

        #endregion

        private PictureViewer.Viewer viewer1;


    }
}
