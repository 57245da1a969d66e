/*
 * Manages the settings and alert inputs for one measurement type on tabs inherited from
 * MeasurementPanel. The Settings tab holds a threshold, a baseline, a sort order and a near-zero-g
 * group; the Alerts tab holds an enable switch, peak, duration, DeltaV, a logic choice and a
 * near-zero-g link. Callers load values with SetSettings and SetAlerts, which give each text box
 * its value, range, resource key and display name, and then run ValidateParameters. Callers read
 * values back with GetSettings and GetAlerts, or with GetAlerts' two parts. User edits go to the
 * base handlers cancel_validate_control and validate_control, while ValidateSettings and
 * ValidateAlerts report whether the current entries pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static Dormelia.ttr;
using Valdevia.Properties;

using ObdaLin;

namespace Valdevia
{
    /// <summary>
    /// tabSettings, tabPageSettings, tabPageAlerts, tabPageMeasurements and pnlMeasurement come
    /// from MeasurementPanel; this class only adds its own controls to them and sets their sizes.
    /// </summary>
    public class PWInitPanel : MeasurementPanel
    {
        #region designer_code
        private GroupBox groupBox23;
        private Label label52;
        private ValidTextBox PW_txtNZGThreshold;
        private ValidTextBox PW_txtNZGTime;
        private ValidTextBox PW_txtNZGDuration;
        private Label label53;
        private Label label54;
        private Label label55;
        private Label label57;
        private Label label60;
        private Label label51;
        private ValidTextBox PW_txtThreshold;
        private Label label56;
        private Label label61;
        private ValidTextBox PW_txtBaseline;
        private Label label59;
        private ComboBox PW_comSort;
        private Label label58;
        private Label label62;
        private ValidTextBox PW_txtAlertPeak;
        private Label label63;
        private ValidTextBox PW_txtAlertDurration;
        private Label label64;
        private Label label67;
        private ComboBox PW_comAlertLogic;
        private CheckBox PW_chkAlertEnable;
        private Label label65;
        private ValidTextBox PW_txtAlertDeltaV;
        private Label label66;
        private CheckBox PW_chkAlertNZG;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs whether or not components exists, so inherited resources are
            // released in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every container suspends layout before controls are added and resumes it at the end. The
        /// designer values set here (Value 0, BlankValid true, limits disabled) are replaced when
        /// SetSettings and SetAlerts call InitValues.
        /// </summary>
        private void InitializeComponent()
        {
            groupBox23 = new System.Windows.Forms.GroupBox();
            label52 = new System.Windows.Forms.Label();
            PW_txtNZGThreshold = new ObdaLin.ValidTextBox();
            PW_txtNZGTime = new ObdaLin.ValidTextBox();
            PW_txtNZGDuration = new ObdaLin.ValidTextBox();
            label53 = new System.Windows.Forms.Label();
            label54 = new System.Windows.Forms.Label();
            label55 = new System.Windows.Forms.Label();
            label57 = new System.Windows.Forms.Label();
            label60 = new System.Windows.Forms.Label();
            label51 = new System.Windows.Forms.Label();
            PW_txtThreshold = new ObdaLin.ValidTextBox();
            label56 = new System.Windows.Forms.Label();
            label61 = new System.Windows.Forms.Label();
            PW_txtBaseline = new ObdaLin.ValidTextBox();
            label59 = new System.Windows.Forms.Label();
            PW_comSort = new System.Windows.Forms.ComboBox();
            label58 = new System.Windows.Forms.Label();
            label62 = new System.Windows.Forms.Label();
            PW_txtAlertPeak = new ObdaLin.ValidTextBox();
            label63 = new System.Windows.Forms.Label();
            PW_txtAlertDurration = new ObdaLin.ValidTextBox();
            label64 = new System.Windows.Forms.Label();
            label67 = new System.Windows.Forms.Label();
            PW_comAlertLogic = new System.Windows.Forms.ComboBox();
            PW_chkAlertEnable = new System.Windows.Forms.CheckBox();
            label65 = new System.Windows.Forms.Label();
            PW_txtAlertDeltaV = new ObdaLin.ValidTextBox();
            label66 = new System.Windows.Forms.Label();
            PW_chkAlertNZG = new System.Windows.Forms.CheckBox();
            tabSettings.SuspendLayout();
            tabPageSettings.SuspendLayout();
            tabPageAlerts.SuspendLayout();
            pnlMeasurement.SuspendLayout();
            groupBox23.SuspendLayout();
            SuspendLayout();
            // 
            // tabSettings
            // 
            tabSettings.TabIndex = 0;
            // 
            // tabPageSettings
            // 
            tabPageSettings.Controls.Add(groupBox23);
            tabPageSettings.Controls.Add(label51);
            tabPageSettings.Controls.Add(PW_txtThreshold);
            tabPageSettings.Controls.Add(label56);
            tabPageSettings.Controls.Add(label61);
            tabPageSettings.Controls.Add(PW_txtBaseline);
            tabPageSettings.Controls.Add(label59);
            tabPageSettings.Controls.Add(PW_comSort);
            tabPageSettings.Controls.Add(label58);
            tabPageSettings.Location = new System.Drawing.Point(4, 23);
            tabPageSettings.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageAlerts
            // 
            tabPageAlerts.Controls.Add(label62);
            tabPageAlerts.Controls.Add(PW_txtAlertPeak);
            tabPageAlerts.Controls.Add(label63);
            tabPageAlerts.Controls.Add(PW_txtAlertDurration);
            tabPageAlerts.Controls.Add(label64);
            tabPageAlerts.Controls.Add(label67);
            tabPageAlerts.Controls.Add(PW_comAlertLogic);
            tabPageAlerts.Controls.Add(PW_chkAlertEnable);
            tabPageAlerts.Controls.Add(label65);
            tabPageAlerts.Controls.Add(PW_txtAlertDeltaV);
            tabPageAlerts.Controls.Add(label66);
            tabPageAlerts.Controls.Add(PW_chkAlertNZG);
            tabPageAlerts.Location = new System.Drawing.Point(4, 23);
            tabPageAlerts.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageMeasurements
            // 
            tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
            tabPageMeasurements.Size = new System.Drawing.Size(352, 213);
            // 
            // groupBox23
            // 
            groupBox23.Controls.Add(label52);
            groupBox23.Controls.Add(PW_txtNZGThreshold);
            groupBox23.Controls.Add(PW_txtNZGTime);
            groupBox23.Controls.Add(PW_txtNZGDuration);
            groupBox23.Controls.Add(label53);
            groupBox23.Controls.Add(label54);
            groupBox23.Controls.Add(label55);
            groupBox23.Controls.Add(label57);
            groupBox23.Controls.Add(label60);
            groupBox23.Location = new System.Drawing.Point(24, 100);
            groupBox23.Name = "groupBox23";
            groupBox23.Size = new System.Drawing.Size(297, 80);
            groupBox23.TabIndex = 42;
            groupBox23.TabStop = false;
            groupBox23.Text = "Near 0g";
            // 
            // label52
            // 
            label52.AutoSize = true;
            label52.Location = new System.Drawing.Point(273, 22);
            label52.Name = "label52";
            label52.Size = new System.Drawing.Size(12, 13);
            label52.TabIndex = 36;
            label52.Text = "s";
            // 
            // PW_txtNZGThreshold
            // 
            PW_txtNZGThreshold.BackColor = System.Drawing.SystemColors.Window;
            PW_txtNZGThreshold.BlankValid = true;
            PW_txtNZGThreshold.Location = new System.Drawing.Point(79, 19);
            PW_txtNZGThreshold.Name = "PW_txtNZGThreshold";
            PW_txtNZGThreshold.Size = new System.Drawing.Size(55, 20);
            PW_txtNZGThreshold.TabIndex = 0;
            PW_txtNZGThreshold.Text = "0";
            PW_txtNZGThreshold.Value = 0;
            PW_txtNZGThreshold.ValueMax = 0;
            PW_txtNZGThreshold.ValueMaxEnable = false;
            PW_txtNZGThreshold.ValueMin = 0;
            PW_txtNZGThreshold.ValueMinEnable = false;
            PW_txtNZGThreshold.ValuePlaces = 2;
            // 
            // PW_txtNZGTime
            // 
            PW_txtNZGTime.BackColor = System.Drawing.SystemColors.Window;
            PW_txtNZGTime.BlankValid = true;
            PW_txtNZGTime.Location = new System.Drawing.Point(216, 45);
            PW_txtNZGTime.Name = "PW_txtNZGTime";
            PW_txtNZGTime.Size = new System.Drawing.Size(55, 20);
            PW_txtNZGTime.TabIndex = 2;
            PW_txtNZGTime.Text = "0";
            PW_txtNZGTime.Value = 0;
            PW_txtNZGTime.ValueMax = 0;
            PW_txtNZGTime.ValueMaxEnable = false;
            PW_txtNZGTime.ValueMin = 0;
            PW_txtNZGTime.ValueMinEnable = false;
            PW_txtNZGTime.ValuePlaces = 2;
            // 
            // PW_txtNZGDuration
            // 
            PW_txtNZGDuration.BackColor = System.Drawing.SystemColors.Window;
            PW_txtNZGDuration.BlankValid = true;
            PW_txtNZGDuration.Location = new System.Drawing.Point(216, 19);
            PW_txtNZGDuration.Name = "PW_txtNZGDuration";
            PW_txtNZGDuration.Size = new System.Drawing.Size(55, 20);
            PW_txtNZGDuration.TabIndex = 1;
            PW_txtNZGDuration.Text = "0";
            PW_txtNZGDuration.Value = 0;
            PW_txtNZGDuration.ValueMax = 0;
            PW_txtNZGDuration.ValueMaxEnable = false;
            PW_txtNZGDuration.ValueMin = 0;
            PW_txtNZGDuration.ValueMinEnable = false;
            PW_txtNZGDuration.ValuePlaces = 2;
            // 
            // label53
            // 
            label53.AutoSize = true;
            label53.Location = new System.Drawing.Point(136, 22);
            label53.Name = "label53";
            label53.Size = new System.Drawing.Size(13, 13);
            label53.TabIndex = 35;
            label53.Text = "g";
            // 
            // label54
            // 
            label54.AutoSize = true;
            label54.Location = new System.Drawing.Point(160, 22);
            label54.Name = "label54";
            label54.Size = new System.Drawing.Size(50, 13);
            label54.TabIndex = 22;
            label54.Text = "Duration:";
            // 
            // label55
            // 
            label55.AutoSize = true;
            label55.Location = new System.Drawing.Point(16, 22);
            label55.Name = "label55";
            label55.Size = new System.Drawing.Size(57, 13);
            label55.TabIndex = 23;
            label55.Text = "Threshold:";
            // 
            // label57
            // 
            label57.AutoSize = true;
            label57.Location = new System.Drawing.Point(273, 48);
            label57.Name = "label57";
            label57.Size = new System.Drawing.Size(12, 13);
            label57.TabIndex = 37;
            label57.Text = "s";
            // 
            // label60
            // 
            label60.AutoSize = true;
            label60.Location = new System.Drawing.Point(123, 48);
            label60.Name = "label60";
            label60.Size = new System.Drawing.Size(87, 13);
            label60.TabIndex = 26;
            label60.Text = "Near zero g time:";
            // 
            // label51
            // 
            label51.AutoSize = true;
            label51.Location = new System.Drawing.Point(168, 22);
            label51.Name = "label51";
            label51.Size = new System.Drawing.Size(50, 13);
            label51.TabIndex = 46;
            label51.Text = "Baseline:";
            // 
            // PW_txtThreshold
            // 
            PW_txtThreshold.BackColor = System.Drawing.SystemColors.Window;
            PW_txtThreshold.BlankValid = true;
            PW_txtThreshold.Location = new System.Drawing.Point(87, 19);
            PW_txtThreshold.Name = "PW_txtThreshold";
            PW_txtThreshold.Size = new System.Drawing.Size(55, 20);
            PW_txtThreshold.TabIndex = 0;
            PW_txtThreshold.Text = "0";
            PW_txtThreshold.Value = 0;
            PW_txtThreshold.ValueMax = 0;
            PW_txtThreshold.ValueMaxEnable = false;
            PW_txtThreshold.ValueMin = 0;
            PW_txtThreshold.ValueMinEnable = false;
            PW_txtThreshold.ValuePlaces = 2;
            // 
            // label56
            // 
            label56.AutoSize = true;
            label56.Location = new System.Drawing.Point(285, 22);
            label56.Name = "label56";
            label56.Size = new System.Drawing.Size(13, 13);
            label56.TabIndex = 45;
            label56.Text = "g";
            // 
            // label61
            // 
            label61.AutoSize = true;
            label61.Location = new System.Drawing.Point(24, 22);
            label61.Name = "label61";
            label61.Size = new System.Drawing.Size(57, 13);
            label61.TabIndex = 39;
            label61.Text = "Threshold:";
            // 
            // PW_txtBaseline
            // 
            PW_txtBaseline.BackColor = System.Drawing.SystemColors.Window;
            PW_txtBaseline.BlankValid = true;
            PW_txtBaseline.Location = new System.Drawing.Point(224, 19);
            PW_txtBaseline.Name = "PW_txtBaseline";
            PW_txtBaseline.Size = new System.Drawing.Size(55, 20);
            PW_txtBaseline.TabIndex = 1;
            PW_txtBaseline.Text = "0";
            PW_txtBaseline.Value = 0;
            PW_txtBaseline.ValueMax = 0;
            PW_txtBaseline.ValueMaxEnable = false;
            PW_txtBaseline.ValueMin = 0;
            PW_txtBaseline.ValueMinEnable = false;
            PW_txtBaseline.ValuePlaces = 2;
            // 
            // label59
            // 
            label59.AutoSize = true;
            label59.Location = new System.Drawing.Point(37, 59);
            label59.Name = "label59";
            label59.Size = new System.Drawing.Size(43, 13);
            label59.TabIndex = 41;
            label59.Text = "Sort by:";
            // 
            // PW_comSort
            // 
            PW_comSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            PW_comSort.FormattingEnabled = true;
            PW_comSort.Location = new System.Drawing.Point(87, 56);
            PW_comSort.Name = "PW_comSort";
            PW_comSort.Size = new System.Drawing.Size(71, 21);
            PW_comSort.TabIndex = 2;
            // 
            // label58
            // 
            label58.AutoSize = true;
            label58.Location = new System.Drawing.Point(144, 22);
            label58.Name = "label58";
            label58.Size = new System.Drawing.Size(13, 13);
            label58.TabIndex = 44;
            label58.Text = "g";
            // 
            // label62
            // 
            label62.AutoSize = true;
            label62.Location = new System.Drawing.Point(219, 95);
            label62.Name = "label62";
            label62.Size = new System.Drawing.Size(25, 13);
            label62.TabIndex = 52;
            label62.Text = "m/s";
            // 
            // PW_txtAlertPeak
            // 
            PW_txtAlertPeak.BackColor = System.Drawing.SystemColors.Window;
            PW_txtAlertPeak.BlankValid = true;
            PW_txtAlertPeak.Location = new System.Drawing.Point(152, 42);
            PW_txtAlertPeak.Name = "PW_txtAlertPeak";
            PW_txtAlertPeak.Size = new System.Drawing.Size(65, 20);
            PW_txtAlertPeak.TabIndex = 1;
            PW_txtAlertPeak.Text = "0";
            PW_txtAlertPeak.Value = 0;
            PW_txtAlertPeak.ValueMax = 0;
            PW_txtAlertPeak.ValueMaxEnable = false;
            PW_txtAlertPeak.ValueMin = 0;
            PW_txtAlertPeak.ValueMinEnable = false;
            PW_txtAlertPeak.ValuePlaces = 2;
            // 
            // label63
            // 
            label63.AutoSize = true;
            label63.Location = new System.Drawing.Point(219, 71);
            label63.Name = "label63";
            label63.Size = new System.Drawing.Size(12, 13);
            label63.TabIndex = 51;
            label63.Text = "s";
            // 
            // PW_txtAlertDurration
            // 
            PW_txtAlertDurration.BackColor = System.Drawing.SystemColors.Window;
            PW_txtAlertDurration.BlankValid = true;
            PW_txtAlertDurration.Location = new System.Drawing.Point(152, 68);
            PW_txtAlertDurration.Name = "PW_txtAlertDurration";
            PW_txtAlertDurration.Size = new System.Drawing.Size(65, 20);
            PW_txtAlertDurration.TabIndex = 2;
            PW_txtAlertDurration.Text = "0";
            PW_txtAlertDurration.Value = 0;
            PW_txtAlertDurration.ValueMax = 0;
            PW_txtAlertDurration.ValueMaxEnable = false;
            PW_txtAlertDurration.ValueMin = 0;
            PW_txtAlertDurration.ValueMinEnable = false;
            PW_txtAlertDurration.ValuePlaces = 2;
            // 
            // label64
            // 
            label64.AutoSize = true;
            label64.Location = new System.Drawing.Point(219, 45);
            label64.Name = "label64";
            label64.Size = new System.Drawing.Size(13, 13);
            label64.TabIndex = 50;
            label64.Text = "g";
            // 
            // label67
            // 
            label67.AutoSize = true;
            label67.Location = new System.Drawing.Point(96, 71);
            label67.Name = "label67";
            label67.Size = new System.Drawing.Size(50, 13);
            label67.TabIndex = 42;
            label67.Text = "Duration:";
            // 
            // PW_comAlertLogic
            // 
            PW_comAlertLogic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            PW_comAlertLogic.FormattingEnabled = true;
            PW_comAlertLogic.Items.AddRange(new object[] { "OR", "AND" });
            PW_comAlertLogic.Location = new System.Drawing.Point(248, 68);
            PW_comAlertLogic.Name = "PW_comAlertLogic";
            PW_comAlertLogic.Size = new System.Drawing.Size(55, 21);
            PW_comAlertLogic.TabIndex = 4;
            // 
            // PW_chkAlertEnable
            // 
            PW_chkAlertEnable.AutoSize = true;
            PW_chkAlertEnable.Location = new System.Drawing.Point(16, 24);
            PW_chkAlertEnable.Name = "PW_chkAlertEnable";
            PW_chkAlertEnable.Size = new System.Drawing.Size(59, 17);
            PW_chkAlertEnable.TabIndex = 0;
            PW_chkAlertEnable.Text = "Enable";
            PW_chkAlertEnable.UseVisualStyleBackColor = true;
            // 
            // label65
            // 
            label65.AutoSize = true;
            label65.Location = new System.Drawing.Point(111, 45);
            label65.Name = "label65";
            label65.Size = new System.Drawing.Size(35, 13);
            label65.TabIndex = 48;
            label65.Text = "Peak:";
            // 
            // PW_txtAlertDeltaV
            // 
            PW_txtAlertDeltaV.BackColor = System.Drawing.SystemColors.Window;
            PW_txtAlertDeltaV.BlankValid = true;
            PW_txtAlertDeltaV.Location = new System.Drawing.Point(152, 92);
            PW_txtAlertDeltaV.Name = "PW_txtAlertDeltaV";
            PW_txtAlertDeltaV.Size = new System.Drawing.Size(65, 20);
            PW_txtAlertDeltaV.TabIndex = 3;
            PW_txtAlertDeltaV.Text = "0";
            PW_txtAlertDeltaV.Value = 0;
            PW_txtAlertDeltaV.ValueMax = 0;
            PW_txtAlertDeltaV.ValueMaxEnable = false;
            PW_txtAlertDeltaV.ValueMin = 0;
            PW_txtAlertDeltaV.ValueMinEnable = false;
            PW_txtAlertDeltaV.ValuePlaces = 2;
            // 
            // label66
            // 
            label66.AutoSize = true;
            label66.Location = new System.Drawing.Point(104, 95);
            label66.Name = "label66";
            label66.Size = new System.Drawing.Size(42, 13);
            label66.TabIndex = 44;
            label66.Text = "DeltaV:";
            // 
            // PW_chkAlertNZG
            // 
            PW_chkAlertNZG.AutoSize = true;
            PW_chkAlertNZG.Location = new System.Drawing.Point(152, 137);
            PW_chkAlertNZG.Name = "PW_chkAlertNZG";
            PW_chkAlertNZG.Size = new System.Drawing.Size(81, 17);
            PW_chkAlertNZG.TabIndex = 5;
            PW_chkAlertNZG.Text = "Near zero g";
            PW_chkAlertNZG.UseVisualStyleBackColor = true;
            // 
            // PWInitPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "PWInitPanel";
            tabSettings.ResumeLayout(false);
            tabPageSettings.ResumeLayout(false);
            tabPageSettings.PerformLayout();
            tabPageAlerts.ResumeLayout(false);
            tabPageAlerts.PerformLayout();
            pnlMeasurement.ResumeLayout(false);
            groupBox23.ResumeLayout(false);
            groupBox23.PerformLayout();
            ResumeLayout(false);

        }

        /// <summary>
        /// Forwards a fixed name to the named constructor, so both constructors run the same setup.
        /// </summary>
        public PWInitPanel() : this("PWInitPanel") { }

        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private IContainer components = null;
        #endregion

        /// <summary>
        /// The Validating handlers catch typed edits, while the combo boxes and check boxes
        /// validate as soon as their state changes.
        /// </summary>
        public PWInitPanel(string Name) : base(Name) 
        {
            // InitializeComponent must run first, because the controls that UpdateNoPanel and the
            // handler wiring below use are created there.
            InitializeComponent();
            UpdateNoPanel();

            // Every control shares the same two base handlers, so a new input needs only one more
            // subscription here.
            PW_txtThreshold.Validating += new CancelEventHandler(cancel_validate_control);
            PW_txtBaseline.Validating += new CancelEventHandler(cancel_validate_control);

            // SelectedIndexChanged also fires when code assigns SelectedIndex, so validate_control
            // runs partway through SetSettings and SetAlerts, before the later fields are loaded;
            // the ValidateParameters call that ends each of those methods covers this.
            PW_comSort.SelectedIndexChanged += new EventHandler(validate_control);

            PW_txtNZGThreshold.Validating += new CancelEventHandler(cancel_validate_control);
            PW_txtNZGDuration.Validating += new CancelEventHandler(cancel_validate_control);
            PW_txtNZGTime.Validating += new CancelEventHandler(cancel_validate_control);

            // The check boxes use Click, which user clicks raise but assignments to Checked do
            // not, so SetAlerts can set Checked without triggering validate_control.
            PW_chkAlertEnable.Click += new EventHandler(validate_control);
            PW_txtAlertPeak.Validating += new CancelEventHandler(cancel_validate_control);
            PW_txtAlertDurration.Validating += new CancelEventHandler(cancel_validate_control);
            PW_txtAlertDeltaV.Validating += new CancelEventHandler(cancel_validate_control);
            PW_comAlertLogic.SelectedIndexChanged += new EventHandler(validate_control);
            PW_chkAlertNZG.Click += new EventHandler(validate_control);
        }

        #region functions

        /// <summary>
        /// Loads the settings tab and leaves it validated. For example, a stored Threshold of 25 is
        /// still shown, but it sits outside the 0 to 20 range given to InitValues.
        /// </summary>
        public void SetSettings(double Threshold, double Baseline,
            DeviceConfig.PW_SortBy SortBy,
            double NZGThreshold, double NZGDuration, double NZGTime)
        {
            // The range is 0 to 20 g, the same as the alert peak limit.
            PW_txtThreshold.InitValues(Threshold, true, 0, 20, true, true,
                Resources.Init_DataRecorder_PW_Set_Threshold,
                "Threshold");

            // The baseline uses the same 0 to 20 g range as the threshold.
            PW_txtBaseline.InitValues(Baseline, true, 0, 20, true, true,
                Resources.Init_DataRecorder_PW_Set_Baseline,
                "Baseline");

            // The item list is rebuilt on every call so repeated SetSettings calls never duplicate
            // entries; the item order must match DeviceConfig.PW_SortBy, because SelectedIndex is
            // cast to and from that enum.
            PW_comSort.Items.Clear();
            PW_comSort.Items.AddRange(new string[]{"DeltaV", "Peak", "Duration"});
            // The cast assumes every PW_SortBy value falls within the three items; a value outside
            // 0..2 makes the ComboBox throw.
            PW_comSort.SelectedIndex = (int)SortBy;

            // The near-zero-g threshold is limited to 0 to 1 g, and both of its time fields are
            // limited to 0 to 2.5 s.
            PW_txtNZGThreshold.InitValues(NZGThreshold, true, 0, 1, true, true,
                Resources.Init_DataRecorder_PW_Set_NZGThreshold,
                "Threshold");

            PW_txtNZGDuration.InitValues(NZGDuration, true, 0, 2.5, true, true,
                Resources.Init_DataRecorder_PW_Set_NZGDuration,
                "Duration");

            PW_txtNZGTime.InitValues(NZGTime, true, 0, 2.5, true, true,
                Resources.Init_DataRecorder_PW_Set_NZGTime,
                "Near zero g time");

            // Blank entries become invalid only after InitValues has loaded the values, which
            // keeps an empty field from being flagged while it is being set up.
            PW_txtThreshold.BlankValid = false;
            PW_txtBaseline.BlankValid = false;

            PW_txtNZGThreshold.BlankValid = false;
            PW_txtNZGDuration.BlankValid = false;
            PW_txtNZGTime.BlankValid = false;

            // The Tag carries a resource key and a display name, in the same pair form as the one
            // InitValues receives for the text boxes.
            PW_comSort.Tag = new string[] { Resources.Init_DataRecorder_PW_Set_SortBy, "Sort by" };

            // This runs last so that validation sees the final values, ranges and BlankValid
            // flags.
            ValidateParameters();
        }

        /// <summary>
        /// The values are returned as the controls hold them, and nothing is validated here.
        /// Checked values therefore depend on ValidateSettings having passed beforehand.
        /// </summary>
        public void GetSettings(out double Threshold, out double Baseline,
            out DeviceConfig.PW_SortBy SortBy,
            out double NZGThreshold, out double NZGDuration, out double NZGTime)
        {
            Threshold = PW_txtThreshold.Value;
            Baseline = PW_txtBaseline.Value;
            // When nothing is selected, SelectedIndex is -1, and that value is cast into the enum
            // unchanged.
            SortBy = (DeviceConfig.PW_SortBy)PW_comSort.SelectedIndex;
            NZGThreshold = PW_txtNZGThreshold.Value;
            NZGDuration = PW_txtNZGDuration.Value;
            NZGTime = PW_txtNZGTime.Value;
        }

        /// <summary>
        /// Checked is assigned before ValidateParameters runs, so that call sees the final enable
        /// state that ValidateAlerts uses to enable and check the alert inputs.
        /// </summary>
        public void SetAlerts(bool AlertEnable,
            double Peak, double Duration, double DeltaV,
            DeviceConfig.PW_Logic_OP LogicOp, bool NZGAssociate)
        {
            PW_chkAlertEnable.Checked = AlertEnable;

            PW_txtAlertPeak.InitValues(Peak, true, 0, 20, true, true, 
                Resources.Init_DataRecorder_PW_Alert_Peak, "Peak");

            // The alert duration allows 0 to 60 s, far longer than the 2.5 s limit on the
            // near-zero-g time fields.
            PW_txtAlertDurration.InitValues(Duration, true, 0, 60, true, true,
                Resources.Init_DataRecorder_PW_Alert_Duration, "Duration");

            // DeltaV takes a much wider range, 0 to 400000, than the other alert limits.
            PW_txtAlertDeltaV.InitValues(DeltaV, true, 0, 400000, true, true,
                Resources.Init_DataRecorder_PW_Alert_DeltaV, "DeltaV");

            PW_comAlertLogic.Items.Clear();
            // These items replace the designer list on every call; their order must match
            // DeviceConfig.PW_Logic_OP, since the selected index is cast straight to the enum in
            // GetAlertParameters.
            PW_comAlertLogic.Items.AddRange(new string[] { "All", "Any" });
            // A LogicOp outside 0..1 makes the ComboBox throw.
            PW_comAlertLogic.SelectedIndex = (int)LogicOp;

            PW_chkAlertNZG.Checked = NZGAssociate;

            // As with the settings fields, blanks are rejected only after the values are loaded.
            PW_txtAlertPeak.BlankValid = false;
            PW_txtAlertDurration.BlankValid = false;
            PW_txtAlertDeltaV.BlankValid = false;

            // The check boxes and the logic combo get the same resource-key and display-name pair
            // form that PW_comSort carries.
            PW_chkAlertEnable.Tag = new string[] { Resources.Init_DataRecorder_PW_Alert_Enable, "Enable" };
            PW_comAlertLogic.Tag = new string[] { Resources.Init_DataRecorder_PW_Alert_LogicOp, "Logic" };
            PW_chkAlertNZG.Tag = new string[] { Resources.Init_DataRecorder_PW_Alert_NZG, "Near Zero g" };

            ValidateParameters();
        }

        /// <summary>
        /// The switch is exposed by itself so a caller can read it without the alert values.
        /// </summary>
        public void GetAlertEnable(out bool AlertEnable)
        {
            AlertEnable = PW_chkAlertEnable.Checked;
        }

        /// <summary>
        /// Each value is read as it stands, whether or not its input is enabled. For LogicOp, index
        /// 0 ("All") casts to enum value 0 and index 1 ("Any") casts to 1.
        /// </summary>
        public void GetAlertParameters(out double Peak, out double Duration, out double DeltaV,
            out DeviceConfig.PW_Logic_OP LogicOp, out bool NZGAssociate)
        {
            Peak = PW_txtAlertPeak.Value;
            Duration = PW_txtAlertDurration.Value;
            DeltaV = PW_txtAlertDeltaV.Value;
            LogicOp = (DeviceConfig.PW_Logic_OP)PW_comAlertLogic.SelectedIndex;
            NZGAssociate = PW_chkAlertNZG.Checked;
        }

        /// <summary>
        /// The result is the same as calling GetAlertEnable and then GetAlertParameters.
        /// </summary>
        public void GetAlerts(out bool AlertEnable,
            out double Peak, out double Duration, out double DeltaV,
            out DeviceConfig.PW_Logic_OP LogicOp, out bool NZGAssociate)
        {
            // The enable state is read first, but the order does not change any result, because
            // neither call modifies the controls.
            GetAlertEnable(out AlertEnable);
            GetAlertParameters(out Peak, out Duration, out DeltaV, out LogicOp, out NZGAssociate);
        }

        #endregion

        /// <summary>
        /// Every field is checked rather than stopping at the first failure, and the result is
        /// false if any value is invalid.
        /// </summary>
        protected override bool ValidateSettings()
        {
            // PW_comSort is not checked here, because its DropDownList style only allows listed
            // items. For example, if only NZGDuration is invalid, ok becomes false there and the
            // NZGTime check still runs.
            bool ok = true;

            if (!PW_txtThreshold.ValueValid) ok = false;

            if (!PW_txtBaseline.ValueValid) ok = false;

            if (!PW_txtNZGThreshold.ValueValid) ok = false;
            if (!PW_txtNZGDuration.ValueValid) ok = false;
            if (!PW_txtNZGTime.ValueValid) ok = false;

            return ok;
        }

        /// <summary>
        /// Besides returning the result, each call also sets whether the alert inputs are enabled,
        /// so the alert UI state is refreshed on every validation.
        /// </summary>
        protected override bool ValidateAlerts()
        {
            bool ok = true;

            // The alert inputs follow the Enable box, so toggling it on Click greys them out or
            // frees them before validation.
            PW_txtAlertPeak.Enabled = PW_chkAlertEnable.Checked;
            PW_txtAlertDurration.Enabled = PW_chkAlertEnable.Checked;
            PW_txtAlertDeltaV.Enabled = PW_chkAlertEnable.Checked;
            PW_comAlertLogic.Enabled = PW_chkAlertEnable.Checked;
            PW_chkAlertNZG.Enabled = PW_chkAlertEnable.Checked;

            // Alert values are checked only when alerts are enabled; with alerts off, out-of-range
            // entries do not block saving, and GetAlertParameters still returns them.
            if (PW_chkAlertEnable.Checked)
            {
                if (!PW_txtAlertPeak.ValueValid) ok = false;
                if (!PW_txtAlertDurration.ValueValid) ok = false;
                if (!PW_txtAlertDeltaV.ValueValid) ok = false;
            }

            // With alerts disabled this always returns true.
            return ok;
        }
    }
}
