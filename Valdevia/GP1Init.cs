/*
 * A modal Windows Forms dialog edits a device setup across three tabs: general options, the data
 * recorder's measurement panels and the event recorder's triggers. The constructor builds the
 * panel array and lays out the controls. OnLoad copies the public config, caps, notes and passwd
 * into the controls through FillControls, which Reset runs again. General_Changed and the list
 * handlers keep enabling and panel visibility in step with the checkboxes, radios and selected
 * list item. On OK, ValidateAll must pass before btnOK_Click copies every control back into those
 * public fields and sets the dialog result; Cancel writes nothing back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Dormelia;
using ObdaLin;

namespace Valdevia
{
    /// <summary>
    /// The Initialize dialog. The caller sets config, caps, notes and passwd, shows it modally
    /// and, after OK, reads the same four back with the user's settings written in. OK closes
    /// only when every switched-on measurement panel and every enabled entry is valid.
    /// </summary>
    public class GP1Init : Form
    {
        /// <summary>
        /// Set by the caller before the form is shown, since OnLoad reads all four. Within this
        /// class only btnOK_Click assigns to them.
        /// </summary>
        public ttr.DeviceConfig config;
        public ttr.DeviceCaps caps;
        public string notes;
        public ttr.DevicePassword passwd;

        private TabControl tabInit = new TabControl();
        private TabPage tabGeneral = new TabPage("General");
        private TabPage tabData = new TabPage("Data Recorder");
        private TabPage tabEvent = new TabPage("Event Recorder");

        private TextBox txtMissionID = new TextBox();
        private TextBox txtNotes = new TextBox();
        private ComboBox comAccelRange = new ComboBox();
        private CheckBox chkDataRecorder = new CheckBox();
        private CheckBox chkEventRecorder = new CheckBox();
        private TrackBar trkMemory = new TrackBar();
        private Label labMemory = new Label();
        private RadioButton radStartOnInitialize = new RadioButton();
        private RadioButton radRemoteStart = new RadioButton();
        private CheckBox chkDelayedStart = new CheckBox();
        private DateTimePicker dtpStartDate = new DateTimePicker();
        private DateTimePicker dtpStartTime = new DateTimePicker();
        private CheckBox chkPassword = new CheckBox();
        private TextBox txtPassword = new TextBox();
        private TextBox txtVerify = new TextBox();

        private ValidTextBox txtEpoch = new ValidTextBox();
        private CheckedListBox lstMeasurements = new CheckedListBox();
        private Panel pnlPanels = new Panel();
        private AxisInitPanel pnlX = new AxisInitPanel("X Axis");
        private AxisInitPanel pnlY = new AxisInitPanel("Y Axis");
        private AxisInitPanel pnlZ = new AxisInitPanel("Z Axis");
        private VMInitPanel pnlVM = new VMInitPanel("Vector Magnitude");
        private OrtInitPanel pnlOrt = new OrtInitPanel("Orientation");
        private NZGInitPanel pnlNZG = new NZGInitPanel("Near Zero g");
        private PWInitPanel pnlPW = new PWInitPanel("Peak Duration");
        private TempInitPanel pnlTemp = new TempInitPanel("Temperature");
        private ButtonInitPanel pnlButton = new ButtonInitPanel("Button Press");
        private VBatInitPanel pnlVBat = new VBatInitPanel("Battery Voltage");
        /// <summary>
        /// Index i of this array, item i of lstMeasurements, entry i of the on array in
        /// FillControls and GetItemChecked(i) in btnOK_Click all name the same measurement, so
        /// reordering one means reordering all of them.
        /// </summary>
        private MeasurementPanel[] panels;

        private ValidTextBox txtPreTrig = new ValidTextBox();
        private RadioButton radStartButton = new RadioButton();
        private RadioButton radStartImmediate = new RadioButton();
        private RadioButton radStartMotion = new RadioButton();
        private ValidTextBox txtMotionThreshold = new ValidTextBox();
        private ValidTextBox txtMotionDuration = new ValidTextBox();
        private RadioButton radStopButton = new RadioButton();
        private RadioButton radStopCont = new RadioButton();
        private RadioButton radStopTime = new RadioButton();
        private ValidTextBox txtStopTime = new ValidTextBox();

        private Button btnOK = new Button();
        private Button btnCancel = new Button();
        private Button btnReset = new Button();

        public GP1Init()
        {
            // Built before InitializeComponent, which loops over it to fill lstMeasurements and
            // host each panel in pnlPanels.
            panels = new MeasurementPanel[] { pnlX, pnlY, pnlZ, pnlVM, pnlOrt, pnlNZG, pnlPW, pnlTemp, pnlButton, pnlVBat };
            InitializeComponent();
        }

        #region Layout

        /// <summary>
        /// Adds an auto-sized label to parent at 3 pixels below y, the offset against controls that
        /// Place puts at the same y. It returns the label so a caller can attach help to it, as is
        /// done for labLocal.
        /// </summary>
        private Label AddLabel(Control parent, string text, int x, int y)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            l.Location = new Point(x, y + 3);
            parent.Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Places a control and gives it the help text and name that F1 shows.
        /// </summary>
        private void Place(Control parent, Control c, string name, string text, int x, int y, int w, string help)
        {
            c.Name = name;
            // An empty text leaves the control's Text alone; the text boxes get their contents
            // from FillControls instead.
            if (text != "")
                c.Text = text;
            c.Location = new Point(x, y);
            c.Width = w;
            // A ValidTextBox shows its own help, with the text InitValues gives it.
            if (!(c is ValidTextBox))
            {
                // Tag holds the help body and a title. With no caption, the title is the name
                // after its three-letter prefix, so txtMissionID gets MissionID.
                // Control_HelpRequested casts Tag back to this two-string array.
                c.Tag = new string[] { help, text == "" ? name.Substring(3) : text };
                c.HelpRequested += new HelpEventHandler(Control_HelpRequested);
            }
            parent.Controls.Add(c);
        }

        /// <summary>
        /// Builds the three tab pages and the button row in code and hooks every handler. It runs
        /// once, from the constructor, before any data is loaded, so the handlers it attaches also
        /// fire while FillControls sets values.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            // General
            AddLabel(tabGeneral, "Mission ID:", 8, 10);
            Place(tabGeneral, txtMissionID, "txtMissionID", "", 130, 10, 220, Properties.Resources.Init_General_MissionID);
            AddLabel(tabGeneral, "Notes:", 8, 38);
            txtNotes.Multiline = true;
            txtNotes.ScrollBars = ScrollBars.Vertical;
            txtNotes.Height = 50;
            Place(tabGeneral, txtNotes, "txtNotes", "", 130, 38, 420, Properties.Resources.Init_General_Notes);
            AddLabel(tabGeneral, "Accelerometer range:", 8, 96);
            comAccelRange.DropDownStyle = ComboBoxStyle.DropDownList;
            Place(tabGeneral, comAccelRange, "comAccelRange", "", 130, 96, 80, Properties.Resources.Init_General_AccelerometerRange);
            Place(tabGeneral, chkDataRecorder, "chkDataRecorder", "Data recorder", 8, 126, 120, Properties.Resources.Init_General_DataRecorder);
            Place(tabGeneral, chkEventRecorder, "chkEventRecorder", "Event recorder", 130, 126, 120, Properties.Resources.Init_General_EventRecorder);
            AddLabel(tabGeneral, "Memory:", 8, 156);
            trkMemory.Minimum = 0;
            trkMemory.Maximum = 100;
            trkMemory.TickFrequency = 10;
            trkMemory.SmallChange = 5;
            trkMemory.LargeChange = 10;
            Place(tabGeneral, trkMemory, "trkMemory", "", 130, 150, 220, Properties.Resources.Init_General_MemoryProportioner);
            labMemory.AutoSize = true;
            labMemory.Location = new Point(360, 159);
            tabGeneral.Controls.Add(labMemory);
            Place(tabGeneral, radStartOnInitialize, "radStartOnInitialize", "Start on initialize", 8, 200, 140, Properties.Resources.Init_General_StartOnInitialize);
            Place(tabGeneral, radRemoteStart, "radRemoteStart", "Remote start", 160, 200, 120, Properties.Resources.Init_General_RemoteStart);
            Place(tabGeneral, chkDelayedStart, "chkDelayedStart", "Delayed start", 8, 228, 120, Properties.Resources.Init_General_DelayedStart);
            dtpStartDate.Format = DateTimePickerFormat.Short;
            Place(tabGeneral, dtpStartDate, "dtpStartDate", "", 130, 228, 100, Properties.Resources.Init_General_DelayedStart_Date);
            dtpStartTime.Format = DateTimePickerFormat.Time;
            dtpStartTime.ShowUpDown = true;
            Place(tabGeneral, dtpStartTime, "dtpStartTime", "", 240, 228, 100, Properties.Resources.Init_General_DelayedStart_Time);
            Label labLocal = AddLabel(tabGeneral, "(local time)", 350, 228);
            labLocal.Tag = new string[] { Properties.Resources.Init_LocalTime, "Local time" };
            labLocal.HelpRequested += new HelpEventHandler(Control_HelpRequested);
            Place(tabGeneral, chkPassword, "chkPassword", "Password", 8, 262, 120, Properties.Resources.Init_General_Password_Enable);
            txtPassword.UseSystemPasswordChar = true;
            Place(tabGeneral, txtPassword, "txtPassword", "", 130, 262, 150, Properties.Resources.Init_General_Password_Password);
            AddLabel(tabGeneral, "Verify:", 8, 290);
            txtVerify.UseSystemPasswordChar = true;
            Place(tabGeneral, txtVerify, "txtVerify", "", 130, 290, 150, Properties.Resources.Init_General_Password_Verify);

            chkDataRecorder.CheckedChanged += new EventHandler(General_Changed);
            chkEventRecorder.CheckedChanged += new EventHandler(General_Changed);
            chkDelayedStart.CheckedChanged += new EventHandler(General_Changed);
            chkPassword.CheckedChanged += new EventHandler(General_Changed);
            trkMemory.ValueChanged += new EventHandler(General_Changed);

            // Data recorder: the epoch, then the list of measurements with the selected one's
            // panel beside it; ticking an item switches its panel on.
            AddLabel(tabData, "Epoch:", 8, 10);
            Place(tabData, txtEpoch, "txtEpoch", "", 60, 10, 60, Properties.Resources.Init_DataRecorder_Epoch);
            AddLabel(tabData, "seconds", 125, 10);
            lstMeasurements.CheckOnClick = true;
            lstMeasurements.IntegralHeight = false;
            lstMeasurements.Height = 240;
            foreach (MeasurementPanel p in panels)
            {
                lstMeasurements.Items.Add(p.Text);
                p.Location = new Point(0, 0);
                p.Visible = false;
                pnlPanels.Controls.Add(p);
            }
            Place(tabData, lstMeasurements, "lstMeasurements", "", 8, 40, 150, Properties.Resources.Init_DataRecorder_Measurements);
            pnlPanels.Location = new Point(170, 40);
            pnlPanels.Size = new Size(360, 240);
            tabData.Controls.Add(pnlPanels);
            lstMeasurements.ItemCheck += new ItemCheckEventHandler(lstMeasurements_ItemCheck);
            lstMeasurements.SelectedIndexChanged += new EventHandler(lstMeasurements_SelectedIndexChanged);

            // Event recorder
            AddLabel(tabEvent, "Pre-trigger:", 8, 10);
            Place(tabEvent, txtPreTrig, "txtPreTrig", "", 130, 10, 60, Properties.Resources.Init_EventRecorder_PreTrig);
            AddLabel(tabEvent, "s", 195, 10);
            GroupBox grpStart = new GroupBox();
            grpStart.Text = "Start";
            grpStart.Location = new Point(8, 40);
            grpStart.Size = new Size(260, 150);
            tabEvent.Controls.Add(grpStart);
            Place(grpStart, radStartButton, "radStartButton", "Button", 10, 20, 120, Properties.Resources.Init_EventRecorder_Start_Button);
            Place(grpStart, radStartImmediate, "radStartImmediate", "Immediate", 10, 45, 120, Properties.Resources.Init_EventRecorder_Start_Immediate);
            Place(grpStart, radStartMotion, "radStartMotion", "Motion", 10, 70, 120, Properties.Resources.Init_EventRecorder_Start_Motion);
            AddLabel(grpStart, "Threshold:", 30, 95);
            Place(grpStart, txtMotionThreshold, "txtMotionThreshold", "", 110, 95, 60, Properties.Resources.Init_EventRecorder_Start_Motion_Threshold);
            AddLabel(grpStart, "g", 175, 95);
            AddLabel(grpStart, "Duration:", 30, 120);
            Place(grpStart, txtMotionDuration, "txtMotionDuration", "", 110, 120, 60, Properties.Resources.Init_EventRecorder_Start_Motion_Duration);
            AddLabel(grpStart, "s", 175, 120);
            GroupBox grpStop = new GroupBox();
            grpStop.Text = "Stop";
            grpStop.Location = new Point(280, 40);
            grpStop.Size = new Size(250, 150);
            tabEvent.Controls.Add(grpStop);
            Place(grpStop, radStopButton, "radStopButton", "Button", 10, 20, 120, Properties.Resources.Init_EventRecorder_Stop_Button);
            Place(grpStop, radStopCont, "radStopCont", "Continuous", 10, 45, 120, Properties.Resources.Init_EventRecorder_Stop_Cont);
            Place(grpStop, radStopTime, "radStopTime", "Time", 10, 70, 120, Properties.Resources.Init_EventRecorder_Stop_Time);
            Place(grpStop, txtStopTime, "txtStopTime", "", 110, 95, 60, Properties.Resources.Init_EventRecorder_Stop_Time_Seconds);
            AddLabel(grpStop, "s", 175, 95);
            radStartMotion.CheckedChanged += new EventHandler(General_Changed);
            radStopTime.CheckedChanged += new EventHandler(General_Changed);

            tabInit.TabPages.Add(tabGeneral);
            tabInit.TabPages.Add(tabData);
            tabInit.TabPages.Add(tabEvent);
            tabInit.Location = new Point(8, 8);
            tabInit.Size = new Size(560, 350);
            Controls.Add(tabInit);

            Place(this, btnReset, "btnReset", "Reset", 8, 366, 75, Properties.Resources.Init_Reset);
            Place(this, btnOK, "btnOK", "OK", 412, 366, 75, Properties.Resources.Init_Ok);
            Place(this, btnCancel, "btnCancel", "Cancel", 493, 366, 75, Properties.Resources.Init_Cancel);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnOK.Click += new EventHandler(btnOK_Click);
            btnReset.Click += new EventHandler(btnReset_Click);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(576, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Initialize Device";
            ResumeLayout(false);
        }

        #endregion

        #region Fill

        /// <summary>
        /// Filling on load rather than in the constructor lets the caller assign the four public
        /// fields after construction, as long as it does so before showing the form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FillControls();
        }

        /// <summary>
        /// Shows config, caps, notes and passwd; Reset calls it again, since they are written
        /// only on OK.
        /// </summary>
        private void FillControls()
        {
            // m and a supply the per-measurement enable and alert flags handed to the panels
            // below.
            ttr.DeviceMeasurements m = config.Measurement_Enable;
            ttr.DeviceAlerts a = config.Alert_Enable;

            // The mission ID box shows config.Notes; the free-text notes come from the separate
            // notes field.
            txtMissionID.Text = config.Notes;
            txtNotes.Text = notes;
            comAccelRange.Items.Clear();
            foreach (string r in caps.AccelRanges())
                comAccelRange.Items.Add(r + " g");
            // An Accel_Range past the end of the list from caps leaves nothing selected, and
            // btnOK_Click then keeps the stored range.
            if (config.Accel_Range < comAccelRange.Items.Count)
                comAccelRange.SelectedIndex = config.Accel_Range;
            chkDataRecorder.Checked = config.Data_Enable;
            chkEventRecorder.Checked = config.Event_Enable;
            int pages = config.Data_Flash_Max_Pages + config.Event_Flash_Max_Pages;
            // The slider shows the data recorder's percentage of the combined flash pages. For
            // example, 300 data pages and 100 event pages show 75; with no pages at all the slider
            // rests at 50.
            trkMemory.Value = pages == 0 ? 50 : (int)Math.Round(100.0 * config.Data_Flash_Max_Pages / pages);
            radRemoteStart.Checked = config.Remote_Start;
            radStartOnInitialize.Checked = !config.Remote_Start;
            chkDelayedStart.Checked = config.Delayed_Start != 0;
            // With no stored delay, the pickers default to one hour from now. Otherwise they show
            // now plus the stored seconds, so the time shown is relative to the current clock each
            // time.
            DateTime start = DateTime.Now.AddSeconds(config.Delayed_Start != 0 ? config.Delayed_Start : 3600);
            dtpStartDate.Value = start.Date;
            // The time picker gets the full value, but DelayedStartTime takes only its time of
            // day.
            dtpStartTime.Value = start;
            chkPassword.Checked = passwd.enabled;
            txtPassword.Text = passwd.password;
            txtVerify.Text = passwd.password;

            txtEpoch.InitValues(config.Epoch, true, 1, 65535, true, false, Properties.Resources.Init_DataRecorder_Epoch, "Epoch");
            txtEpoch.ValuePlaces = 0;

            pnlX.SetMeasurements(m.XAxis_Max, m.XAxis_Min, m.XAxis_Average, m.XAxis_ThresholdCount);
            pnlX.SetSettings(config.XAS_Set_Coupling, config.XAS_Set_Rate, config.XAS_Set_Abs_Enable,
                config.XAS_Set_TC_Max, config.XAS_Set_TC_Min, config.XAS_Set_TC_Duration);
            pnlX.SetAlerts(a.XAxis_Max, a.XAxis_Min, a.XAxis_Average, config.XAS_Alert_Max, config.XAS_Alert_Min,
                config.XAS_Alert_Average_Max, config.XAS_Alert_Average_Min, a.XAxis_ThresholdCount, config.XAS_Alert_TC_Count);
            pnlY.SetMeasurements(m.YAxis_Max, m.YAxis_Min, m.YAxis_Average, m.YAxis_ThresholdCount);
            pnlY.SetSettings(config.YAS_Set_Coupling, config.YAS_Set_Rate, config.YAS_Set_Abs_Enable,
                config.YAS_Set_TC_Max, config.YAS_Set_TC_Min, config.YAS_Set_TC_Duration);
            pnlY.SetAlerts(a.YAxis_Max, a.YAxis_Min, a.YAxis_Average, config.YAS_Alert_Max, config.YAS_Alert_Min,
                config.YAS_Alert_Average_Max, config.YAS_Alert_Average_Min, a.YAxis_ThresholdCount, config.YAS_Alert_TC_Count);
            pnlZ.SetMeasurements(m.ZAxis_Max, m.ZAxis_Min, m.ZAxis_Average, m.ZAxis_ThresholdCount);
            pnlZ.SetSettings(config.ZAS_Set_Coupling, config.ZAS_Set_Rate, config.ZAS_Set_Abs_Enable,
                config.ZAS_Set_TC_Max, config.ZAS_Set_TC_Min, config.ZAS_Set_TC_Duration);
            pnlZ.SetAlerts(a.ZAxis_Max, a.ZAxis_Min, a.ZAxis_Average, config.ZAS_Alert_Max, config.ZAS_Alert_Min,
                config.ZAS_Alert_Average_Max, config.ZAS_Alert_Average_Min, a.ZAxis_ThresholdCount, config.ZAS_Alert_TC_Count);
            pnlVM.SetMeasurements(m.VM_Max, m.VM_Average, m.VM_ThresholdCount);
            pnlVM.SetSettings(config.VM_Set_Abs_Enable, config.VM_Set_Baseline, config.VM_Set_TC_Max, config.VM_Set_TC_Duration);
            pnlVM.SetAlerts(a.VM_Max, a.VM_Average, config.VM_Alert_Max, config.VM_Alert_Average, a.VM_ThresholdCount, config.VM_Alert_TC_Count);
            pnlOrt.SetSettings(config.ORT_Set_Stable);
            pnlOrt.SetAlerts(a.Orientation, config.ORT_Alert_Correct);
            pnlNZG.SetMeasurements(m.Near_ZeroG_Count, m.Near_ZeroG_MaxDuration);
            pnlNZG.SetSettings(config.NZG_Set_Threshold, config.NZG_Set_Durration);
            pnlNZG.SetAlerts(a.Near_ZeroG, config.NZG_Alert_Count);
            pnlPW.SetSettings(config.PW_Set_Threshold, config.PW_Set_Baseline, config.PW_Set_SortBy,
                config.PW_Set_NZG_Threshold, config.PW_Set_NZG_Durration, config.PW_Set_NZG_Time);
            pnlPW.SetAlerts(a.Peak_Width, config.PW_Alert_Peak, config.PW_Alert_Durration, config.PW_Alert_DeltaV,
                config.PW_Alert_Logic_OP, config.PW_Alert_NZG);
            pnlTemp.SetSettings();
            pnlTemp.SetAlerts(a.Temperature_High, a.Temperature_Low, config.TEMP_Alert_High, config.TEMP_Alert_Low);
            pnlButton.SetSettings();
            pnlButton.SetAlerts();
            pnlVBat.SetSettings();
            pnlVBat.SetAlerts();

            // on[i] is true when any flag of measurement i is set, in the same order as panels.
            bool[] on = new bool[] {
                m.XAxis_Max || m.XAxis_Min || m.XAxis_Average || m.XAxis_ThresholdCount,
                m.YAxis_Max || m.YAxis_Min || m.YAxis_Average || m.YAxis_ThresholdCount,
                m.ZAxis_Max || m.ZAxis_Min || m.ZAxis_Average || m.ZAxis_ThresholdCount,
                m.VM_Max || m.VM_Average || m.VM_ThresholdCount,
                m.Orientation,
                m.Near_ZeroG_Count || m.Near_ZeroG_MaxDuration,
                m.Peak_Width,
                m.Temperature,
                m.Button_Press,
                m.Battery_Voltage };
            for (int i = 0; i < panels.Length; i++)
            {
                // SetItemChecked can raise ItemCheck, which sets the same state; the assignment
                // below sets it either way.
                lstMeasurements.SetItemChecked(i, on[i]);
                panels[i].Enabled = on[i];
            }
            // Selecting the first item lets SelectedIndexChanged show the X axis panel and hide
            // the rest.
            lstMeasurements.SelectedIndex = 0;

            txtPreTrig.InitValues(config.ER_Set_PreTrig_Time, true, 0, 10, true, false, Properties.Resources.Init_EventRecorder_PreTrig, "Pre-trigger");
            // Each radio is checked only for its own trigger value. A stored value matching none
            // leaves all three clear, and btnOK_Click then keeps the stored trigger.
            radStartButton.Checked = config.ER_Set_Trigger_Start == ttr.DeviceConfig.ER_Trigger_Start.Button;
            radStartImmediate.Checked = config.ER_Set_Trigger_Start == ttr.DeviceConfig.ER_Trigger_Start.Immediate;
            radStartMotion.Checked = config.ER_Set_Trigger_Start == ttr.DeviceConfig.ER_Trigger_Start.Custom;
            txtMotionThreshold.InitValues(config.ER_Set_Threshold, true, 0, 20, true, false, Properties.Resources.Init_EventRecorder_Start_Motion_Threshold, "Threshold");
            txtMotionDuration.InitValues(config.ER_Set_Durration, true, 0, 2.5, true, false, Properties.Resources.Init_EventRecorder_Start_Motion_Duration, "Duration");
            radStopButton.Checked = config.ER_Set_Trigger_Stop == ttr.DeviceConfig.ER_Trigger_Stop.Button;
            radStopCont.Checked = config.ER_Set_Trigger_Stop == ttr.DeviceConfig.ER_Trigger_Stop.Continuous;
            radStopTime.Checked = config.ER_Set_Trigger_Stop == ttr.DeviceConfig.ER_Trigger_Stop.Record_Time;
            txtStopTime.InitValues(config.ER_Set_Record_Time, true, 0.01, 3600, true, false, Properties.Resources.Init_EventRecorder_Stop_Time_Seconds, "Record time");

            // Setting Checked raises CheckedChanged only when the value changes, so this explicit
            // call brings enabling in line with the loaded values even when nothing changed.
            General_Changed(null, EventArgs.Empty);
        }

        #endregion

        #region Events

        /// <summary>
        /// Enables what the general choices allow: a recorder's page and its memory share, the
        /// delayed start date and time, the password boxes and the event trigger values.
        /// </summary>
        private void General_Changed(object sender, EventArgs e)
        {
            // Clearing a recorder's checkbox disables every direct child of its tab. A control
            // inside a disabled parent reports Enabled as false, so the epoch box, the panels and
            // the trigger boxes under it also drop out of ValidateAll.
            foreach (Control c in tabData.Controls)
                c.Enabled = chkDataRecorder.Checked;
            foreach (Control c in tabEvent.Controls)
                c.Enabled = chkEventRecorder.Checked;
            // The split only matters when both recorders are on, because btnOK_Click gives a lone
            // recorder all the memory.
            trkMemory.Enabled = chkDataRecorder.Checked && chkEventRecorder.Checked;
            // For example, a slider value of 70 reads Data 70% / Event 30%.
            labMemory.Text = string.Format("Data {0}% / Event {1}%", trkMemory.Value, 100 - trkMemory.Value);
            dtpStartDate.Enabled = chkDelayedStart.Checked;
            dtpStartTime.Enabled = chkDelayedStart.Checked;
            txtPassword.Enabled = chkPassword.Checked;
            txtVerify.Enabled = chkPassword.Checked;
            // These set each box's own state. Inside a disabled event tab, the boxes still report
            // Enabled as false.
            txtMotionThreshold.Enabled = radStartMotion.Checked;
            txtMotionDuration.Enabled = radStartMotion.Checked;
            txtStopTime.Enabled = radStopTime.Checked;
        }

        /// <summary>
        /// e.NewValue is the state after the click, since ItemCheck fires before the item's check
        /// changes. Ticking an item switches its panel on, and unticking switches it off.
        /// </summary>
        private void lstMeasurements_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            panels[e.Index].Enabled = e.NewValue == CheckState.Checked;
        }

        /// <summary>
        /// Only the selected item's panel is visible; with no selection (index -1), all panels are
        /// hidden.
        /// </summary>
        private void lstMeasurements_SelectedIndexChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < panels.Length; i++)
                panels[i].Visible = i == lstMeasurements.SelectedIndex;
        }

        private void Control_HelpRequested(object sender, HelpEventArgs hevent)
        {
            // Every sender here got a two-string Tag from Place or from the local-time label
            // setup: element 0 is the help body and element 1 is the title.
            Control ctrl = (Control)sender;
            string[] tag = (string[])ctrl.Tag;
            HelpPopup.DisplayHelpPopup(ctrl, tag[0], tag[1]);
            // Marking the event handled keeps it from passing on to the parent controls.
            hevent.Handled = true;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Edits made since load are lost, and the public fields themselves stay as they were.
            FillControls();
        }

        private DateTime DelayedStartTime()
        {
            // Joins the date picker's day with the time picker's time of day, ignoring the time
            // picker's own date part. For example, a day D and a time of 14:30 give D at 14:30.
            return dtpStartDate.Value.Date + dtpStartTime.Value.TimeOfDay;
        }

        /// <summary>
        /// Checks every enabled entry and switched-on panel without stopping at the first
        /// failure, so each bad box turns red; the first failing panel is brought into view.
        /// </summary>
        private bool ValidateAll()
        {
            bool ok = true;
            ValidTextBox[] boxes = new ValidTextBox[] { txtEpoch, txtPreTrig, txtMotionThreshold, txtMotionDuration, txtStopTime };

            // ValueValid is read only from enabled boxes, so a disabled trigger or record-time box
            // may hold anything.
            foreach (ValidTextBox b in boxes)
                if (b.Enabled && !b.ValueValid) ok = false;
            // Walking backwards means the lowest failing index is selected last, so the first bad
            // panel in list order is the one left on screen. For example, if panels 2 and 6 fail,
            // index 6 is selected first and then 2.
            for (int i = panels.Length - 1; i >= 0; i--)
            {
                if (panels[i].Enabled && !panels[i].ValidateParameters())
                {
                    ok = false;
                    tabInit.SelectedTab = tabData;
                    lstMeasurements.SelectedIndex = i;
                }
            }
            // A delayed start must lie after the current time, as measured when OK is pressed.
            if (chkDelayedStart.Checked && DelayedStartTime() <= DateTime.Now)
            {
                ok = false;
                HelpPopup.DisplayHelpPopup(dtpStartTime, Properties.Resources.Init_HelpDes_VerifyTime,
                    Properties.Resources.Init_General_DelayedStart_Time, "Delayed start", "");
            }
            // This check runs only when the password checkbox is on: an empty password, or a
            // verify box that differs from it, fails.
            if (chkPassword.Checked && (txtPassword.Text == "" || txtPassword.Text != txtVerify.Text))
            {
                ok = false;
                HelpPopup.DisplayHelpPopup(txtVerify, Properties.Resources.Init_HelpDes_PasswordVerify,
                    Properties.Resources.Init_General_Password_Verify, "Verify", "");
            }
            return ok;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // On failure the method returns without setting DialogResult, so the dialog stays open
            // with the errors marked.
            if (!ValidateAll())
                return;

            ttr.DeviceMeasurements m = config.Measurement_Enable;
            ttr.DeviceAlerts a = config.Alert_Enable;

            config.Notes = txtMissionID.Text;
            notes = txtNotes.Text;
            if (comAccelRange.SelectedIndex >= 0)
                config.Accel_Range = (byte)comAccelRange.SelectedIndex;
            config.Data_Enable = chkDataRecorder.Checked;
            config.Event_Enable = chkEventRecorder.Checked;
            // Both recorders share the memory as the slider says; one alone gets all of it.
            int pages = config.Data_Flash_Max_Pages + config.Event_Flash_Max_Pages;
            // share is the data recorder's percentage: 100 when the event recorder is off
            // (including when both are off), 0 when the event recorder is on alone, and otherwise
            // the slider value.
            int share = !config.Event_Enable ? 100 : !config.Data_Enable ? 0 : trkMemory.Value;
            // Integer division rounds down and the event recorder takes the remainder, so the
            // total stays the same. For example, 7 pages at 50 give data 3 and event 4.
            config.Data_Flash_Max_Pages = pages * share / 100;
            config.Event_Flash_Max_Pages = pages - config.Data_Flash_Max_Pages;
            config.Remote_Start = radRemoteStart.Checked;
            // Ceiling rounds partial seconds up, so a start 90.2 s away stores 91. ValidateAll has
            // required this time to lie ahead when it checked.
            config.Delayed_Start = chkDelayedStart.Checked ? (uint)Math.Ceiling((DelayedStartTime() - DateTime.Now).TotalSeconds) : 0;
            passwd.enabled = chkPassword.Checked;
            // Turning the password off also clears the stored password.
            passwd.password = chkPassword.Checked ? txtPassword.Text : "";

            config.Epoch = txtEpoch.Value;

            // Every panel's values are written back; its measurement and alert flags only when
            // it is switched on.
            bool on, max, min, avg, tc, aMax, aMin, aAvg, aTC;
            // The shared out variables are reused for each panel, so each group reads them right
            // after its own Get calls.
            on = lstMeasurements.GetItemChecked(0);
            pnlX.GetMeasurements(out max, out min, out avg, out tc);
            pnlX.GetSettings(out config.XAS_Set_Coupling, out config.XAS_Set_Rate, out config.XAS_Set_Abs_Enable,
                out config.XAS_Set_TC_Max, out config.XAS_Set_TC_Min, out config.XAS_Set_TC_Duration);
            pnlX.GetAlerts(out aMax, out aMin, out aAvg, out config.XAS_Alert_Max, out config.XAS_Alert_Min,
                out config.XAS_Alert_Average_Max, out config.XAS_Alert_Average_Min, out aTC, out config.XAS_Alert_TC_Count);
            // For example, with X unticked, a max alert set in its panel still gives a.XAxis_Max
            // as false.
            m.XAxis_Max = on && max; m.XAxis_Min = on && min; m.XAxis_Average = on && avg; m.XAxis_ThresholdCount = on && tc;
            a.XAxis_Max = on && aMax; a.XAxis_Min = on && aMin; a.XAxis_Average = on && aAvg; a.XAxis_ThresholdCount = on && aTC;

            on = lstMeasurements.GetItemChecked(1);
            pnlY.GetMeasurements(out max, out min, out avg, out tc);
            pnlY.GetSettings(out config.YAS_Set_Coupling, out config.YAS_Set_Rate, out config.YAS_Set_Abs_Enable,
                out config.YAS_Set_TC_Max, out config.YAS_Set_TC_Min, out config.YAS_Set_TC_Duration);
            pnlY.GetAlerts(out aMax, out aMin, out aAvg, out config.YAS_Alert_Max, out config.YAS_Alert_Min,
                out config.YAS_Alert_Average_Max, out config.YAS_Alert_Average_Min, out aTC, out config.YAS_Alert_TC_Count);
            m.YAxis_Max = on && max; m.YAxis_Min = on && min; m.YAxis_Average = on && avg; m.YAxis_ThresholdCount = on && tc;
            a.YAxis_Max = on && aMax; a.YAxis_Min = on && aMin; a.YAxis_Average = on && aAvg; a.YAxis_ThresholdCount = on && aTC;

            on = lstMeasurements.GetItemChecked(2);
            pnlZ.GetMeasurements(out max, out min, out avg, out tc);
            pnlZ.GetSettings(out config.ZAS_Set_Coupling, out config.ZAS_Set_Rate, out config.ZAS_Set_Abs_Enable,
                out config.ZAS_Set_TC_Max, out config.ZAS_Set_TC_Min, out config.ZAS_Set_TC_Duration);
            pnlZ.GetAlerts(out aMax, out aMin, out aAvg, out config.ZAS_Alert_Max, out config.ZAS_Alert_Min,
                out config.ZAS_Alert_Average_Max, out config.ZAS_Alert_Average_Min, out aTC, out config.ZAS_Alert_TC_Count);
            m.ZAxis_Max = on && max; m.ZAxis_Min = on && min; m.ZAxis_Average = on && avg; m.ZAxis_ThresholdCount = on && tc;
            a.ZAxis_Max = on && aMax; a.ZAxis_Min = on && aMin; a.ZAxis_Average = on && aAvg; a.ZAxis_ThresholdCount = on && aTC;

            on = lstMeasurements.GetItemChecked(3);
            pnlVM.GetMeasurements(out max, out avg, out tc);
            pnlVM.GetSettings(out config.VM_Set_Abs_Enable, out config.VM_Set_Baseline, out config.VM_Set_TC_Max, out config.VM_Set_TC_Duration);
            pnlVM.GetAlerts(out aMax, out aAvg, out config.VM_Alert_Max, out config.VM_Alert_Average, out aTC, out config.VM_Alert_TC_Count);
            m.VM_Max = on && max; m.VM_Average = on && avg; m.VM_ThresholdCount = on && tc;
            a.VM_Max = on && aMax; a.VM_Average = on && aAvg; a.VM_ThresholdCount = on && aTC;

            on = lstMeasurements.GetItemChecked(4);
            pnlOrt.GetSettings(out config.ORT_Set_Stable);
            // For orientation, and for peak width below, aMax carries the panel's single alert
            // flag, while the measurement flag is the tick alone.
            pnlOrt.GetAlerts(out aMax, out config.ORT_Alert_Correct);
            m.Orientation = on;
            a.Orientation = on && aMax;

            on = lstMeasurements.GetItemChecked(5);
            // Here tc receives the count flag and max receives the maximum-duration flag.
            pnlNZG.GetMeasurements(out tc, out max);
            pnlNZG.GetSettings(out config.NZG_Set_Threshold, out config.NZG_Set_Durration);
            pnlNZG.GetAlerts(out aTC, out config.NZG_Alert_Count);
            m.Near_ZeroG_Count = on && tc; m.Near_ZeroG_MaxDuration = on && max;
            a.Near_ZeroG = on && aTC;

            on = lstMeasurements.GetItemChecked(6);
            pnlPW.GetSettings(out config.PW_Set_Threshold, out config.PW_Set_Baseline, out config.PW_Set_SortBy,
                out config.PW_Set_NZG_Threshold, out config.PW_Set_NZG_Durration, out config.PW_Set_NZG_Time);
            pnlPW.GetAlerts(out aMax, out config.PW_Alert_Peak, out config.PW_Alert_Durration, out config.PW_Alert_DeltaV,
                out config.PW_Alert_Logic_OP, out config.PW_Alert_NZG);
            m.Peak_Width = on;
            a.Peak_Width = on && aMax;

            on = lstMeasurements.GetItemChecked(7);
            pnlTemp.GetSettings();
            pnlTemp.GetAlerts(out aMax, out aMin, out config.TEMP_Alert_High, out config.TEMP_Alert_Low);
            m.Temperature = on;
            a.Temperature_High = on && aMax; a.Temperature_Low = on && aMin;

            // Button press and battery voltage take only the tick; their panels' Get calls take no
            // arguments.
            pnlButton.GetSettings();
            pnlButton.GetAlerts();
            m.Button_Press = lstMeasurements.GetItemChecked(8);
            pnlVBat.GetSettings();
            pnlVBat.GetAlerts();
            m.Battery_Voltage = lstMeasurements.GetItemChecked(9);

            config.ER_Set_PreTrig_Time = txtPreTrig.Value;
            // Only the checked radio assigns the trigger, so with none checked the stored start
            // trigger stays.
            if (radStartButton.Checked) config.ER_Set_Trigger_Start = ttr.DeviceConfig.ER_Trigger_Start.Button;
            if (radStartImmediate.Checked) config.ER_Set_Trigger_Start = ttr.DeviceConfig.ER_Trigger_Start.Immediate;
            if (radStartMotion.Checked) config.ER_Set_Trigger_Start = ttr.DeviceConfig.ER_Trigger_Start.Custom;
            // Threshold, duration and record time are copied even when their radio is not chosen
            // and their boxes are disabled.
            config.ER_Set_Threshold = txtMotionThreshold.Value;
            config.ER_Set_Durration = txtMotionDuration.Value;
            if (radStopButton.Checked) config.ER_Set_Trigger_Stop = ttr.DeviceConfig.ER_Trigger_Stop.Button;
            if (radStopCont.Checked) config.ER_Set_Trigger_Stop = ttr.DeviceConfig.ER_Trigger_Stop.Continuous;
            if (radStopTime.Checked) config.ER_Set_Trigger_Stop = ttr.DeviceConfig.ER_Trigger_Stop.Record_Time;
            config.ER_Set_Record_Time = txtStopTime.Value;

            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
