/*
 * A settings panel with three measurement check boxes (Max, Average, Threshold Count), baseline
 * and threshold-counter settings, and three alerts. Callers load values through SetMeasurements,
 * SetSettings and SetAlerts, and read them back through the matching Get methods. Each Set method
 * ends by calling ValidateParameters. The three validate overrides chain the controls: measurement
 * check boxes decide which settings group and alert check boxes are enabled, and alert check boxes
 * decide which alert text boxes are enabled and checked. Check-box Tags hold string arrays, and
 * index 3 of a measurement box's Tag carries its current error message.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PluginInterface;
using ObdaLin;

namespace Valdevia
{
    public partial class VMInitPanel : MeasurementPanel
    {
        #region Constructors

        /// <summary>
        /// Forwards a fixed panel name to the named constructor, so both constructors share the
        /// same setup.
        /// </summary>
        public VMInitPanel() : this("VMInitPanel")
        {
        }

        public VMInitPanel(string Name) : base(Name)
        {
            InitializeComponent();

            UpdateNoPanel();

            // ValidateMeasurements casts these Tags to string[] and writes index 3, so each
            // measurement box needs a Tag of at least four entries; the shared error text lives at
            // index 3.
            chkMeasMax.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Meas_Max,
                "Max",
                "",     // saved states
                ""      // error message
            };

            chkMeasAverage.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Meas_Average,
                "Average",
                "",     // saved states
                ""      // error message
            };

            chkMeasThresholdCount.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Meas_ThresholdCount,
                "Threshold Count",
                "",     // saved states
                ""      // error message
            };

            // register control validate events
            chkMeasMax.Click += new EventHandler(validate_control);
            // Check boxes revalidate on Click, while the text boxes below hook Validating and use
            // the cancellable handler when focus leaves them.
            chkMeasAverage.Click += new EventHandler(validate_control);
            chkMeasThresholdCount.Click += new EventHandler(validate_control);

            VM_chkABSEnable.Click += new EventHandler(validate_control);
            VM_txtBaseline.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
            VM_txtSetTCThresh.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
            VM_txtSetTCDuration.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);

            VM_chkAlertMax.Click += new EventHandler(validate_control);
            VM_chkAlertAverage.Click += new EventHandler(validate_control);
            VM_chkAlertThresholdCount.Click += new EventHandler(validate_control);
            VM_txtAlertMax.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
            VM_txtAlertAverage.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
            VM_txtAlertTC.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// All three flags false still leaves one measurement selected, so the panel never starts
        /// in the red all-off state.
        /// </summary>
        public void SetMeasurements(bool MeasMax, bool MeasAverage, bool MeasTC)
        {
            chkMeasMax.Checked = MeasMax;
            chkMeasAverage.Checked = MeasAverage;
            chkMeasThresholdCount.Checked = MeasTC;

            // Example: (false, false, false) ends with only Average checked.
            if (!MeasMax && !MeasAverage && !MeasTC)
                chkMeasAverage.Checked = true;

            ValidateParameters();
        }

        public void GetMeasurements(out bool MeasMax, out bool MeasAverage, out bool MeasTC)
        {
            MeasMax = chkMeasMax.Checked;
            MeasAverage = chkMeasAverage.Checked;
            MeasTC = chkMeasThresholdCount.Checked;
        }

        /// <summary>
        /// Baseline and TC threshold are passed 0 and 20 with the value, and TC duration is passed
        /// 0 and 2.5; the resource string and plain label follow.
        /// </summary>
        public void SetSettings(bool AbsEnable, double Baseline, double TCThreshold, double TCDuration)
        {
            VM_chkABSEnable.Checked = AbsEnable;

            VM_txtBaseline.InitValues(Baseline, true, 0, 20, true, true,
                Properties.Resources.Init_DataRecorder_VM_Set_Baseline, "Baseline");
            VM_txtSetTCThresh.InitValues(TCThreshold, true, 0, 20, true, true,
                Properties.Resources.Init_DataRecorder_VM_Set_TCThreshold, "Threshold Count Threshold");
            VM_txtSetTCDuration.InitValues(TCDuration, true, 0, 2.5, true, true,
                Properties.Resources.Init_DataRecorder_VM_Set_TCDuration, "Threshold Count Duration");

            // Set after InitValues, so blank text no longer counts as valid, although the designer
            // set BlankValid true for the baseline.
            VM_txtBaseline.BlankValid = false;
            VM_txtSetTCThresh.BlankValid = false;
            VM_txtSetTCDuration.BlankValid = false;

            // This Tag has only two entries; unlike the measurement Tags, no code here writes an
            // error message into it.
            VM_chkABSEnable.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Set_ABS,
                "Rectify baseline"
            };

            ValidateParameters();
        }

        public void GetSettings(out bool AbsEnable, out double Baseline, out double TCThreshold, out double TCDuration)
        {
            AbsEnable = VM_chkABSEnable.Checked;
            Baseline = VM_txtBaseline.Value;
            TCThreshold = VM_txtSetTCThresh.Value;
            TCDuration = VM_txtSetTCDuration.Value;
        }

        public void SetAlerts(bool MaxEnable, bool AvgEnable, double MaxValue, double AvgValue, bool TCEnable, int TCCount)
        {
            VM_chkAlertMax.Checked = MaxEnable;
            VM_chkAlertAverage.Checked = AvgEnable;
            VM_chkAlertThresholdCount.Checked = TCEnable;

            VM_txtAlertMax.InitValues(MaxValue, true, 0, 20, true, true,
                Properties.Resources.Init_DataRecorder_VM_Alert_Max, "Max");
            VM_txtAlertAverage.InitValues(AvgValue, true, 0, 20, true, true,
                Properties.Resources.Init_DataRecorder_VM_Alert_Average, "Average");
            // The int count widens to double for InitValues and is passed 1 and 4000 instead of
            // the 0-based pairs used elsewhere.
            VM_txtAlertTC.InitValues(TCCount, true, 1, 4000, true, true,
                Properties.Resources.Init_DataRecorder_VM_Alert_TC, "Threshold Count");

            VM_txtAlertMax.BlankValid = false;
            VM_txtAlertAverage.BlankValid = false;
            VM_txtAlertTC.BlankValid = false;

            // Zero places keeps the count shown as a whole number, matching the int cast in
            // GetAlertParameters.
            VM_txtAlertTC.ValuePlaces = 0;

            VM_chkAlertMax.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Alert_Max_Enable,
                "Max"
            };

            VM_chkAlertAverage.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Alert_Average_Enable,
                "Average"
            };

            VM_chkAlertThresholdCount.Tag = new string[] {
                Properties.Resources.Init_DataRecorder_VM_Alert_TC_Enable,
                "Threshold Count"
            };

            ValidateParameters();
        }

        public void GetAlertEnable(out bool MaxEnable, out bool AvgEnable, out bool TCEnable)
        {
            MaxEnable = VM_chkAlertMax.Checked;
            AvgEnable = VM_chkAlertAverage.Checked;
            TCEnable = VM_chkAlertThresholdCount.Checked;
        }

        public void GetAlertParameters(out double MaxValue, out double AvgValue, out int TCCount)
        {
            MaxValue = VM_txtAlertMax.Value;
            AvgValue = VM_txtAlertAverage.Value;
            // The cast truncates toward zero, so a stored 12.7 reads back as 12.
            TCCount = (int)VM_txtAlertTC.Value;
        }

        /// <summary>
        /// Combines the enable flags and the parameter values in a single call.
        /// </summary>
        public void GetAlerts(out bool MaxEnable, out bool AvgEnable, out double MaxValue, out double AvgValue,
                               out bool TCEnable, out int TCCount)
        {
            GetAlertEnable(out MaxEnable, out AvgEnable, out TCEnable);
            GetAlertParameters(out MaxValue, out AvgValue, out TCCount);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// When no measurement is checked, all three boxes turn red and get the same error text,
        /// copied from Max's Tag into the others at the end; otherwise the colours and text are
        /// cleared. It also enables the threshold group only with the Threshold Count measurement,
        /// and each alert check box only with its measurement.
        /// </summary>
        protected override bool ValidateMeasurements()
        {
            bool ok;

            if (!chkMeasMax.Checked && !chkMeasAverage.Checked && !chkMeasThresholdCount.Checked)
            {
                chkMeasMax.BackColor = Color.Red;
                chkMeasAverage.BackColor = Color.Red;
                chkMeasThresholdCount.BackColor = Color.Red;
                (chkMeasMax.Tag as string[])[3] = "Must select at least one measurement";
                ok = false;
            }
            else
            {
                chkMeasMax.BackColor = Color.Transparent;
                chkMeasAverage.BackColor = Color.Transparent;
                chkMeasThresholdCount.BackColor = Color.Transparent;
                (chkMeasMax.Tag as string[])[3] = "";
                ok = true;
            }

            grpThresholdCount.Enabled = chkMeasThresholdCount.Checked;

            VM_chkAlertMax.Enabled = chkMeasMax.Checked;
            VM_chkAlertAverage.Enabled = chkMeasAverage.Checked;
            VM_chkAlertThresholdCount.Enabled = chkMeasThresholdCount.Checked;

            // A disabled alert box is also unchecked, so unchecking the Max measurement clears the
            // Max alert, and ValidateAlerts then disables its text box.
            if (!VM_chkAlertMax.Enabled)
                VM_chkAlertMax.Checked = false;

            if (!VM_chkAlertAverage.Enabled)
                VM_chkAlertAverage.Checked = false;

            if (!VM_chkAlertThresholdCount.Enabled)
                VM_chkAlertThresholdCount.Checked = false;
            (chkMeasAverage.Tag as string[])[3] = (chkMeasMax.Tag as string[])[3];
            (chkMeasThresholdCount.Tag as string[])[3] = (chkMeasMax.Tag as string[])[3];
            return ok;
        }

        /// <summary>
        /// The baseline is checked in every case, while the threshold and duration fields count
        /// only while their group is enabled, so bad text in a disabled group does not fail
        /// validation.
        /// </summary>
        protected override bool ValidateSettings()
        {
            bool valid = true;

            if (!VM_txtBaseline.ValueValid)
                valid = false;

            if (grpThresholdCount.Enabled)
            {
                if (!VM_txtSetTCThresh.ValueValid)
                    valid = false;

                if (!VM_txtSetTCDuration.ValueValid)
                    valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Each alert text box follows its check box, and a disabled box's value is skipped, so an
        /// out-of-range number in an unchecked alert leaves the result true.
        /// </summary>
        protected override bool ValidateAlerts()
        {
            bool valid = true;

            VM_txtAlertMax.Enabled = VM_chkAlertMax.Checked;
            VM_txtAlertAverage.Enabled = VM_chkAlertAverage.Checked;
            VM_txtAlertTC.Enabled = VM_chkAlertThresholdCount.Checked;

            if (VM_txtAlertMax.Enabled)
            {
                if (!VM_txtAlertMax.ValueValid)
                    valid = false;
            }

            if (VM_txtAlertAverage.Enabled)
            {
                if (!VM_txtAlertAverage.ValueValid)
                    valid = false;
            }

            if (VM_txtAlertTC.Enabled)
            {
                if (!VM_txtAlertTC.ValueValid)
                    valid = false;
            }

            return valid;
        }
        #endregion
    }
}
