/*
 * Drives a panel with a threshold in g, a duration in seconds, an alert count and two measurement
 * choices, placing its controls on the settings, alerts and measurements tabs it inherits from
 * MeasurementPanel. Callers push values in through the Set methods and read them back through the
 * Get methods, and each Set method ends by calling ValidateParameters. The Validate overrides
 * report whether each tab's inputs are acceptable. The measurements check also ties the duration
 * box and the alert checkbox to the Count checkbox, and the alert checkbox in turn ties in the
 * alert count box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObdaLin;
using static Dormelia.ttr;

namespace Valdevia
{
    public class NZGInitPanel : MeasurementPanel
    {
        private Label label45;
        private ValidTextBox NZG_txtThresh;
        private Label label46;
        private ValidTextBox NZG_txtDuration;
        private Label label47;
        private Label label48;
        private ValidTextBox NZG_txtAlertCount;
        private CheckBox NZG_chkAlertEnable;
        private BGCheckBox chkMeasDuration;
        private BGCheckBox chkMeasCount;
        private Label label1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer container only on an explicit dispose, then lets the base panel
        /// clean up its own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the panel's own controls to the inherited tab pages while their layout is
        /// suspended. The text boxes start blank-valid with no minimum or maximum enforced, so the
        /// real ranges exist only after SetSettings and SetAlerts call InitValues.
        /// </summary>
        private void InitializeComponent()
        {
            this.label45 = new System.Windows.Forms.Label();
            this.NZG_txtThresh = new ObdaLin.ValidTextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.NZG_txtDuration = new ObdaLin.ValidTextBox();
            this.label47 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.NZG_txtAlertCount = new ObdaLin.ValidTextBox();
            this.NZG_chkAlertEnable = new System.Windows.Forms.CheckBox();
            this.chkMeasDuration = new ObdaLin.BGCheckBox();
            this.chkMeasCount = new ObdaLin.BGCheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabSettings.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.tabPageAlerts.SuspendLayout();
            this.pnlMeasurement.SuspendLayout();
            this.tabPageMeasurements.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSettings
            // 
            this.tabSettings.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.label45);
            this.tabPageSettings.Controls.Add(this.NZG_txtThresh);
            this.tabPageSettings.Controls.Add(this.label46);
            this.tabPageSettings.Controls.Add(this.NZG_txtDuration);
            this.tabPageSettings.Controls.Add(this.label47);
            this.tabPageSettings.Controls.Add(this.label48);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageAlerts
            // 
            this.tabPageAlerts.Controls.Add(this.label1);
            this.tabPageAlerts.Controls.Add(this.NZG_txtAlertCount);
            this.tabPageAlerts.Controls.Add(this.NZG_chkAlertEnable);
            this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
            this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageMeasurements
            // 
            this.tabPageMeasurements.Controls.Add(this.chkMeasDuration);
            this.tabPageMeasurements.Controls.Add(this.chkMeasCount);
            this.tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
            this.tabPageMeasurements.Size = new System.Drawing.Size(352, 213);
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(208, 87);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(12, 13);
            this.label45.TabIndex = 42;
            this.label45.Text = "s";
            // 
            // NZG_txtThresh
            // 
            this.NZG_txtThresh.BackColor = System.Drawing.SystemColors.Window;
            this.NZG_txtThresh.BlankValid = true;
            this.NZG_txtThresh.Location = new System.Drawing.Point(151, 49);
            this.NZG_txtThresh.Name = "NZG_txtThresh";
            this.NZG_txtThresh.Size = new System.Drawing.Size(55, 20);
            this.NZG_txtThresh.TabIndex = 0;
            this.NZG_txtThresh.Text = "0";
            this.NZG_txtThresh.Value = 0D;
            this.NZG_txtThresh.ValueMax = 0D;
            this.NZG_txtThresh.ValueMaxEnable = false;
            this.NZG_txtThresh.ValueMin = 0D;
            this.NZG_txtThresh.ValueMinEnable = false;
            this.NZG_txtThresh.ValuePlaces = 2;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(208, 52);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(13, 13);
            this.label46.TabIndex = 41;
            this.label46.Text = "g";
            // 
            // NZG_txtDuration
            // 
            this.NZG_txtDuration.BackColor = System.Drawing.SystemColors.Window;
            this.NZG_txtDuration.BlankValid = true;
            this.NZG_txtDuration.Location = new System.Drawing.Point(151, 84);
            this.NZG_txtDuration.Name = "NZG_txtDuration";
            this.NZG_txtDuration.Size = new System.Drawing.Size(55, 20);
            this.NZG_txtDuration.TabIndex = 1;
            this.NZG_txtDuration.Text = "0";
            this.NZG_txtDuration.Value = 0D;
            this.NZG_txtDuration.ValueMax = 0D;
            this.NZG_txtDuration.ValueMaxEnable = false;
            this.NZG_txtDuration.ValueMin = 0D;
            this.NZG_txtDuration.ValueMinEnable = false;
            this.NZG_txtDuration.ValuePlaces = 2;
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(88, 52);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(57, 13);
            this.label47.TabIndex = 40;
            this.label47.Text = "Threshold:";
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(95, 87);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(50, 13);
            this.label48.TabIndex = 39;
            this.label48.Text = "Duration:";
            // 
            // NZG_txtAlertCount
            // 
            this.NZG_txtAlertCount.BackColor = System.Drawing.SystemColors.Window;
            this.NZG_txtAlertCount.BlankValid = true;
            this.NZG_txtAlertCount.Location = new System.Drawing.Point(149, 73);
            this.NZG_txtAlertCount.Name = "NZG_txtAlertCount";
            this.NZG_txtAlertCount.Size = new System.Drawing.Size(55, 20);
            this.NZG_txtAlertCount.TabIndex = 1;
            this.NZG_txtAlertCount.Text = "0";
            this.NZG_txtAlertCount.Value = 0D;
            this.NZG_txtAlertCount.ValueMax = 0D;
            this.NZG_txtAlertCount.ValueMaxEnable = false;
            this.NZG_txtAlertCount.ValueMin = 0D;
            this.NZG_txtAlertCount.ValueMinEnable = false;
            this.NZG_txtAlertCount.ValuePlaces = 2;
            // 
            // NZG_chkAlertEnable
            // 
            this.NZG_chkAlertEnable.AutoSize = true;
            this.NZG_chkAlertEnable.Location = new System.Drawing.Point(84, 75);
            this.NZG_chkAlertEnable.Name = "NZG_chkAlertEnable";
            this.NZG_chkAlertEnable.Size = new System.Drawing.Size(59, 17);
            this.NZG_chkAlertEnable.TabIndex = 0;
            this.NZG_chkAlertEnable.Text = "Enable";
            this.NZG_chkAlertEnable.UseVisualStyleBackColor = true;
            // 
            // chkMeasDuration
            // 
            this.chkMeasDuration.AutoSize = true;
            this.chkMeasDuration.Checked = true;
            this.chkMeasDuration.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasDuration.Location = new System.Drawing.Point(106, 73);
            this.chkMeasDuration.Name = "chkMeasDuration";
            this.chkMeasDuration.Size = new System.Drawing.Size(89, 17);
            this.chkMeasDuration.TabIndex = 1;
            this.chkMeasDuration.Text = "Max Duration";
            this.chkMeasDuration.UseVisualStyleBackColor = true;
            // 
            // chkMeasCount
            // 
            this.chkMeasCount.AutoSize = true;
            this.chkMeasCount.Checked = true;
            this.chkMeasCount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasCount.Location = new System.Drawing.Point(106, 50);
            this.chkMeasCount.Name = "chkMeasCount";
            this.chkMeasCount.Size = new System.Drawing.Size(54, 17);
            this.chkMeasCount.TabIndex = 0;
            this.chkMeasCount.Text = "Count";
            this.chkMeasCount.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(206, 76);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 42;
            this.label1.Text = "Count";
            // 
            // NZGInitPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NZGInitPanel";
            this.tabSettings.ResumeLayout(false);
            this.tabPageSettings.ResumeLayout(false);
            this.tabPageSettings.PerformLayout();
            this.tabPageAlerts.ResumeLayout(false);
            this.tabPageAlerts.PerformLayout();
            this.pnlMeasurement.ResumeLayout(false);
            this.tabPageMeasurements.ResumeLayout(false);
            this.tabPageMeasurements.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Chains to the named constructor, so the designer path and code callers share one setup
        /// sequence.
        /// </summary>
        public NZGInitPanel() : this("NZGInitPanel") { }

        public NZGInitPanel(String Name) : base(Name)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Add any constructor code after InitializeComponent call
            UpdateNoPanel();

            // Make entries for measurement component tags:
            chkMeasCount.Tag = new string[] { Properties.Resources.Init_DataRecorder_NZG_Meas_Count, "Count", "", "" };
            // Each measurement Tag holds four strings because ValidateMeasurements writes its
            // error text into slot 3, so these arrays must exist before any validation runs.
            chkMeasDuration.Tag = new string[] { Properties.Resources.Init_DataRecorder_NZG_Meas_MaxDuration, "Max Duration", "", "" };

            // Add validations
            chkMeasCount.Click += new System.EventHandler(validate_control);
            chkMeasDuration.Click += new System.EventHandler(validate_control);

            // Text inputs check on Validating, while checkboxes check on Click so the red flags
            // update as soon as a box is toggled.
            NZG_txtThresh.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
            NZG_txtDuration.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);

            // Unlike the measurement boxes, the alert checkbox has no Tag yet at this point;
            // SetAlerts assigns it.
            NZG_chkAlertEnable.Click += new EventHandler(validate_control);
            NZG_txtAlertCount.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
        }

        public void SetMeasurements
                (bool MeasCount, bool MeasDuration)
        {
            // Example: SetMeasurements(false, false) ends with Count ticked and Max Duration
            // unticked, and validation then passes the measurements check.
            chkMeasCount.Checked = MeasCount;
            chkMeasDuration.Checked = MeasDuration;
            // At least one measurement must stay selected; when both flags arrive false, Count is
            // turned on rather than leaving the panel invalid.
            if (!MeasCount && !MeasDuration) chkMeasCount.Checked = true;

            ValidateParameters();
        }

        public void GetMeasurements
                (out bool MeasCount, out bool MeasDuration)
        {
            MeasCount = chkMeasCount.Checked;
            MeasDuration = chkMeasDuration.Checked;
        }

        /// <summary>
        /// InitValues runs before BlankValid is cleared, so the boxes already hold the new values
        /// and limits when blanks stop being accepted.
        /// </summary>
        public void SetSettings(double Threshold, double Duration)
        {
            // Threshold is limited to 0.0 to 1.0 g and duration to 0.0 to 2.5 s; blanks become
            // invalid only from here on, since the designer allowed them.
            NZG_txtThresh.InitValues(Threshold, true, 0.0, 1.0, true, true, Properties.Resources.Init_DataRecorder_NZG_Set_Threshold, "Threshold");
            NZG_txtDuration.InitValues(Duration, true, 0.0, (2.5), true, true, Properties.Resources.Init_DataRecorder_NZG_Set_Duration, "Duration");
            NZG_txtThresh.BlankValid = false;
            NZG_txtDuration.BlankValid = false;

            ValidateParameters();
        }

        /// <summary>
        /// Reads the raw values without consulting ValueValid; validity is only examined in
        /// ValidateSettings.
        /// </summary>
        public void GetSettings(out double Threshold, out double Duration)
        {
            Threshold = NZG_txtThresh.Value;
            Duration = NZG_txtDuration.Value;
        }

        public void SetAlerts(bool AlertEnable, int Count)
        {
            NZG_chkAlertEnable.Checked = AlertEnable;

            NZG_txtAlertCount.ValuePlaces = 0;
            // Alert count is a whole number from 1 to 250; ValuePlaces is set to 0 first so the
            // value is shown without decimals.
            NZG_txtAlertCount.InitValues(Count, true, 1, 250, true, true, Properties.Resources.Init_DataRecorder_NZG_Alert_Count, "Count");
            NZG_txtAlertCount.BlankValid = false;

            // The Tag is set here rather than in the constructor, so it stays unset until
            // SetAlerts has run.
            NZG_chkAlertEnable.Tag = new string[] { Properties.Resources.Init_DataRecorder_NZG_Alert_Enable, "Enable" };

            ValidateParameters();
        }

        public void GetAlertEnable
                (out bool AlertEnable)
        {
            AlertEnable = NZG_chkAlertEnable.Checked;
        }

        /// <summary>
        /// Whole numbers are expected here because SetAlerts sets ValuePlaces to 0 before loading
        /// the count.
        /// </summary>
        public void GetAlertParameters(out int Count)
        {
            // The value is truncated toward zero by the cast, so a stray 3.7 would read back as 3.
            Count = (int)NZG_txtAlertCount.Value;
        }

        /// <summary>
        /// The count is returned even when alerts are disabled, so callers see whatever value the
        /// disabled box still holds.
        /// </summary>
        public void GetAlerts
                (out bool AlertEnable, out int Count)
        {
            GetAlertEnable(out AlertEnable);
            GetAlertParameters(out Count);
        }

        /// <summary>
        /// Both measurement checkboxes share one message, kept in slot 3 of each Tag array, so the
        /// error appears beside either one.
        /// </summary>
        protected override bool ValidateMeasurements()
        {
            Boolean OK;

            // Example: with both boxes unticked, both turn red, OK is false, and because Count is
            // unticked the duration box and alert checkbox are also disabled below.
            if (!chkMeasCount.Checked && !chkMeasDuration.Checked)
            {
                chkMeasCount.BackColor = Color.Red;
                chkMeasDuration.BackColor = Color.Red;
                ((string[])chkMeasCount.Tag)[3] = "Must select at least one measurement";
                OK = false;
            }
            else
            {
                chkMeasCount.BackColor = Color.Transparent;
                chkMeasDuration.BackColor = Color.Transparent;
                ((string[])chkMeasCount.Tag)[3] = "";
                OK = true;
            }

            // Alert enable and the duration box both follow the Count checkbox, so unticking Count
            // greys out the alert and minimum-duration inputs while Max Duration alone stays
            // selectable.
            NZG_chkAlertEnable.Enabled = chkMeasCount.Checked;
            // Tying the duration box to Count is what lets ValidateSettings ignore an invalid
            // duration once Count is unticked.
            NZG_txtDuration.Enabled = chkMeasCount.Checked;
            // A disabled alert checkbox is also forced off, so ValidateAlerts then disables the
            // alert count box and skips its range check.
            if (!NZG_chkAlertEnable.Enabled) NZG_chkAlertEnable.Checked = false;
            ((string[])chkMeasDuration.Tag)[3] = ((string[])chkMeasCount.Tag)[3];

            return OK;
        }

        protected override bool ValidateSettings()
        {
            Boolean OK = true;

            if (!NZG_txtThresh.ValueValid) OK = false;
            // Example: with Count unticked and an out-of-range duration, only the threshold is
            // checked, so the settings still pass if the threshold is valid.
            if (NZG_txtDuration.Enabled && !NZG_txtDuration.ValueValid) OK = false;

            return OK;
        }

        protected override bool ValidateAlerts()
        {
            Boolean OK = true;

            // The count is only checked while alerts are enabled; when disabled it never fails
            // validation.
            NZG_txtAlertCount.Enabled = NZG_chkAlertEnable.Checked;
            // Enabling the count box from the checkbox state keeps the greyed-out box and the
            // skipped range check in step.
            if(NZG_txtAlertCount.Enabled)
            {
                if (!NZG_txtAlertCount.ValueValid) OK = false;
            }

            return OK;
        }
    }
}
