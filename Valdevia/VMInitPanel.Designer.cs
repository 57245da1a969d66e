namespace Valdevia
{
    partial class VMInitPanel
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
            this.label43 = new System.Windows.Forms.Label();
            this.VM_txtBaseline = new ObdaLin.ValidTextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.VM_chkABSEnable = new System.Windows.Forms.CheckBox();
            this.label41 = new System.Windows.Forms.Label();
            this.VM_txtAlertMax = new ObdaLin.ValidTextBox();
            this.label42 = new System.Windows.Forms.Label();
            this.VM_chkAlertMax = new System.Windows.Forms.CheckBox();
            this.VM_txtAlertAverage = new ObdaLin.ValidTextBox();
            this.VM_chkAlertAverage = new System.Windows.Forms.CheckBox();
            this.chkMeasAverage = new ObdaLin.BGCheckBox();
            this.chkMeasMax = new ObdaLin.BGCheckBox();
            this.chkMeasThresholdCount = new ObdaLin.BGCheckBox();
            this.grpThresholdCount = new System.Windows.Forms.GroupBox();
            this.VM_txtSetTCDuration = new ObdaLin.ValidTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.VM_txtSetTCThresh = new ObdaLin.ValidTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.VM_chkAlertThresholdCount = new System.Windows.Forms.CheckBox();
            this.VM_txtAlertTC = new ObdaLin.ValidTextBox();
            this.tabSettings.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.tabPageAlerts.SuspendLayout();
            this.pnlMeasurement.SuspendLayout();
            this.tabPageMeasurements.SuspendLayout();
            this.grpThresholdCount.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSettings
            // 
            this.tabSettings.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.grpThresholdCount);
            this.tabPageSettings.Controls.Add(this.label43);
            this.tabPageSettings.Controls.Add(this.VM_txtBaseline);
            this.tabPageSettings.Controls.Add(this.label44);
            this.tabPageSettings.Controls.Add(this.VM_chkABSEnable);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageAlerts
            // 
            this.tabPageAlerts.Controls.Add(this.VM_chkAlertThresholdCount);
            this.tabPageAlerts.Controls.Add(this.VM_txtAlertTC);
            this.tabPageAlerts.Controls.Add(this.label41);
            this.tabPageAlerts.Controls.Add(this.VM_txtAlertMax);
            this.tabPageAlerts.Controls.Add(this.label42);
            this.tabPageAlerts.Controls.Add(this.VM_chkAlertMax);
            this.tabPageAlerts.Controls.Add(this.VM_txtAlertAverage);
            this.tabPageAlerts.Controls.Add(this.VM_chkAlertAverage);
            this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
            this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageMeasurements
            // 
            this.tabPageMeasurements.Controls.Add(this.chkMeasThresholdCount);
            this.tabPageMeasurements.Controls.Add(this.chkMeasAverage);
            this.tabPageMeasurements.Controls.Add(this.chkMeasMax);
            this.tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
            this.tabPageMeasurements.Size = new System.Drawing.Size(352, 213);
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(88, 63);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(50, 13);
            this.label43.TabIndex = 45;
            this.label43.Text = "Baseline:";
            // 
            // VM_txtBaseline
            // 
            this.VM_txtBaseline.BackColor = System.Drawing.SystemColors.Window;
            this.VM_txtBaseline.BlankValid = true;
            this.VM_txtBaseline.Location = new System.Drawing.Point(144, 60);
            this.VM_txtBaseline.Name = "VM_txtBaseline";
            this.VM_txtBaseline.Size = new System.Drawing.Size(55, 20);
            this.VM_txtBaseline.TabIndex = 1;
            this.VM_txtBaseline.Text = "0";
            this.VM_txtBaseline.Value = 0;
            this.VM_txtBaseline.ValueMax = 0;
            this.VM_txtBaseline.ValueMaxEnable = false;
            this.VM_txtBaseline.ValueMin = 0;
            this.VM_txtBaseline.ValueMinEnable = false;
            this.VM_txtBaseline.ValuePlaces = 2;
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(201, 63);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(13, 13);
            this.label44.TabIndex = 44;
            this.label44.Text = "g";
            // 
            // VM_chkABSEnable
            // 
            this.VM_chkABSEnable.AutoSize = true;
            this.VM_chkABSEnable.Checked = true;
            this.VM_chkABSEnable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.VM_chkABSEnable.Location = new System.Drawing.Point(116, 28);
            this.VM_chkABSEnable.Name = "VM_chkABSEnable";
            this.VM_chkABSEnable.Size = new System.Drawing.Size(101, 17);
            this.VM_chkABSEnable.TabIndex = 0;
            this.VM_chkABSEnable.Text = "Rectify baseline";
            this.VM_chkABSEnable.UseVisualStyleBackColor = true;
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(213, 96);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(13, 13);
            this.label41.TabIndex = 40;
            this.label41.Text = "g";
            // 
            // VM_txtAlertMax
            // 
            this.VM_txtAlertMax.BackColor = System.Drawing.SystemColors.Window;
            this.VM_txtAlertMax.BlankValid = true;
            this.VM_txtAlertMax.Location = new System.Drawing.Point(155, 69);
            this.VM_txtAlertMax.Name = "VM_txtAlertMax";
            this.VM_txtAlertMax.Size = new System.Drawing.Size(55, 20);
            this.VM_txtAlertMax.TabIndex = 1;
            this.VM_txtAlertMax.Text = "0";
            this.VM_txtAlertMax.Value = 0;
            this.VM_txtAlertMax.ValueMax = 0;
            this.VM_txtAlertMax.ValueMaxEnable = false;
            this.VM_txtAlertMax.ValueMin = 0;
            this.VM_txtAlertMax.ValueMinEnable = false;
            this.VM_txtAlertMax.ValuePlaces = 2;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(212, 72);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(13, 13);
            this.label42.TabIndex = 39;
            this.label42.Text = "g";
            // 
            // VM_chkAlertMax
            // 
            this.VM_chkAlertMax.AutoSize = true;
            this.VM_chkAlertMax.Location = new System.Drawing.Point(84, 71);
            this.VM_chkAlertMax.Name = "VM_chkAlertMax";
            this.VM_chkAlertMax.Size = new System.Drawing.Size(46, 17);
            this.VM_chkAlertMax.TabIndex = 0;
            this.VM_chkAlertMax.Text = "Max";
            this.VM_chkAlertMax.UseVisualStyleBackColor = true;
            // 
            // VM_txtAlertAverage
            // 
            this.VM_txtAlertAverage.BackColor = System.Drawing.SystemColors.Window;
            this.VM_txtAlertAverage.BlankValid = true;
            this.VM_txtAlertAverage.Location = new System.Drawing.Point(156, 93);
            this.VM_txtAlertAverage.Name = "VM_txtAlertAverage";
            this.VM_txtAlertAverage.Size = new System.Drawing.Size(55, 20);
            this.VM_txtAlertAverage.TabIndex = 3;
            this.VM_txtAlertAverage.Text = "0";
            this.VM_txtAlertAverage.Value = 0;
            this.VM_txtAlertAverage.ValueMax = 0;
            this.VM_txtAlertAverage.ValueMaxEnable = false;
            this.VM_txtAlertAverage.ValueMin = 0;
            this.VM_txtAlertAverage.ValueMinEnable = false;
            this.VM_txtAlertAverage.ValuePlaces = 2;
            // 
            // VM_chkAlertAverage
            // 
            this.VM_chkAlertAverage.AutoSize = true;
            this.VM_chkAlertAverage.Location = new System.Drawing.Point(84, 95);
            this.VM_chkAlertAverage.Name = "VM_chkAlertAverage";
            this.VM_chkAlertAverage.Size = new System.Drawing.Size(66, 17);
            this.VM_chkAlertAverage.TabIndex = 2;
            this.VM_chkAlertAverage.Text = "Average";
            this.VM_chkAlertAverage.UseVisualStyleBackColor = true;
            // 
            // chkMeasAverage
            // 
            this.chkMeasAverage.AutoSize = true;
            this.chkMeasAverage.Checked = true;
            this.chkMeasAverage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasAverage.Location = new System.Drawing.Point(112, 78);
            this.chkMeasAverage.Name = "chkMeasAverage";
            this.chkMeasAverage.Size = new System.Drawing.Size(66, 17);
            this.chkMeasAverage.TabIndex = 1;
            this.chkMeasAverage.Text = "Average";
            this.chkMeasAverage.UseVisualStyleBackColor = true;
            // 
            // chkMeasMax
            // 
            this.chkMeasMax.AutoSize = true;
            this.chkMeasMax.Checked = true;
            this.chkMeasMax.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasMax.Location = new System.Drawing.Point(112, 55);
            this.chkMeasMax.Name = "chkMeasMax";
            this.chkMeasMax.Size = new System.Drawing.Size(46, 17);
            this.chkMeasMax.TabIndex = 0;
            this.chkMeasMax.Text = "Max";
            this.chkMeasMax.UseVisualStyleBackColor = true;
            // 
            // chkMeasThresholdCount
            // 
            this.chkMeasThresholdCount.AutoSize = true;
            this.chkMeasThresholdCount.Checked = true;
            this.chkMeasThresholdCount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasThresholdCount.Location = new System.Drawing.Point(112, 101);
            this.chkMeasThresholdCount.Name = "chkMeasThresholdCount";
            this.chkMeasThresholdCount.Size = new System.Drawing.Size(104, 17);
            this.chkMeasThresholdCount.TabIndex = 4;
            this.chkMeasThresholdCount.Text = "Threshold Count";
            this.chkMeasThresholdCount.UseVisualStyleBackColor = true;
            // 
            // grpThresholdCount
            // 
            this.grpThresholdCount.Controls.Add(this.VM_txtSetTCDuration);
            this.grpThresholdCount.Controls.Add(this.label5);
            this.grpThresholdCount.Controls.Add(this.label6);
            this.grpThresholdCount.Controls.Add(this.VM_txtSetTCThresh);
            this.grpThresholdCount.Controls.Add(this.label1);
            this.grpThresholdCount.Controls.Add(this.label2);
            this.grpThresholdCount.Location = new System.Drawing.Point(79, 96);
            this.grpThresholdCount.Name = "grpThresholdCount";
            this.grpThresholdCount.Size = new System.Drawing.Size(155, 78);
            this.grpThresholdCount.TabIndex = 46;
            this.grpThresholdCount.TabStop = false;
            this.grpThresholdCount.Text = "Threshold Counter";
            // 
            // VM_txtSetTCDuration
            // 
            this.VM_txtSetTCDuration.BackColor = System.Drawing.SystemColors.Window;
            this.VM_txtSetTCDuration.BlankValid = false;
            this.VM_txtSetTCDuration.Location = new System.Drawing.Point(64, 47);
            this.VM_txtSetTCDuration.Name = "VM_txtSetTCDuration";
            this.VM_txtSetTCDuration.Size = new System.Drawing.Size(55, 20);
            this.VM_txtSetTCDuration.TabIndex = 52;
            this.VM_txtSetTCDuration.Text = "0";
            this.VM_txtSetTCDuration.Value = 0;
            this.VM_txtSetTCDuration.ValueMax = 0;
            this.VM_txtSetTCDuration.ValueMaxEnable = false;
            this.VM_txtSetTCDuration.ValueMin = 0;
            this.VM_txtSetTCDuration.ValueMinEnable = false;
            this.VM_txtSetTCDuration.ValuePlaces = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 50);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 54;
            this.label5.Text = "Duration:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(121, 50);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(12, 13);
            this.label6.TabIndex = 53;
            this.label6.Text = "s";
            // 
            // VM_txtSetTCThresh
            // 
            this.VM_txtSetTCThresh.BackColor = System.Drawing.SystemColors.Window;
            this.VM_txtSetTCThresh.BlankValid = false;
            this.VM_txtSetTCThresh.Location = new System.Drawing.Point(64, 19);
            this.VM_txtSetTCThresh.Name = "VM_txtSetTCThresh";
            this.VM_txtSetTCThresh.Size = new System.Drawing.Size(55, 20);
            this.VM_txtSetTCThresh.TabIndex = 46;
            this.VM_txtSetTCThresh.Text = "0";
            this.VM_txtSetTCThresh.Value = 0;
            this.VM_txtSetTCThresh.ValueMax = 0;
            this.VM_txtSetTCThresh.ValueMaxEnable = false;
            this.VM_txtSetTCThresh.ValueMin = 0;
            this.VM_txtSetTCThresh.ValueMinEnable = false;
            this.VM_txtSetTCThresh.ValuePlaces = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 48;
            this.label1.Text = "Max:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(121, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(13, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "g";
            // 
            // VM_chkAlertThresholdCount
            // 
            this.VM_chkAlertThresholdCount.AutoSize = true;
            this.VM_chkAlertThresholdCount.Location = new System.Drawing.Point(84, 119);
            this.VM_chkAlertThresholdCount.Name = "VM_chkAlertThresholdCount";
            this.VM_chkAlertThresholdCount.Size = new System.Drawing.Size(104, 17);
            this.VM_chkAlertThresholdCount.TabIndex = 51;
            this.VM_chkAlertThresholdCount.Text = "Threshold Count";
            this.VM_chkAlertThresholdCount.UseVisualStyleBackColor = true;
            // 
            // VM_txtAlertTC
            // 
            this.VM_txtAlertTC.BackColor = System.Drawing.SystemColors.Window;
            this.VM_txtAlertTC.BlankValid = false;
            this.VM_txtAlertTC.Location = new System.Drawing.Point(194, 117);
            this.VM_txtAlertTC.Name = "VM_txtAlertTC";
            this.VM_txtAlertTC.Size = new System.Drawing.Size(55, 20);
            this.VM_txtAlertTC.TabIndex = 52;
            this.VM_txtAlertTC.Text = "0";
            this.VM_txtAlertTC.Value = 0;
            this.VM_txtAlertTC.ValueMax = 0;
            this.VM_txtAlertTC.ValueMaxEnable = false;
            this.VM_txtAlertTC.ValueMin = 0;
            this.VM_txtAlertTC.ValueMinEnable = false;
            this.VM_txtAlertTC.ValuePlaces = 2;
            // 
            // VMInitPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VMInitPanel";
            this.tabSettings.ResumeLayout(false);
            this.tabPageSettings.ResumeLayout(false);
            this.tabPageSettings.PerformLayout();
            this.tabPageAlerts.ResumeLayout(false);
            this.tabPageAlerts.PerformLayout();
            this.pnlMeasurement.ResumeLayout(false);
            this.tabPageMeasurements.ResumeLayout(false);
            this.tabPageMeasurements.PerformLayout();
            this.grpThresholdCount.ResumeLayout(false);
            this.grpThresholdCount.PerformLayout();
            this.ResumeLayout(false);

		}

        #endregion

        private System.Windows.Forms.Label label43;
        private ObdaLin.ValidTextBox VM_txtBaseline;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.CheckBox VM_chkABSEnable;
        private System.Windows.Forms.Label label41;
        private ObdaLin.ValidTextBox VM_txtAlertMax;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.CheckBox VM_chkAlertMax;
        private ObdaLin.ValidTextBox VM_txtAlertAverage;
        private System.Windows.Forms.CheckBox VM_chkAlertAverage;
        private ObdaLin.BGCheckBox chkMeasAverage;
        private ObdaLin.BGCheckBox chkMeasMax;
        private ObdaLin.BGCheckBox chkMeasThresholdCount;
        private System.Windows.Forms.GroupBox grpThresholdCount;
        private ObdaLin.ValidTextBox VM_txtSetTCDuration;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private ObdaLin.ValidTextBox VM_txtSetTCThresh;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox VM_chkAlertThresholdCount;
        private ObdaLin.ValidTextBox VM_txtAlertTC;
    }
}
