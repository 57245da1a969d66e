using ObdaLin;

namespace Valdevia
{
    partial class GP1EventView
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
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.grpDisplayedVals = new System.Windows.Forms.GroupBox();
            this.btnClearEvent = new System.Windows.Forms.Button();
            this.cklEvent = new CheckList();
            this.GraphEvent = new DataGraph();
            this.dgvEvent = new ObdaLin.DataGridViewNew();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.grpDisplayedVals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvEvent)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.grpDisplayedVals);
            this.splitContainer2.Panel1.Controls.Add(this.GraphEvent);
            this.splitContainer2.Panel1MinSize = 400;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.dgvEvent);
            this.splitContainer2.Panel2MinSize = 100;
            this.splitContainer2.Size = new System.Drawing.Size(995, 645);
            this.splitContainer2.SplitterDistance = 413;
            this.splitContainer2.TabIndex = 4;
            // 
            // grpDisplayedVals
            // 
            this.grpDisplayedVals.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.grpDisplayedVals.Controls.Add(this.cklEvent);
            this.grpDisplayedVals.Controls.Add(this.btnClearEvent);
            this.grpDisplayedVals.Location = new System.Drawing.Point(3, 3);
            this.grpDisplayedVals.Name = "grpDisplayedVals";
            this.grpDisplayedVals.Size = new System.Drawing.Size(188, 396);
            this.grpDisplayedVals.TabIndex = 2;
            this.grpDisplayedVals.TabStop = false;
            this.grpDisplayedVals.Text = "Displayed Values";
            // 
            // btnClearEvent
            // 
            this.btnClearEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClearEvent.Location = new System.Drawing.Point(49, 359);
            this.btnClearEvent.Name = "btnClearEvent";
            this.btnClearEvent.Size = new System.Drawing.Size(87, 31);
            this.btnClearEvent.TabIndex = 44;
            this.btnClearEvent.Text = "Clear Selection";
            this.btnClearEvent.UseVisualStyleBackColor = true;
            this.btnClearEvent.Click += new System.EventHandler(this.btnClearEvent_Click);
            // 
            // cklEvent
            // 
            this.cklEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cklEvent.Location = new System.Drawing.Point(6, 19);
            this.cklEvent.Name = "cklEvent";
            this.cklEvent.Size = new System.Drawing.Size(176, 336);
            this.cklEvent.TabIndex = 46;
            // 
            // GraphEvent
            // 
            this.GraphEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.GraphEvent.Location = new System.Drawing.Point(197, 2);
            this.GraphEvent.MinimumSize = new System.Drawing.Size(747, 400);
            this.GraphEvent.Name = "GraphEvent";
            this.GraphEvent.Size = new System.Drawing.Size(799, 413);
            this.GraphEvent.TabIndex = 1;
            // 
            // dgvEvent
            // 
            this.dgvEvent.AllowUserToAddRows = false;
            this.dgvEvent.AllowUserToDeleteRows = false;
            this.dgvEvent.AllowUserToOrderColumns = true;
            this.dgvEvent.AllowUserToResizeRows = false;
            this.dgvEvent.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgvEvent.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvEvent.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvEvent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvEvent.Location = new System.Drawing.Point(0, 0);
            this.dgvEvent.MultiSelect = false;
            this.dgvEvent.Name = "dgvEvent";
            this.dgvEvent.RowHeadersVisible = false;
            this.dgvEvent.RowTemplate.Height = 20;
            this.dgvEvent.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvEvent.Size = new System.Drawing.Size(993, 226);
            this.dgvEvent.TabIndex = 0;
            this.dgvEvent.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvEvent_CellEndEdit);
            this.dgvEvent.SelectionChanged += new System.EventHandler(this.dgvEvent_SelectionChanged);
            // 
            // GP1EventView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer2);
            this.Name = "GP1EventView";
            this.Size = new System.Drawing.Size(995, 645);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.grpDisplayedVals.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvEvent)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.GroupBox grpDisplayedVals;
        private CheckList cklEvent;
        private System.Windows.Forms.Button btnClearEvent;
        private DataGraph GraphEvent;
        private ObdaLin.DataGridViewNew dgvEvent;
    }
}
