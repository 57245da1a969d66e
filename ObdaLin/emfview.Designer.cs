namespace ObdaLin
{
    partial class emfview
    {
        private System.ComponentModel.IContainer components = null;

        private VScrollBarNoKey vScroll;
        private ScrollPannel pnlDoc;

        public System.Collections.Generic.List<System.Drawing.Imaging.Metafile> pages = new System.Collections.Generic.List<System.Drawing.Imaging.Metafile>();

        float ScaleRatio = 1.0F;
        public int DocWidth = 2550;
        public int DocHeight = 3300;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            pnlDoc = new ScrollPannel();
            vScroll = new VScrollBarNoKey();
            SuspendLayout();
            pnlDoc.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlDoc.Location = new System.Drawing.Point(0, 0);
            pnlDoc.Name = "pnlDoc";
            pnlDoc.Size = new System.Drawing.Size(350, 302);
            pnlDoc.TabIndex = 1;
            pnlDoc.MouseEnter += pnlDoc_MouseEnter;
            pnlDoc.Paint += pnlDoc_Paint;
            vScroll.Dock = System.Windows.Forms.DockStyle.Right;
            vScroll.Location = new System.Drawing.Point(350, 0);
            vScroll.Name = "vScroll";
            vScroll.Size = new System.Drawing.Size(18, 302);
            vScroll.TabIndex = 0;
            vScroll.Scroll += vScroll_Scroll;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnlDoc);
            Controls.Add(vScroll);
            Name = "emfview";
            Size = new System.Drawing.Size(368, 302);
            Resize += emfview_Resize;
            ResumeLayout(false);
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            int NewValue = vScroll.Value;
            if (vScroll.Enabled == true)
            {
                switch (keyData)
                {
                    case (System.Windows.Forms.Keys.Up):
                        {
                            NewValue -= vScroll.SmallChange;
                            break;
                        }

                    case (System.Windows.Forms.Keys.Down):
                        {
                            NewValue += vScroll.SmallChange;
                            break;
                        }

                    case (System.Windows.Forms.Keys.PageUp):
                        {
                            NewValue -= vScroll.LargeChange;
                            break;
                        }

                    case (System.Windows.Forms.Keys.PageDown):
                        {
                            NewValue += vScroll.LargeChange;
                            break;
                        }

                    case (System.Windows.Forms.Keys.Home):
                        {
                            NewValue = 0;
                            break;
                        }

                    case (System.Windows.Forms.Keys.End):
                        {
                            NewValue = vScroll.Maximum;
                            break;
                        }
                }

                SetScrollBar(NewValue);
                pnlDoc.Invalidate();
            }

            return base.ProcessDialogKey(keyData);
        }
    }
}
