/*
 * Lets a user choose which per-axis statistics to record (Max, Min, Average, Threshold Count), the
 * axis coupling and rate, the threshold-counter limits, and the alert limits, and reads those
 * choices back out. A caller loads values through SetMeasurements, SetSettings and SetAlerts. Each
 * of these ends with a call to ValidateParameters, and the matching Get methods read the controls
 * back. The three Validate overrides do more than check values. ValidateMeasurements enables,
 * disables and unchecks the dependent settings and alert controls, and ValidateSettings and
 * ValidateAlerts then test only the boxes it left enabled. User clicks, rate changes and focus
 * leaving a numeric box are all routed to the shared handlers validate_control and
 * cancel_validate_control.
 */
#region Using_Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ObdaLin;
using static Dormelia.ttr;
#endregion

namespace Valdevia
{
    public class AxisInitPanel : MeasurementPanel
    {
        #region Var
        #region Controls_Var
        /// <summary>
        /// The two coupling buttons sit together in groupBox1, so checking one unchecks the other.
        /// Only radAC decides the coupling in GetSettings and whether the rate box is editable.
        /// </summary>
        private System.Windows.Forms.RadioButton radDC;
        private System.Windows.Forms.RadioButton radAC;
        private System.Windows.Forms.Label label29;
        /// <summary>
        /// Enabled only while Average is measured; ValidateMeasurements clears it otherwise.
        /// </summary>
        private System.Windows.Forms.CheckBox chkAbs;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.CheckBox chkAlertMin;
        /// <summary>
        /// Enabled together with txtAlertAverageMin whenever the Average alert is checked.
        /// </summary>
        private ObdaLin.ValidTextBox txtAlertAverageMax;
        private System.Windows.Forms.Label label17;
        private ObdaLin.ValidTextBox txtAlertMax;
        private System.Windows.Forms.Label label23;
        private ObdaLin.ValidTextBox txtAlertMin;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.CheckBox chkAlertMax;
        private ObdaLin.ValidTextBox txtAlertAverageMin;
        private System.Windows.Forms.CheckBox chkAlertAverage;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label26;
        /// <summary>
        /// The measurement checkboxes are BGCheckBox so their BackColor can be turned red as a
        /// group when none is selected.
        /// </summary>
        private ObdaLin.BGCheckBox chkMeasAverage;
        private ObdaLin.BGCheckBox chkMeasMin;
        private ObdaLin.BGCheckBox chkMeasMax;
        /// <summary>
        /// Holds boxed doubles 0.1, 0.2, 0.5 and 1.0 once SetSettings has run; both RateToIdx and
        /// GetSettings unbox its items as double.
        /// </summary>
        private System.Windows.Forms.ComboBox comServoRate;
        private System.Windows.Forms.GroupBox groupBox1;
        private ObdaLin.BGCheckBox chkMeasThresholdCount;
        /// <summary>
        /// Its Enabled state mirrors chkMeasThresholdCount and is what gates validation of the
        /// three boxes inside it.
        /// </summary>
        private System.Windows.Forms.GroupBox grpThresholdCount;
        private ObdaLin.ValidTextBox txtSetTCMax;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private ObdaLin.ValidTextBox txtSetTCDuration;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private ObdaLin.ValidTextBox txtSetTCMin;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkAlertThresholdCount;
        /// <summary>
        /// Holds a whole count but is edited and stored as a double like the other ValidTextBox
        /// fields.
        /// </summary>
        private ObdaLin.ValidTextBox txtAlertTC;
        #endregion
        #endregion
        #region Var_Generated
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Init
        /// <summary>
        /// Default layout/init
        /// </summary>
        public AxisInitPanel()
            : this("AxisInitPanel")
        {
        }

        /// <summary>
        /// This layout/init receives a name
        /// </summary>
        /// <param name="Name">Name of the layout/init</param>
        public AxisInitPanel(string Name)
            : base(Name)
        {
            // The controls are created here, so every Tag and handler below must be set after this
            // call or they would hit null fields.
            InitializeComponent();
            UpdateNoPanel();
            // Measurement tags hold four strings because ValidateMeasurements writes the error
            // text into index 3. A shorter array would throw there. The other tags hold only two
            // entries, and nothing writes index 3 on them.
            chkMeasMax.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Meas_Max, "Max", "", "" };
            chkMeasMin.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Meas_Min, "Min", "", "" };
            chkMeasAverage.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Meas_Average, "Average", "", "" };
            chkMeasThresholdCount.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Meas_ThresholdCount, "Threshold Count", "", "" };

            // Click, unlike CheckedChanged, is raised by user clicks and not when code assigns
            // Checked. The programmatic changes made by the Set methods and ValidateMeasurements
            // therefore do not re-enter validate_control.
            chkMeasMax.Click += new System.EventHandler(this.validate_control);
            chkMeasMin.Click += new System.EventHandler(this.validate_control);
            chkMeasAverage.Click += new System.EventHandler(this.validate_control);
            chkMeasThresholdCount.Click += new System.EventHandler(this.validate_control);
            chkAbs.Click += new System.EventHandler(this.validate_control);
            // SelectedIndexChanged also fires when SetSettings assigns SelectedIndex to a
            // different index, so this handler runs during loading as well as on user choice.
            comServoRate.SelectedIndexChanged += new System.EventHandler(this.validate_control);
            radDC.Click += new System.EventHandler(this.validate_control);
            radAC.Click += new System.EventHandler(this.validate_control);
            // Validating fires when focus leaves the box, so range errors are caught on exit
            // rather than on each keystroke.
            txtSetTCMax.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
            txtSetTCMin.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
            txtSetTCDuration.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);

            // Help requests are routed only from the coupling buttons and the rate box; the other
            // controls are not wired here.
            this.radDC.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MeasurementPanel_HelpRequested);
            this.radAC.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MeasurementPanel_HelpRequested);
            this.comServoRate.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MeasurementPanel_HelpRequested);
            
            // The alert enable boxes use Click for the same reason as the measurement boxes above.
            chkAlertMax.Click += new System.EventHandler(this.validate_control);
            chkAlertMin.Click += new System.EventHandler(this.validate_control);
            chkAlertAverage.Click += new System.EventHandler(this.validate_control);
            chkAlertThresholdCount.Click += new System.EventHandler(this.validate_control);
            txtAlertMax.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
            txtAlertMin.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
            txtAlertAverageMax.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
            txtAlertAverageMin.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
            txtAlertTC.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
        }

        #endregion
        #region Axis_Controls
        /// <summary>
        /// Convert a Servo Rate to the node in the comServoRate combobox that is closest
        /// </summary>
        int RateToIdx(double Rate)
        {
            double distance;
            // The starting value of 0 is never compared; the first item overwrites dmin and node
            // before any test.
            double dmin = 0;
            int node = 0;

            // Ties go to the later item because of the <= test, so 0.75 (0.25 from both 0.5 and
            // 1.0) maps to index 3, the 1.0 entry. An empty list returns 0. Each item is unboxed
            // as a double, so the combo box may hold only boxed doubles.
            for (int i = 0; i < comServoRate.Items.Count; i++)
            {
                distance = Math.Abs(Rate - (double)comServoRate.Items[i]);
                if (i == 0)
                {
                    dmin = distance;
                    node = i;
                }
                else
                {
                    // Example with Rate 0.3: the distances are about 0.2, 0.1, 0.2 and 0.7, so
                    // dmin ends at 0.1 and node is 1, the 0.2 entry.
                    if (distance <= dmin)
                    {
                        dmin = distance;
                        node = i;
                    }
                }
            }
            // The result is an index into the list as it stands now, which is why SetSettings
            // fills the list first.
            return node;
        }//int
        #endregion
        #region Set_Get_Parameters
        #region Measurements
        /// <summary>
        /// Loads the four measurement checkboxes. Assigning Checked raises no Click, so validation
        /// has to be run explicitly at the end.
        /// </summary>
        public void SetMeasurements(bool MeasMax, bool MeasMin, bool MeasAverage, bool MeasTC)
        {
            chkMeasMax.Checked = MeasMax;
            chkMeasMin.Checked = MeasMin;
            chkMeasAverage.Checked = MeasAverage;
            chkMeasThresholdCount.Checked = MeasTC;
            // Selecting nothing is treated as a request for the default of Average only. This
            // keeps the panel from opening with the "at least one measurement" error showing.
            if (!MeasMax && !MeasMin && !MeasAverage && !MeasTC) chkMeasAverage.Checked = true;
            // This runs only after all four boxes are set, so the enabling and unchecking of
            // dependent controls sees the final combination rather than a half-applied one.
            ValidateParameters();
        }
        /// <summary>
        /// Reads the boxes as they stand. After SetMeasurements(false, false, false, false), this
        /// returns Average as true because of the default applied there.
        /// </summary>
        public void GetMeasurements(out bool MeasMax, out bool MeasMin, out bool MeasAverage, out bool MeasTC)
        {
            MeasMax = chkMeasMax.Checked;
            MeasMin = chkMeasMin.Checked;
            MeasAverage = chkMeasAverage.Checked;
            MeasTC = chkMeasThresholdCount.Checked;
        }
        #endregion
        #region Settings
        /// <summary>
        /// Loads coupling, rate, the absolute-value flag and the threshold-counter limits. This
        /// method is also the place where the settings-tab Tags and the rate list are created.
        /// </summary>
        public void SetSettings(DeviceConfig.AxisCoupling Coupling, double ServoRate, bool AbsEnable,
            double TCMax, double TCMin, double TCDuration)
        {
            // Any coupling value other than AC selects DC.
            if (Coupling == DeviceConfig.AxisCoupling.AC) radAC.Checked = true;
            else radDC.Checked = true;
            // The list is rebuilt on every call, so calling this twice leaves four entries, not
            // eight.
            comServoRate.Items.Clear();
            // The literals are doubles, so each item is stored as a boxed double, which the
            // unboxing casts in RateToIdx and GetSettings require.
            comServoRate.Items.AddRange(new object[] { 0.1, 0.2, 0.5, 1.0 });
            // This must come after the AddRange above, because RateToIdx reads the items that are
            // already in the list. Any rate maps to some entry, so a value outside 0.1..1.0 snaps
            // to the nearest end, for example 5.0 becomes 1.0.
            comServoRate.SelectedIndex = RateToIdx(ServoRate);
            // If ValidateMeasurements runs afterwards with Average off, this value is cleared
            // again, so AbsEnable survives only when Average is measured.
            chkAbs.Checked = AbsEnable;

            // The threshold limits accept -20..20 g and the duration accepts 0..2.5 s. These
            // bounds replace the designer's disabled limits of 0.
            txtSetTCMax.InitValues(TCMax, true, -20.0, 20.0, true, true, Properties.Resources.Init_DataRecorder_AS_Set_TCMax, "Threshold Count Max");
            txtSetTCMin.InitValues(TCMin, true, -20.0, 20.0, true, true, Properties.Resources.Init_DataRecorder_AS_Set_TCMin, "Threshold Count Min");
            txtSetTCDuration.InitValues(TCDuration, true, 0.0, 2.5, true, true, Properties.Resources.Init_DataRecorder_AS_Set_TCDuration, "Threshold Count Duration");

            // These Tags hold only two entries and are created here, not in the constructor. They
            // stay null until the first SetSettings call.
            chkAbs.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Set_ABS, "Absolute value average" };
            radDC.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Set_DC, "DC" };
            radAC.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Set_AC, "AC" };
            comServoRate.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Set_Rate, "Rate" };

            // Settings validation depends on grpThresholdCount.Enabled, so it reflects the
            // measurement boxes as they stand when this runs.
            ValidateParameters();
        }
        public void GetSettings(out DeviceConfig.AxisCoupling Coupling, out double ServoRate,
            out bool AbsEnable, out double TCMax, out double TCMin, out double TCDuration)
        {
            // Only radAC is tested; any state where it is unchecked reports DC.
            if (radAC.Checked) Coupling = DeviceConfig.AxisCoupling.AC;
            else Coupling = DeviceConfig.AxisCoupling.DC;
            // This needs a selection, which SetSettings provides. If the selection is null, the
            // unboxing cast throws.
            ServoRate = (double)comServoRate.SelectedItem;
            AbsEnable = chkAbs.Checked;
            // The three threshold values are returned whether or not the group is enabled or its
            // text is valid; nothing here checks ValueValid.
            TCMax = txtSetTCMax.Value;
            TCMin = txtSetTCMin.Value;
            TCDuration = txtSetTCDuration.Value;
        }
        #endregion
        #region Alerts
        /// <summary>
        /// Loads alert enables and limits. Because ValidateMeasurements unchecks any alert whose
        /// measurement is off, an enable passed here survives only if its measurement is checked
        /// when validation runs. Calling SetMeasurements before this method keeps the two in step.
        /// </summary>
        public void SetAlerts(bool MaxEnable, bool MinEnable, bool AvgEnable,
            double MaxValue, double MinValue, double AvgMax, double AvgMin, bool TCEnable, int TCCount)
        {
            chkAlertMax.Checked = MaxEnable;
            chkAlertMin.Checked = MinEnable;
            chkAlertAverage.Checked = AvgEnable;
            // This one is unchecked by ValidateMeasurements unless Threshold Count is measured.
            chkAlertThresholdCount.Checked = TCEnable;

            txtAlertMax.InitValues(MaxValue, true, -20.0, 20.0, true, true, Properties.Resources.Init_DataRecorder_AS_Alert_Max, "Max");
            txtAlertMin.InitValues(MinValue, true, -20.0, 20.0, true, true, Properties.Resources.Init_DataRecorder_AS_Alert_Min, "Min");
            txtAlertAverageMax.InitValues(AvgMax, true, -20.0, 20.0, true, true, Properties.Resources.Init_DataRecorder_AS_Alert_Average_Max, "Average Max");
            txtAlertAverageMin.InitValues(AvgMin, true, -20.0, 20.0, true, true, Properties.Resources.Init_DataRecorder_AS_Alert_Average_Min, "Average Min");
            // The count is edited as a double in the range 1..4000. The ValuePlaces set below
            // forces whole numbers.
            txtAlertTC.InitValues(TCCount, true, 1.0, 4000.0, true, true, Properties.Resources.Init_DataRecorder_AS_Alert_TC, "Threshold Count");

            // A blank alert box counts as invalid rather than defaulting to a value.
            txtAlertMax.BlankValid = false;
            txtAlertMin.BlankValid = false;
            txtAlertAverageMax.BlankValid = false;
            txtAlertAverageMin.BlankValid = false;
            txtAlertTC.BlankValid = false;
            // This is set after InitValues so the count shows no decimals. A typed 12.7 would
            // still be truncated to 12 by the int cast in GetAlertParameters.
            txtAlertTC.ValuePlaces = 0;

            // As with the settings Tags, these two-entry arrays are created here, so they stay
            // null before the first SetAlerts call.
            chkAlertMax.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Alert_Max_Enable, "Max" };
            chkAlertMin.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Alert_Min_Enable, "Min" };
            chkAlertAverage.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Alert_Average_Enable, "Average" };
            chkAlertThresholdCount.Tag = new string[] { Properties.Resources.Init_DataRecorder_AS_Alert_TC_Enable, "Threshold Count" };

            // After this call, enables for unmeasured values may already be cleared, and the limit
            // boxes are enabled or disabled to match.
            ValidateParameters();
        }
        /// <summary>
        /// Reads the enables after any unchecking done by validation, so they can differ from what
        /// SetAlerts received.
        /// </summary>
        public void GetAlertEnable(out bool MaxEnable, out bool MinEnable, out bool AvgEnable, out bool TCEnable)
        {
            MaxEnable = chkAlertMax.Checked;
            MinEnable = chkAlertMin.Checked;
            AvgEnable = chkAlertAverage.Checked;
            TCEnable = chkAlertThresholdCount.Checked;
        }
        /// <summary>
        /// Returns every limit, including those in disabled boxes whose alert is off; a caller
        /// pairs these with GetAlertEnable to know which ones apply.
        /// </summary>
        public void GetAlertParameters(out double MaxValue, out double MinValue, out double AvgMax, out double AvgMin, out int TCCount)
        {
            MaxValue = txtAlertMax.Value;
            MinValue = txtAlertMin.Value;
            AvgMax = txtAlertAverageMax.Value;
            AvgMin = txtAlertAverageMin.Value;
            // The cast truncates toward zero, so 12.9 becomes 12.
            TCCount = (int)txtAlertTC.Value;
        }
        /// <summary>
        /// Combines both alert getters into one call with the same output order as SetAlerts's
        /// parameters.
        /// </summary>
        public void GetAlerts(out bool MaxEnable, out bool MinEnable, out bool AvgEnable,
            out double MaxValue, out double MinValue, out double AvgMax, out double AvgMin, out bool TCEnable, out int TCCount)
        {
            // This returns the same values as calling the two getters separately.
            GetAlertEnable(out MaxEnable, out MinEnable, out AvgEnable, out TCEnable);
            GetAlertParameters(out MaxValue, out MinValue, out AvgMax, out AvgMin, out TCCount);
        }
        #endregion
        #endregion
        #region Validateparameters
        /// <summary>
        /// Validate measurement parameters and change back colors
        /// </summary>
        protected override bool ValidateMeasurements()
        {
            // Besides returning whether at least one measurement is chosen, this method enforces
            // the dependencies between measurements, the settings tab and the alerts tab.
            bool result;
            // All four boxes are marked red because the error belongs to the group, not to a
            // single box.
            if (!chkMeasMax.Checked && !chkMeasMin.Checked && !chkMeasAverage.Checked && !chkMeasThresholdCount.Checked)
            {
                chkMeasMax.BackColor = Color.Red;
                chkMeasMin.BackColor = Color.Red;
                chkMeasAverage.BackColor = Color.Red;
                chkMeasThresholdCount.BackColor = Color.Red;
                ((string[])chkMeasMax.Tag)[3] = "Must select at least one measurement";
                result = false;
            }
            else
            {
                // Transparent undoes the red marking once any one measurement is chosen again.
                chkMeasMax.BackColor = Color.Transparent;
                chkMeasMin.BackColor = Color.Transparent;
                chkMeasAverage.BackColor = Color.Transparent;
                chkMeasThresholdCount.BackColor = Color.Transparent;
                ((string[])chkMeasMax.Tag)[3] = "";
                result = true;
            }
            
            // Absolute value applies only to the average, so it is unchecked whenever Average is
            // off. It is not restored when Average is turned back on.
            chkAbs.Enabled = chkMeasAverage.Checked;
            if (!chkAbs.Enabled) chkAbs.Checked = false;
    
            // Disabling the group makes ValidateSettings skip its three boxes. Invalid threshold
            // entries therefore do not block the panel while Threshold Count is not measured.
            grpThresholdCount.Enabled = chkMeasThresholdCount.Checked;

            // An alert can only be enabled for a value that is measured. Unchecking it here also
            // causes ValidateAlerts to disable its limit box and skip its check.
            chkAlertMax.Enabled = chkMeasMax.Checked;
            // Enabled is set for all three boxes before any of them is unchecked, and each uncheck
            // tests the Enabled value just assigned.
            chkAlertMin.Enabled = chkMeasMin.Checked;
            chkAlertAverage.Enabled = chkMeasAverage.Checked;
            if (!chkAlertMax.Enabled) chkAlertMax.Checked = false;
            if (!chkAlertMin.Enabled) chkAlertMin.Checked = false;
            if (!chkAlertAverage.Enabled) chkAlertAverage.Checked = false;
            chkAlertThresholdCount.Enabled = chkMeasThresholdCount.Checked;
            // Threshold Count's alert follows the same rule as the other three, tied to
            // chkMeasThresholdCount.
            if (!chkAlertThresholdCount.Enabled) chkAlertThresholdCount.Checked = false;

            ((string[])chkMeasMin.Tag)[3] = ((string[])chkMeasMax.Tag)[3];
            ((string[])chkMeasAverage.Tag)[3] = ((string[])chkMeasMax.Tag)[3];
            ((string[])chkMeasThresholdCount.Tag)[3] = ((string[])chkMeasMax.Tag)[3];

            // By now the shared error text has been copied to all four measurement Tags, so each
            // carries the same message. The result reflects only the at-least-one rule; the enable
            // changes above never make it false.
            return result;
        }//bool

        /// <summary>
        /// Validate Settings
        /// </summary>
        protected override bool ValidateSettings()
        {
            // Starts true so that, with the threshold group disabled, the settings tab always
            // passes.
            bool result = true;

            // Rate is only editable under AC coupling. The selected rate is still returned by
            // GetSettings under DC.
            comServoRate.Enabled = radAC.Checked;

            // This depends on grpThresholdCount.Enabled, which ValidateMeasurements sets. That
            // method has to run first for this result to reflect the current checkboxes.
            if (grpThresholdCount.Enabled)
            {
                // The three tests are not short-circuited; any one invalid box makes the result
                // false, and all three are still read.
                if (!txtSetTCMax.ValueValid) result = false;
                if (!txtSetTCMin.ValueValid) result = false;
                if (!txtSetTCDuration.ValueValid) result = false;
            }

            // Coupling and rate never affect this result; only the threshold boxes can fail it.
            return result;
        }//bool

        /// <summary>
        /// Validate Alerts
        /// </summary>
        protected override bool ValidateAlerts()
        {
            // Starts true, so with no alert checked this method returns true.
            bool result = true;

            // Only boxes whose alert is checked are validated, so out-of-range text in an
            // unchecked alert does not fail the panel.
            txtAlertMax.Enabled = chkAlertMax.Checked;
            // Each box's Enabled is copied from its alert checkbox first, so the tests below are
            // equivalent to checking the checkbox itself.
            txtAlertMin.Enabled = chkAlertMin.Checked;
            // Both average limits follow the single Average alert checkbox.
            txtAlertAverageMax.Enabled = chkAlertAverage.Checked;
            txtAlertAverageMin.Enabled = chkAlertAverage.Checked;
            txtAlertTC.Enabled = chkAlertThresholdCount.Checked;

            // Each enabled box is tested on its own; one invalid limit is enough to return false,
            // and the rest are still evaluated.
            if (txtAlertMax.Enabled)
            {
                if (!txtAlertMax.ValueValid) result = false;
            }
            if (txtAlertMin.Enabled)
            {
                if (!txtAlertMin.ValueValid) result = false;
            }
            if (txtAlertAverageMax.Enabled)
            {
                if (!txtAlertAverageMax.ValueValid) result = false;
            }
            if (txtAlertAverageMin.Enabled)
            {
                if (!txtAlertAverageMin.ValueValid) result = false;
            }
            if (txtAlertTC.Enabled)
            {
                if (!txtAlertTC.ValueValid) result = false;
            }
            // A false result means at least one checked alert has a limit its ValidTextBox reports
            // as invalid, such as a blank box, since BlankValid is false for all five.
            return result;
        }//bool
        #endregion
        #region Var_Dispose_Init_Component
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is null unless the designer created it, hence the check.
            if (disposing && (components != null))
            {
                // Disposes whatever the designer placed in the container before the base class
                // releases the panel and its child controls.
                components.Dispose();
            }
            // Called for both disposing values, so the base class always gets its own cleanup
            // step.
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.radDC = new System.Windows.Forms.RadioButton();
            this.radAC = new System.Windows.Forms.RadioButton();
            this.label29 = new System.Windows.Forms.Label();
            this.chkAbs = new System.Windows.Forms.CheckBox();
            this.label28 = new System.Windows.Forms.Label();
            this.chkAlertMin = new System.Windows.Forms.CheckBox();
            this.txtAlertAverageMax = new ObdaLin.ValidTextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txtAlertMax = new ObdaLin.ValidTextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.txtAlertMin = new ObdaLin.ValidTextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.chkAlertMax = new System.Windows.Forms.CheckBox();
            this.txtAlertAverageMin = new ObdaLin.ValidTextBox();
            this.chkAlertAverage = new System.Windows.Forms.CheckBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.chkMeasMax = new ObdaLin.BGCheckBox();
            this.chkMeasMin = new ObdaLin.BGCheckBox();
            this.chkMeasAverage = new ObdaLin.BGCheckBox();
            this.comServoRate = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkMeasThresholdCount = new ObdaLin.BGCheckBox();
            this.grpThresholdCount = new System.Windows.Forms.GroupBox();
            this.txtSetTCMax = new ObdaLin.ValidTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSetTCMin = new ObdaLin.ValidTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtSetTCDuration = new ObdaLin.ValidTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.chkAlertThresholdCount = new System.Windows.Forms.CheckBox();
            this.txtAlertTC = new ObdaLin.ValidTextBox();
            this.tabSettings.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.tabPageAlerts.SuspendLayout();
            this.pnlMeasurement.SuspendLayout();
            this.tabPageMeasurements.SuspendLayout();
            this.groupBox1.SuspendLayout();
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
            this.tabPageSettings.Controls.Add(this.groupBox1);
            this.tabPageSettings.Controls.Add(this.chkAbs);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageAlerts
            // 
            this.tabPageAlerts.Controls.Add(this.chkAlertThresholdCount);
            this.tabPageAlerts.Controls.Add(this.txtAlertTC);
            this.tabPageAlerts.Controls.Add(this.chkAlertMin);
            this.tabPageAlerts.Controls.Add(this.txtAlertAverageMax);
            this.tabPageAlerts.Controls.Add(this.label17);
            this.tabPageAlerts.Controls.Add(this.txtAlertMax);
            this.tabPageAlerts.Controls.Add(this.label23);
            this.tabPageAlerts.Controls.Add(this.txtAlertMin);
            this.tabPageAlerts.Controls.Add(this.label24);
            this.tabPageAlerts.Controls.Add(this.chkAlertMax);
            this.tabPageAlerts.Controls.Add(this.txtAlertAverageMin);
            this.tabPageAlerts.Controls.Add(this.chkAlertAverage);
            this.tabPageAlerts.Controls.Add(this.label25);
            this.tabPageAlerts.Controls.Add(this.label27);
            this.tabPageAlerts.Controls.Add(this.label26);
            this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
            this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
            // 
            // tabPageMeasurements
            // 
            this.tabPageMeasurements.Controls.Add(this.chkMeasThresholdCount);
            this.tabPageMeasurements.Controls.Add(this.chkMeasAverage);
            this.tabPageMeasurements.Controls.Add(this.chkMeasMin);
            this.tabPageMeasurements.Controls.Add(this.chkMeasMax);
            this.tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
            this.tabPageMeasurements.Size = new System.Drawing.Size(352, 213);
            // 
            // radDC
            // 
            this.radDC.AutoSize = true;
            this.radDC.Location = new System.Drawing.Point(6, 17);
            this.radDC.Name = "radDC";
            this.radDC.Size = new System.Drawing.Size(40, 17);
            this.radDC.TabIndex = 0;
            this.radDC.Text = "DC";
            this.radDC.UseVisualStyleBackColor = true;
            // 
            // radAC
            // 
            this.radAC.AutoSize = true;
            this.radAC.Checked = true;
            this.radAC.Location = new System.Drawing.Point(6, 40);
            this.radAC.Name = "radAC";
            this.radAC.Size = new System.Drawing.Size(39, 17);
            this.radAC.TabIndex = 1;
            this.radAC.TabStop = true;
            this.radAC.Text = "AC";
            this.radAC.UseVisualStyleBackColor = true;
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(151, 43);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(23, 13);
            this.label29.TabIndex = 42;
            this.label29.Text = "g/s";
            // 
            // chkAbs
            // 
            this.chkAbs.AutoSize = true;
            this.chkAbs.Checked = true;
            this.chkAbs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAbs.Location = new System.Drawing.Point(65, 82);
            this.chkAbs.Name = "chkAbs";
            this.chkAbs.Size = new System.Drawing.Size(138, 17);
            this.chkAbs.TabIndex = 1;
            this.chkAbs.Text = "Absolute value average";
            this.chkAbs.UseVisualStyleBackColor = true;
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(57, 43);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(33, 13);
            this.label28.TabIndex = 43;
            this.label28.Text = "Rate:";
            // 
            // chkAlertMin
            // 
            this.chkAlertMin.AutoSize = true;
            this.chkAlertMin.Location = new System.Drawing.Point(38, 79);
            this.chkAlertMin.Name = "chkAlertMin";
            this.chkAlertMin.Size = new System.Drawing.Size(43, 17);
            this.chkAlertMin.TabIndex = 2;
            this.chkAlertMin.Text = "Min";
            this.chkAlertMin.UseVisualStyleBackColor = true;
            // 
            // txtAlertAverageMax
            // 
            this.txtAlertAverageMax.BackColor = System.Drawing.SystemColors.Window;
            this.txtAlertAverageMax.BlankValid = false;
            this.txtAlertAverageMax.Location = new System.Drawing.Point(220, 73);
            this.txtAlertAverageMax.Name = "txtAlertAverageMax";
            this.txtAlertAverageMax.Size = new System.Drawing.Size(55, 20);
            this.txtAlertAverageMax.TabIndex = 5;
            this.txtAlertAverageMax.Text = "0";
            this.txtAlertAverageMax.Value = 0;
            this.txtAlertAverageMax.ValueMax = 0;
            this.txtAlertAverageMax.ValueMaxEnable = false;
            this.txtAlertAverageMax.ValueMin = 0;
            this.txtAlertAverageMax.ValueMinEnable = false;
            this.txtAlertAverageMax.ValuePlaces = 2;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(277, 102);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(13, 13);
            this.label17.TabIndex = 46;
            this.label17.Text = "g";
            // 
            // txtAlertMax
            // 
            this.txtAlertMax.BackColor = System.Drawing.SystemColors.Window;
            this.txtAlertMax.BlankValid = false;
            this.txtAlertMax.Location = new System.Drawing.Point(87, 51);
            this.txtAlertMax.Name = "txtAlertMax";
            this.txtAlertMax.Size = new System.Drawing.Size(55, 20);
            this.txtAlertMax.TabIndex = 1;
            this.txtAlertMax.Text = "0";
            this.txtAlertMax.Value = 0;
            this.txtAlertMax.ValueMax = 0;
            this.txtAlertMax.ValueMaxEnable = false;
            this.txtAlertMax.ValueMin = 0;
            this.txtAlertMax.ValueMinEnable = false;
            this.txtAlertMax.ValuePlaces = 2;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(187, 102);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(27, 13);
            this.label23.TabIndex = 47;
            this.label23.Text = "Min:";
            // 
            // txtAlertMin
            // 
            this.txtAlertMin.BackColor = System.Drawing.SystemColors.Window;
            this.txtAlertMin.BlankValid = false;
            this.txtAlertMin.Location = new System.Drawing.Point(87, 77);
            this.txtAlertMin.Name = "txtAlertMin";
            this.txtAlertMin.Size = new System.Drawing.Size(55, 20);
            this.txtAlertMin.TabIndex = 3;
            this.txtAlertMin.Text = "0";
            this.txtAlertMin.Value = 0;
            this.txtAlertMin.ValueMax = 0;
            this.txtAlertMin.ValueMaxEnable = false;
            this.txtAlertMin.ValueMin = 0;
            this.txtAlertMin.ValueMinEnable = false;
            this.txtAlertMin.ValuePlaces = 2;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(184, 76);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(30, 13);
            this.label24.TabIndex = 45;
            this.label24.Text = "Max:";
            // 
            // chkAlertMax
            // 
            this.chkAlertMax.AutoSize = true;
            this.chkAlertMax.Location = new System.Drawing.Point(38, 53);
            this.chkAlertMax.Name = "chkAlertMax";
            this.chkAlertMax.Size = new System.Drawing.Size(46, 17);
            this.chkAlertMax.TabIndex = 0;
            this.chkAlertMax.Text = "Max";
            this.chkAlertMax.UseVisualStyleBackColor = true;
            // 
            // txtAlertAverageMin
            // 
            this.txtAlertAverageMin.BackColor = System.Drawing.SystemColors.Window;
            this.txtAlertAverageMin.BlankValid = false;
            this.txtAlertAverageMin.Location = new System.Drawing.Point(220, 99);
            this.txtAlertAverageMin.Name = "txtAlertAverageMin";
            this.txtAlertAverageMin.Size = new System.Drawing.Size(55, 20);
            this.txtAlertAverageMin.TabIndex = 6;
            this.txtAlertAverageMin.Text = "0";
            this.txtAlertAverageMin.Value = 0;
            this.txtAlertAverageMin.ValueMax = 0;
            this.txtAlertAverageMin.ValueMaxEnable = false;
            this.txtAlertAverageMin.ValueMin = 0;
            this.txtAlertAverageMin.ValueMinEnable = false;
            this.txtAlertAverageMin.ValuePlaces = 2;
            // 
            // chkAlertAverage
            // 
            this.chkAlertAverage.AutoSize = true;
            this.chkAlertAverage.Location = new System.Drawing.Point(190, 50);
            this.chkAlertAverage.Name = "chkAlertAverage";
            this.chkAlertAverage.Size = new System.Drawing.Size(66, 17);
            this.chkAlertAverage.TabIndex = 4;
            this.chkAlertAverage.Text = "Average";
            this.chkAlertAverage.UseVisualStyleBackColor = true;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(277, 76);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(13, 13);
            this.label25.TabIndex = 43;
            this.label25.Text = "g";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(148, 54);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(13, 13);
            this.label27.TabIndex = 41;
            this.label27.Text = "g";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(148, 80);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(13, 13);
            this.label26.TabIndex = 42;
            this.label26.Text = "g";
            // 
            // chkMeasMax
            // 
            this.chkMeasMax.AutoSize = true;
            this.chkMeasMax.Checked = true;
            this.chkMeasMax.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasMax.Location = new System.Drawing.Point(66, 35);
            this.chkMeasMax.Name = "chkMeasMax";
            this.chkMeasMax.Size = new System.Drawing.Size(46, 17);
            this.chkMeasMax.TabIndex = 0;
            this.chkMeasMax.Text = "Max";
            this.chkMeasMax.UseVisualStyleBackColor = true;
            // 
            // chkMeasMin
            // 
            this.chkMeasMin.AutoSize = true;
            this.chkMeasMin.Checked = true;
            this.chkMeasMin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasMin.Location = new System.Drawing.Point(66, 58);
            this.chkMeasMin.Name = "chkMeasMin";
            this.chkMeasMin.Size = new System.Drawing.Size(43, 17);
            this.chkMeasMin.TabIndex = 1;
            this.chkMeasMin.Text = "Min";
            this.chkMeasMin.UseVisualStyleBackColor = true;
            // 
            // chkMeasAverage
            // 
            this.chkMeasAverage.AutoSize = true;
            this.chkMeasAverage.Checked = true;
            this.chkMeasAverage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasAverage.Location = new System.Drawing.Point(66, 81);
            this.chkMeasAverage.Name = "chkMeasAverage";
            this.chkMeasAverage.Size = new System.Drawing.Size(66, 17);
            this.chkMeasAverage.TabIndex = 2;
            this.chkMeasAverage.Text = "Average";
            this.chkMeasAverage.UseVisualStyleBackColor = true;
            // 
            // comServoRate
            // 
            this.comServoRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comServoRate.FormattingEnabled = true;
            this.comServoRate.Location = new System.Drawing.Point(96, 40);
            this.comServoRate.Name = "comServoRate";
            this.comServoRate.Size = new System.Drawing.Size(49, 21);
            this.comServoRate.TabIndex = 2;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radAC);
            this.groupBox1.Controls.Add(this.radDC);
            this.groupBox1.Controls.Add(this.comServoRate);
            this.groupBox1.Controls.Add(this.label29);
            this.groupBox1.Controls.Add(this.label28);
            this.groupBox1.Location = new System.Drawing.Point(65, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(193, 70);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Axis Coupling";
            // 
            // chkMeasThresholdCount
            // 
            this.chkMeasThresholdCount.AutoSize = true;
            this.chkMeasThresholdCount.Checked = true;
            this.chkMeasThresholdCount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMeasThresholdCount.Location = new System.Drawing.Point(66, 104);
            this.chkMeasThresholdCount.Name = "chkMeasThresholdCount";
            this.chkMeasThresholdCount.Size = new System.Drawing.Size(104, 17);
            this.chkMeasThresholdCount.TabIndex = 3;
            this.chkMeasThresholdCount.Text = "Threshold Count";
            this.chkMeasThresholdCount.UseVisualStyleBackColor = true;
            // 
            // grpThresholdCount
            // 
            this.grpThresholdCount.Controls.Add(this.txtSetTCDuration);
            this.grpThresholdCount.Controls.Add(this.label5);
            this.grpThresholdCount.Controls.Add(this.label6);
            this.grpThresholdCount.Controls.Add(this.txtSetTCMin);
            this.grpThresholdCount.Controls.Add(this.label3);
            this.grpThresholdCount.Controls.Add(this.label4);
            this.grpThresholdCount.Controls.Add(this.txtSetTCMax);
            this.grpThresholdCount.Controls.Add(this.label1);
            this.grpThresholdCount.Controls.Add(this.label2);
            this.grpThresholdCount.Location = new System.Drawing.Point(65, 105);
            this.grpThresholdCount.Name = "grpThresholdCount";
            this.grpThresholdCount.Size = new System.Drawing.Size(193, 102);
            this.grpThresholdCount.TabIndex = 2;
            this.grpThresholdCount.TabStop = false;
            this.grpThresholdCount.Text = "Threshold Counter";
            // 
            // txtSetTCMax
            // 
            this.txtSetTCMax.BackColor = System.Drawing.SystemColors.Window;
            this.txtSetTCMax.BlankValid = false;
            this.txtSetTCMax.Location = new System.Drawing.Point(64, 19);
            this.txtSetTCMax.Name = "txtSetTCMax";
            this.txtSetTCMax.Size = new System.Drawing.Size(55, 20);
            this.txtSetTCMax.TabIndex = 46;
            this.txtSetTCMax.Text = "0";
            this.txtSetTCMax.Value = 0;
            this.txtSetTCMax.ValueMax = 0;
            this.txtSetTCMax.ValueMaxEnable = false;
            this.txtSetTCMax.ValueMin = 0;
            this.txtSetTCMax.ValueMinEnable = false;
            this.txtSetTCMax.ValuePlaces = 2;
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
            // txtSetTCMin
            // 
            this.txtSetTCMin.BackColor = System.Drawing.SystemColors.Window;
            this.txtSetTCMin.BlankValid = false;
            this.txtSetTCMin.Location = new System.Drawing.Point(64, 45);
            this.txtSetTCMin.Name = "txtSetTCMin";
            this.txtSetTCMin.Size = new System.Drawing.Size(55, 20);
            this.txtSetTCMin.TabIndex = 49;
            this.txtSetTCMin.Text = "0";
            this.txtSetTCMin.Value = 0;
            this.txtSetTCMin.ValueMax = 0;
            this.txtSetTCMin.ValueMaxEnable = false;
            this.txtSetTCMin.ValueMin = 0;
            this.txtSetTCMin.ValueMinEnable = false;
            this.txtSetTCMin.ValuePlaces = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(31, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(27, 13);
            this.label3.TabIndex = 51;
            this.label3.Text = "Min:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(121, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(13, 13);
            this.label4.TabIndex = 50;
            this.label4.Text = "g";
            // 
            // txtSetTCDuration
            // 
            this.txtSetTCDuration.BackColor = System.Drawing.SystemColors.Window;
            this.txtSetTCDuration.BlankValid = false;
            this.txtSetTCDuration.Location = new System.Drawing.Point(64, 71);
            this.txtSetTCDuration.Name = "txtSetTCDuration";
            this.txtSetTCDuration.Size = new System.Drawing.Size(55, 20);
            this.txtSetTCDuration.TabIndex = 52;
            this.txtSetTCDuration.Text = "0";
            this.txtSetTCDuration.Value = 0;
            this.txtSetTCDuration.ValueMax = 0;
            this.txtSetTCDuration.ValueMaxEnable = false;
            this.txtSetTCDuration.ValueMin = 0;
            this.txtSetTCDuration.ValueMinEnable = false;
            this.txtSetTCDuration.ValuePlaces = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 74);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 54;
            this.label5.Text = "Duration:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(121, 74);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(12, 13);
            this.label6.TabIndex = 53;
            this.label6.Text = "s";
            // 
            // chkAlertThresholdCount
            // 
            this.chkAlertThresholdCount.AutoSize = true;
            this.chkAlertThresholdCount.Location = new System.Drawing.Point(38, 145);
            this.chkAlertThresholdCount.Name = "chkAlertThresholdCount";
            this.chkAlertThresholdCount.Size = new System.Drawing.Size(104, 17);
            this.chkAlertThresholdCount.TabIndex = 48;
            this.chkAlertThresholdCount.Text = "Threshold Count";
            this.chkAlertThresholdCount.UseVisualStyleBackColor = true;
            // 
            // txtAlertTC
            // 
            this.txtAlertTC.BackColor = System.Drawing.SystemColors.Window;
            this.txtAlertTC.BlankValid = false;
            this.txtAlertTC.Location = new System.Drawing.Point(148, 142);
            this.txtAlertTC.Name = "txtAlertTC";
            this.txtAlertTC.Size = new System.Drawing.Size(55, 20);
            this.txtAlertTC.TabIndex = 49;
            this.txtAlertTC.Text = "0";
            this.txtAlertTC.Value = 0;
            this.txtAlertTC.ValueMax = 0;
            this.txtAlertTC.ValueMaxEnable = false;
            this.txtAlertTC.ValueMin = 0;
            this.txtAlertTC.ValueMinEnable = false;
            this.txtAlertTC.ValuePlaces = 2;
            // 
            // AxisInitPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "AxisInitPanel";
            this.tabSettings.ResumeLayout(false);
            this.tabPageSettings.ResumeLayout(false);
            this.tabPageSettings.PerformLayout();
            this.tabPageAlerts.ResumeLayout(false);
            this.tabPageAlerts.PerformLayout();
            this.pnlMeasurement.ResumeLayout(false);
            this.tabPageMeasurements.ResumeLayout(false);
            this.tabPageMeasurements.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpThresholdCount.ResumeLayout(false);
            this.grpThresholdCount.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
