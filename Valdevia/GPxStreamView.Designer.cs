namespace Valdevia
{
    partial class GPxStreamView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.grpDisplayedVals = new System.Windows.Forms.GroupBox();
            this.cklStream = new Valdevia.CheckList();
            this.GraphStream = new Valdevia.DataGraph();
            this.dgvStream = new ObdaLin.DataGridViewNew();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.grpDisplayedVals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStream)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            // Docked, the graph filling what the group box leaves, so it stays inside the panel.
            this.splitContainer1.Panel1.Controls.Add(this.GraphStream);
            this.splitContainer1.Panel1.Controls.Add(this.grpDisplayedVals);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(3);
            this.splitContainer1.Panel1MinSize = 400;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgvStream);
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new System.Drawing.Size(995, 645);
            this.splitContainer1.SplitterDistance = 413;
            this.splitContainer1.TabIndex = 0;
            // 
            // grpDisplayedVals
            // 
            this.grpDisplayedVals.Dock = System.Windows.Forms.DockStyle.Left;
            this.grpDisplayedVals.Controls.Add(this.cklStream);
            this.grpDisplayedVals.Location = new System.Drawing.Point(3, 3);
            this.grpDisplayedVals.Name = "grpDisplayedVals";
            this.grpDisplayedVals.Size = new System.Drawing.Size(188, 396);
            this.grpDisplayedVals.TabIndex = 2;
            this.grpDisplayedVals.TabStop = false;
            this.grpDisplayedVals.Text = "Displayed Values";
            // 
            // cklStream
            // 
            this.cklStream.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cklStream.Location = new System.Drawing.Point(6, 19);
            this.cklStream.Name = "cklStream";
            this.cklStream.Size = new System.Drawing.Size(176, 371);
            this.cklStream.TabIndex = 0;
            // 
            // GraphStream
            // 
            this.GraphStream.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GraphStream.Location = new System.Drawing.Point(197, 2);
            this.GraphStream.MinimumSize = new System.Drawing.Size(747, 400);
            this.GraphStream.Name = "GraphStream";
            this.GraphStream.Size = new System.Drawing.Size(799, 413);
            this.GraphStream.TabIndex = 1;
            // 
            // dgvStream
            // 
            this.dgvStream.AllowUserToAddRows = false;
            this.dgvStream.AllowUserToDeleteRows = false;
            this.dgvStream.AllowUserToResizeRows = false;
            this.dgvStream.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgvStream.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvStream.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvStream.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvStream.Location = new System.Drawing.Point(0, 0);
            this.dgvStream.MultiSelect = false;
            this.dgvStream.Name = "dgvStream";
            this.dgvStream.RowHeadersVisible = false;
            this.dgvStream.RowTemplate.Height = 20;
            this.dgvStream.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvStream.Size = new System.Drawing.Size(993, 226);
            this.dgvStream.TabIndex = 0;
            this.dgvStream.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvStream_CellEndEdit);
            this.dgvStream.SelectionChanged += new System.EventHandler(this.dgvStream_SelectionChanged);
            // 
            // GPxStreamView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "GPxStreamView";
            this.Size = new System.Drawing.Size(995, 645);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.grpDisplayedVals.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvStream)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox grpDisplayedVals;
        private CheckList cklStream;
        private DataGraph GraphStream;
        private ObdaLin.DataGridViewNew dgvStream;
    }
}
