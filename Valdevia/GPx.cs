/*
 * Connects a sensor device to a host application through IDevice, handing the host the menu and
 * toolbar item lists built by InitializeComponent and driving the device with one timer. With no
 * document attached, the timer polls device status every second and writes a one-line summary to
 * the host. Attaching a GPxStreamData document configures the device for streaming, and the same
 * timer then fetches sample batches every 10 ms. Any TTR_Exception from a device call goes through
 * ErrorDeviceDisconnect, which stops the timer, disconnects, drops the document and tells the
 * host. DeviceHost and ActualDevice must be set before GRange lookups or status output can work,
 * because they supply the host and the capability data.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

using ObdaLin;
using Dormelia;
using DeviceIdentify = Dormelia.sdcomm.DeviceIdentify;

using PluginInterface;

namespace Valdevia
{
    partial class GPx : UserControl, IDevice
    {
        private IHost mHost = null;
        /// <summary>
        /// Every device call in this control goes through this instance; the ActualDevice setter
        /// replaces it, and the one created here serves only until then.
        /// </summary>
        private ttr tt = new ttr();
        /// <summary>
        /// A single timer serves both modes: its Interval is switched between StatusInterval and
        /// SampleInterval, and its tick picks the work based on whether a document is attached.
        /// </summary>
        private Timer stattmr = null;

        /// <summary>
        /// GetDeviceMenu and GetDeviceToolBar return these same list instances, so the removals
        /// made in the ActualDevice setter change the lists callers already hold.
        /// </summary>
        private List<ToolStripItem> mDeviceMenu = null;
        private List<ToolStripItem> mDeviceToolBar = null;

        /// <summary>
        /// Non-null means streaming mode: ticks call StreamUpdate instead of StatusUpdate, and
        /// SetStreamGui disables the recorder commands.
        /// </summary>
        private IDocument mAttachedDoc = null;
        private Form mHostForm = null;
        /// <summary>
        /// Stays null until the ActualDevice setter reads it; AccelerometerRanges and
        /// GetGRangeValue dereference it without a check.
        /// </summary>
        private ttr.DeviceCaps mDeviceCaps = null;
        /// <summary>
        /// Range index sent to SetAccelRange when streaming is enabled, and immediately when
        /// changed while a document is attached.
        /// </summary>
        private int mGRange = 0;
        /// <summary>
        /// Set by StartStreaming and forced back to false whenever streaming is enabled or
        /// disabled.
        /// </summary>
        private bool mStreamSamples = false;
        /// <summary>
        /// Read once in the ActualDevice setter; DeviceType 2 trims the menu and toolbar.
        /// </summary>
        private DeviceIdentify mDeviceID = null;

        private const int StatusInterval = 1000; // Status check every second
        private const int SampleInterval = 10; // Check for samples every 1 / 100 s

        public GPx()
        {
            // Creates the timer and both item lists, so it must run before any member touches
            // stattmr, mDeviceMenu or mDeviceToolBar.
            InitializeComponent();
        }

        public string DeviceName
        {
            get { return "GPx"; }
        }

        /// <summary>
        /// Setting a non-null host reports the connection state, fills the status bar at once
        /// instead of after the first one-second wait, and starts status polling. Setting null
        /// leaves the timer running, and the next tick performs a full DeviceDisconnect.
        /// </summary>
        public IHost DeviceHost
        {
            get { return mHost; }
            set
            {
                mHost = value;
                if (mHost != null)
                {
                    SetStreamGui();
                    // The explicit cast throws InvalidCastException if the host object is not a
                    // Form; the Form is used as the owner of every error popup.
                    mHostForm = (Form)mHost;
                    mHost.DeviceConnectionChanged(tt.Connected);
                    StatusUpdate();
                    stattmr.Interval = StatusInterval;
                    stattmr.Enabled = true;
                }
            }
        }

        public bool DeviceConnected()
        {
            return tt.Connected;
        }

        /// <summary>
        /// Teardown used after a device error. The timer is stopped first so no tick reaches the
        /// failed device, and the document is detached without calling DisableStreaming, which
        /// would talk to the device again. The host is told tt.Connected as it stands after
        /// Disconnect.
        /// </summary>
        private void ErrorDeviceDisconnect()
        {
            stattmr.Enabled = false;
            tt.Disconnect();
            if (mAttachedDoc != null)
            {
                mAttachedDoc.DeviceDetach();
                mAttachedDoc = null;
            }
            if (mHost != null)
                mHost.DeviceConnectionChanged(tt.Connected);
        }

        /// <summary>
        /// Orderly shutdown: when a document is attached, DisableStreaming first turns streaming
        /// off on the device and resets the LED, then the shared teardown runs.
        /// </summary>
        public void DeviceDisconnect()
        {
            stattmr.Enabled = false;
            if (mAttachedDoc != null)
                DisableStreaming();
            ErrorDeviceDisconnect();
        }

        public List<ToolStripItem> GetDeviceMenu()
        {
            return mDeviceMenu;
        }

        public List<ToolStripItem> GetDeviceToolBar()
        {
            return mDeviceToolBar;
        }

        /// <summary>
        /// Accepts only documents whose exact runtime type is GPxStreamData; a subclass fails the
        /// GetType comparison and returns false. The document is stored only after EnableStreaming
        /// succeeds, so a refused or failed enable leaves no document attached.
        /// </summary>
        public bool DocumentAttach(IDocument newdoc)
        {
            if (newdoc.GetType() == typeof(GPxStreamData))
            {
                // Detaching first restores the status interval and clears the old document, and
                // EnableStreaming then switches the timer to the sample interval for the new one.
                if (mAttachedDoc != null)
                    DocumentDetach();
                if (EnableStreaming())
                {
                    mAttachedDoc = newdoc;
                    mAttachedDoc.DeviceAttach(this);
                    // Disables the recorder commands now that a document is attached; the Stream
                    // items stay enabled.
                    SetStreamGui();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Stops device streaming, clears the document so the next tick runs StatusUpdate at the
        /// one-second interval set by DisableStreaming, and re-enables the recorder commands.
        /// </summary>
        public void DocumentDetach()
        {
            DisableStreaming();
            mAttachedDoc = null;
            SetStreamGui();
        }

        /// <summary>
        /// Returns false with nothing changed when no document is attached. Otherwise the flag and
        /// LED follow en: green while capturing, red while not, matching the red LED set by
        /// EnableStreaming.
        /// </summary>
        public bool StartStreaming(bool en)
        {
            if (mAttachedDoc == null)
                return false;
            mStreamSamples = en;
            if (en)
            {
                tt.SetLED(SensorDevice.LED_CMD_ON, SensorDevice.LED_PRIO_COMMAND, SensorDevice.LED_GREEN, 0, 0, 0);
            }
            else
            {
                tt.SetLED(SensorDevice.LED_CMD_ON, SensorDevice.LED_PRIO_COMMAND, SensorDevice.LED_RED, 0, 0, 0);
            }
            return true;
        }

        /// <summary>
        /// Reads the device state first. Idle and Streaming proceed without asking; any other state
        /// means monitoring is configured, and the user must answer Yes before that configuration
        /// is replaced, while No returns false with the device untouched.
        /// </summary>
        private bool EnableStreaming()
        {
            ttr.DeviceStatus ds;
            try
            {
                ds = tt.GetDeviceStatus();
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not get device status: {0}\n{1}", xcp.Message, xcp.ToString()));
                return false;
            }
            if (ds.State != ttr.MonitorState.Idle && ds.State != ttr.MonitorState.Streaming)
            {
                DialogResult dr = MessagePopup.Show(mHostForm,
                    "This device is currently configured for data monitoring. Would you like to reconfigure for data streaming?",
                    "Enable streaming",
                    MessageBoxButtons.YesNo);
                if (dr != DialogResult.Yes)
                    return false;
            }
            // The whole setup runs in one try block, so if any call throws, the later steps are
            // skipped and the device is torn down instead of staying half-configured and attached.
            DeviceIdentify ident = null;
            try
            {
                ident = tt.Identify();
                tt.MonitorDisable();
                tt.SetAccelSleep(false);
                tt.GetDeviceCal();
                tt.SetAccelRange(mGRange);
                tt.SimulateSamplesEnable(false);
                tt.SimulateTemperature(false, 25);
                tt.SingleStepEnable(false);
                tt.AccelPurge();
                tt.SampleStreamingEnable(true);
                // Red marks streaming enabled but not yet capturing; StartStreaming(true) turns it
                // green.
                tt.SetLED(SensorDevice.LED_CMD_ON, SensorDevice.LED_PRIO_COMMAND, SensorDevice.LED_RED, 0, 0, 0);
                mStreamSamples = false;
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not enable streaming: {0}\n{1}", xcp.Message, xcp.ToString()));
                return false;
            }
            // Needs mHost set. ident is non-null here because reaching this line means Identify
            // succeeded.
            mHost.DeviceStatusUpdate(String.Format("Device: {0} - {1} - Status: Streaming", ident.DeviceTypeName(), ident.SerialNumber));
            // From now on, ticks every 10 ms reach StreamUpdate once the caller stores the
            // document.
            stattmr.Interval = SampleInterval;
            return true;
        }

        /// <summary>
        /// Device commands are sent only if the device reports Streaming; in any other state only
        /// the local flag and timer interval are reset. A failed status read or command tears down
        /// and returns before the interval is restored.
        /// </summary>
        private void DisableStreaming()
        {
            ttr.DeviceStatus ds;
            try
            {
                ds = tt.GetDeviceStatus();
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not get device status: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            if (ds.State == ttr.MonitorState.Streaming)
            {
                try
                {
                    tt.SampleStreamingEnable(false);
                    tt.SetLED(SensorDevice.LED_CMD_RESET, SensorDevice.LED_PRIO_COMMAND, SensorDevice.LED_NONE, 0, 0, 0);
                }
                catch (ttrbase.TTR_Exception xcp)
                {
                    ErrorDeviceDisconnect();
                    MessagePopup.Show(mHostForm, String.Format("Could not disable streaming: {0}\n{1}", xcp.Message, xcp.ToString()));
                    return;
                }
            }
            mStreamSamples = false;
            stattmr.Interval = StatusInterval;
        }

        /// <summary>
        /// The value is always kept; it reaches the device at once only while a document is
        /// attached, and otherwise at the next EnableStreaming.
        /// </summary>
        public int GRange
        {
            get { return mGRange; }
            set
            {
                mGRange = value;
                if (mAttachedDoc != null)
                {
                    try
                    {
                        tt.SetAccelRange(mGRange);
                    }
                    catch (ttrbase.TTR_Exception xcp)
                    {
                        ErrorDeviceDisconnect();
                        MessagePopup.Show(mHostForm, String.Format("Could not set accelerometer g-range: {0}\n{1}", xcp.Message, xcp.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Range names come from the capability data loaded by the ActualDevice setter.
        /// </summary>
        public List<string> AccelerometerRanges
        {
            get { return mDeviceCaps.AccelRanges(); }
        }

        /// <summary>
        /// Writes the device directly without updating mGRange, so a later EnableStreaming puts the
        /// stored mGRange back on the device.
        /// </summary>
        public void SetGRange(int range)
        {
            try
            {
                tt.SetAccelRange(range);
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not get device capabilities: {0}\n{1}", xcp.Message, xcp.ToString()));
            }
        }

        /// <summary>
        /// Reads the current range index from the device and maps it to its maximum value through
        /// the capability data. If the read fails, GetGRange returns 0 after teardown, so the value
        /// for index 0 is returned.
        /// </summary>
        public double GetGRangeValue()
        {
            return mDeviceCaps.AccelRangeMaxValue(GetGRange());
        }

        /// <summary>
        /// Returns 0 when the device read fails, which callers cannot tell apart from a real range
        /// index of 0.
        /// </summary>
        public int GetGRange()
        {
            int range = 0;
            try
            {
                range = tt.GetAccelRange();
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not get device capabilities: {0}\n{1}", xcp.Message, xcp.ToString()));
            }
            return range;
        }

        /// <summary>
        /// Swaps the device, reports its connection state, then loads capabilities and identity. If
        /// either read fails, the setter tears down and returns before any menu trimming. For
        /// DeviceType 2, every recorder item is removed, leaving only the Stream menu item and the
        /// Stream button. Remove on an item already gone returns false and does nothing, and
        /// nothing re-adds the items for other device types.
        /// </summary>
        public ttr ActualDevice
        {
            get { return tt; }
            set
            {
                tt = value;
                if (mHost != null)
                    mHost.DeviceConnectionChanged(tt.Connected);
                try
                {
                    mDeviceCaps = tt.GetDeviceCaps();
                    mDeviceID = tt.Identify();
                }
                catch (ttrbase.TTR_Exception xcp)
                {
                    ErrorDeviceDisconnect();
                    MessagePopup.Show(mHostForm, String.Format("Could not get device capabilities: {0}\n{1}", xcp.Message, xcp.ToString()));
                    return;
                }
                if (mDeviceID.DeviceType == 2)
                {
                    mDeviceMenu.Remove(tsMen_Device_Initialize);
                    mDeviceMenu.Remove(tsMen_Device_Download);
                    mDeviceMenu.Remove(tsMen_Device_Status);
                    mDeviceMenu.Remove(tsMen_Device_Erase);
                    mDeviceMenu.Remove(tsMen_Device_Protect);
                    mDeviceToolBar.Remove(tsBtn_Init);
                    mDeviceToolBar.Remove(tsBtn_Download);
                    mDeviceToolBar.Remove(tsBtn_Status);
                }
            }
        }

        /// <summary>
        /// Losing the host turns the next tick into a full disconnect; otherwise the tick polls
        /// status or fetches samples, depending on whether a document is attached.
        /// </summary>
        private void stattmr_Tick(object sender, EventArgs e)
        {
            if (mHost == null)
            {
                DeviceDisconnect();
                return;
            }
            if (mAttachedDoc == null)
                StatusUpdate();
            else
                StreamUpdate();
        }

        /// <summary>
        /// Enabling from a stopped state refreshes the status bar at once instead of waiting a full
        /// interval; enabling while already running does not refresh. Disabling only stops the
        /// timer.
        /// </summary>
        private void StatusPollEnable(bool en)
        {
            if (en)
            {
                if (!stattmr.Enabled)
                    UpdateStatusBar();
            }
            stattmr.Enabled = en;
        }

        /// <summary>
        /// Does nothing while streaming, so the streaming status line written by EnableStreaming is
        /// not overwritten.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (mAttachedDoc == null)
                StatusUpdate();
        }

        /// <summary>
        /// Empty batches are not forwarded, so the document only sees ticks that carry samples. The
        /// button state and missed-sample count travel with each batch.
        /// </summary>
        private void StreamUpdate()
        {
            List<ttr.RawDataRecord> recs;
            bool buttonstate;
            int missed;

            try
            {
                // missed is filled in by the device call and passed to the document unchanged
                // along with the batch.
                recs = tt.GetSamples(out missed);
                buttonstate = tt.GetButtonState();
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not get samples: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            if (recs.Count > 0)
            {
                // The cast holds because DocumentAttach stores only documents whose exact type is
                // GPxStreamData.
                GPxStreamData sd = (GPxStreamData)mAttachedDoc;
                sd.StreamData(buttonstate, missed, recs);
            }
        }

        /// <summary>
        /// All five device reads share one try block, so any failure tears down and leaves the
        /// status bar as it was. Parts are collected in a list and joined with " - ", for example
        /// "Device: name - serial - Status: Idle - Battery: 87% - FreeMem: D:75% - Alerts: none".
        /// </summary>
        private void StatusUpdate()
        {
            DeviceIdentify id = null;
            List<string> statusstr = new List<string>();
            double bpercent = 0.0;
            ttr.DeviceAlerts alerts = null;
            ttr.DeviceStatus status = null;
            ttr.DeviceConfig config = null;
            try
            {
                id = tt.Identify();
                status = tt.GetDeviceStatus();
                bpercent = tt.GetPercentBat();
                alerts = tt.GetAlerts();
                config = tt.GetDeviceConfig();
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not get device status: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }

            statusstr.Add(String.Format("Device: {0} - {1}", id.DeviceTypeName(), id.SerialNumber));

            // Only DeviceType 1 gets state, battery, memory and alert details; every other type
            // reports Idle after its identity.
            if (id.DeviceType == 1)
            {
                switch (status.State)
                {
                    case ttr.MonitorState.Idle:
                        statusstr.Add("Status: Idle");
                        break;
                    case ttr.MonitorState.OneShot:
                        // OneShot shows three labels: remote and delayed start together, remote
                        // start only, or otherwise delayed start.
                        if (config.Remote_Start && config.Delayed_Start != 0)
                            statusstr.Add("Status: Rem/Dly Start");
                        else if (config.Remote_Start)
                            statusstr.Add("Status: Remote Start");
                        else
                            statusstr.Add("Status: Delayed Start");
                        break;
                    case ttr.MonitorState.Armed:
                    case ttr.MonitorState.Triggered:
                        statusstr.Add("Status: Monitoring");
                        break;
                    case ttr.MonitorState.Streaming:
                        statusstr.Add("Status: Streaming");
                        break;
                    default:
                        statusstr.Add("Status: Unknown");
                        break;
                }
                // bpercent is scaled by 100 and formatted with no decimals, so 0.873 gives 87.3,
                // shown as "87%".
                statusstr.Add(String.Format("Battery: {0:0}%", bpercent * 100.0));
                if (config.valid)
                {
                    if (config.Data_Enable && config.Event_Enable)
                    {
                        // Free space is 100 minus the used share of pages: 250 used of 1000 gives
                        // 100 - 25 = 75. The division is floating-point, so a zero page maximum
                        // gives a non-finite value instead of an exception.
                        double Dpercent = 100 - ((double)status.Data_Flash_Count / config.Data_Flash_Max_Pages) * 100;
                        double Epercent = 100 - ((double)status.Event_Flash_Count / config.Event_Flash_Max_Pages) * 100;
                        statusstr.Add(String.Format("FreeMem: D:{0:0}/E:{1:0}%", Dpercent, Epercent));
                    }
                    else if (config.Event_Enable)
                    {
                        double Epercent = 100 - ((double)status.Event_Flash_Count / config.Event_Flash_Max_Pages) * 100;
                        statusstr.Add(String.Format("FreeMem: E:{0:0}%", Epercent));
                    }
                    else
                    {
                        // This branch also runs when neither recorder is enabled, so such a
                        // configuration still shows a data percentage.
                        double Dpercent = 100 - ((double)status.Data_Flash_Count / config.Data_Flash_Max_Pages) * 100;
                        statusstr.Add(String.Format("FreeMem: D:{0:0}%", Dpercent));
                    }
                }
                else
                {
                    // A configuration that is not valid is reported as fully free.
                    statusstr.Add("FreeMem: 100%");
                }
                string astr = AlertString(alerts);
                // An empty alert string is shown as "none".
                statusstr.Add(String.Format("Alerts: {0}", astr == "" ? "none" : astr));
            }
            else
            {
                statusstr.Add("Status: Idle");
            }
            StringBuilder sb = new StringBuilder();
            for (int n = 0; n < statusstr.Count; n++)
            {
                sb.Append(statusstr[n]);
                if (n != statusstr.Count - 1)
                    sb.Append(" - ");
            }
            mHost.DeviceStatusUpdate(sb.ToString());
        }

        /// <summary>
        /// Builds a comma-separated list of short codes in a fixed order, one per set alert flag;
        /// Full_Data plus XAxis_Max gives "Data, X+". With no flags set, it returns an empty
        /// string, which StatusUpdate shows as "none".
        /// </summary>
        private string AlertString(ttr.DeviceAlerts alerts)
        {
            List<string> slist = new List<string>();
            string alertstring = "";
            if (alerts.Full_Data)
                slist.Add("Data");
            if (alerts.Full_Event)
                slist.Add("Event");
            if (alerts.Power_Cycle)
                slist.Add("Power");
            if (alerts.XAxis_Max)
                slist.Add("X+");
            if (alerts.XAxis_Min)
                slist.Add("X-");
            if (alerts.XAxis_Average)
                slist.Add("XA");
            if (alerts.XAxis_ThresholdCount)
                slist.Add("XTC");
            if (alerts.YAxis_Max)
                slist.Add("Y+");
            if (alerts.YAxis_Min)
                slist.Add("Y-");
            if (alerts.YAxis_Average)
                slist.Add("YA");
            if (alerts.YAxis_ThresholdCount)
                slist.Add("YTC");
            if (alerts.ZAxis_Max)
                slist.Add("Z+");
            if (alerts.ZAxis_Min)
                slist.Add("Z-");
            if (alerts.ZAxis_Average)
                slist.Add("ZA");
            if (alerts.ZAxis_ThresholdCount)
                slist.Add("ZTC");
            if (alerts.VM_Max)
                slist.Add("VM+");
            if (alerts.VM_Average)
                slist.Add("VMA");
            if (alerts.VM_ThresholdCount)
                slist.Add("VMTC");
            if (alerts.Orientation)
                slist.Add("Ort");
            if (alerts.Temperature_Low)
                slist.Add("TmpL");
            if (alerts.Temperature_High)
                slist.Add("TmpH");
            if (alerts.Near_ZeroG)
                slist.Add("NZG");
            if (alerts.Peak_Width)
                slist.Add("PW");
            for (int n = 0; n < slist.Count; n++)
            {
                alertstring += slist[n];
                if (n + 1 < slist.Count) alertstring += ", ";
            }
            return alertstring;
        }

        /// <summary>
        /// The menu items and toolbar buttons are wired to these same handlers, so both paths run
        /// identical code.
        /// </summary>
        private void ts_Device_Initialize_Click(object sender, EventArgs e)
        {
            InitializeDevice();
        }

        private void ts_Device_Download_Click(object sender, EventArgs e)
        {
            DownloadDevice();
        }

        private void ts_Device_Status_Click(object sender, EventArgs e)
        {
            ShowStatusDlg();
        }

        private void ts_Stream_Click(object sender, EventArgs e)
        {
            CaptureData();
        }

        private void tsMen_Device_Erase_Click(object sender, EventArgs e)
        {
            EraseDevice();
        }

        private void tsMen_Device_Protect_SetPassword_Click(object sender, EventArgs e)
        {
            DeviceSetPassword();
        }

        private void tsMen_Device_Protect_RemovePassword_Click(object sender, EventArgs e)
        {
            DeviceRemovePassword();
        }

        /// <summary>
        /// When the monitor information is valid, the user must confirm before anything is erased.
        /// Monitoring is disabled before the erase, the scratch pad is cleared and accelerometer
        /// sleep is turned off. A device error tears down and skips the status refresh.
        /// </summary>
        private void EraseDevice()
        {
            try
            {
                ttr.MonitorInfo mi = tt.GetMonitorInfo();
                if (mi.valid)
                {
                    DialogResult response = MessagePopup.Show(this,
                        "This GP1 is currently configured and may contain data that will be erased if you continue. Would you like to continue?",
                        "Continue",
                        MessageBoxButtons.YesNo);
                    if (response != DialogResult.Yes)
                        return;
                }
                Cursor lastCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                tt.MonitorDisable();
                tt.EraseData();
                tt.SetScratchPad("");
                tt.SetAccelSleep(false);
                Cursor.Current = lastCursor;
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not erase device: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            UpdateStatusBar();
        }

        /// <summary>
        /// Cancel returns before the device is touched. Otherwise the entered text is sent as an
        /// enabled password, and the status bar is refreshed only on success.
        /// </summary>
        private void DeviceSetPassword()
        {
            Passwd dlg = new Passwd();
            ttr.DevicePassword pw = new ttr.DevicePassword();
            pw.enabled = true;
            dlg.Password = "";
            dlg.DisablePassword = false;
            dlg.ShowDisablePassword = false;
            dlg.SetGetPassword = true;
            try
            {
                if (dlg.ShowDialog() == DialogResult.Cancel)
                    return;
                pw.password = dlg.Password;
                tt.SetDevicePassword(pw);
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not set password: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            UpdateStatusBar();
        }

        /// <summary>
        /// Sends a password record with enabled false and the password field left at its default.
        /// </summary>
        private void DeviceRemovePassword()
        {
            ttr.DevicePassword pw = new ttr.DevicePassword();
            pw.enabled = false;
            try
            {
                tt.SetDevicePassword(pw);
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not remove password: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            UpdateStatusBar();
        }

        /// <summary>
        /// The dialog receives the live device object and performs its own reads while it is open.
        /// </summary>
        private void ShowStatusDlg()
        {
            DeviceStatus dlg = new DeviceStatus();
            Cursor lastCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                dlg.tt = tt;
                dlg.ShowDialog(this);
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not display device status: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            UpdateStatusBar();
        }

        /// <summary>
        /// After confirming any existing configuration, the dialog is filled with the device's
        /// current configuration, capabilities, notes and password as starting values. On OK the
        /// device is rewritten in order: disable monitoring, erase, write configuration, notes and
        /// password, then re-enable monitoring. The finally block restores the cursor on every
        /// exit, including the early returns for No and Cancel.
        /// </summary>
        private void InitializeDevice()
        {
            GP1Init dlg = new GP1Init();
            ttr.MonitorInfo mi;
            Cursor lastCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                mi = tt.GetMonitorInfo();
                if (mi.valid)
                {
                    DialogResult response = MessagePopup.Show(this,
                        "This GP1 is currently configured and may contain data that will be erased if you continue. Would you like to continue?",
                        "Continue",
                        MessageBoxButtons.YesNo);
                    if (response != DialogResult.Yes)
                        return;
                }
                dlg.config = tt.GetDeviceConfig();
                dlg.caps = tt.GetDeviceCaps();
                dlg.notes = tt.GetScratchPadString();
                dlg.passwd = tt.GetDevicePassword();
                if (dlg.ShowDialog(this) == DialogResult.Cancel)
                    return;
                tt.MonitorDisable();
                tt.EraseData();
                tt.SetDeviceConfig(dlg.config);
                tt.SetScratchPad(dlg.notes);
                tt.SetDevicePassword(dlg.passwd);
                // Math.Round uses round-half-to-even by default, so an Epoch of 2.5 becomes 2 and
                // 3.5 becomes 4.
                tt.MonitorEnable(true, (int)Math.Round(dlg.config.Epoch));
                // Without remote start or a start delay, monitoring starts at once through a
                // software trigger; otherwise the device waits, which StatusUpdate reports under
                // the OneShot labels.
                if (!dlg.config.Remote_Start && dlg.config.Delayed_Start == 0)
                    tt.SoftwareTrigger();
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(mHostForm, String.Format("Could not initialize device: {0}\n{1}", xcp.Message, xcp.ToString()));
                return;
            }
            finally
            {
                Cursor.Current = lastCursor;
            }
            UpdateStatusBar();
        }

        /// <summary>
        /// Returns false without creating a document if there is no host, the host declines a new
        /// document, the configuration is invalid, every enabled recorder is empty, or a download
        /// dialog is aborted or cancelled. On success, the collected data and metadata go to the
        /// host as a new GP1EpochData document.
        /// </summary>
        private bool DownloadDevice()
        {
            if (mHost == null)
                return false;
            if (mHost.PreNewDocument() == false)
                return false;

            GP1EpochData epd = new GP1EpochData();
            DownloadEpochData dataDlg = new DownloadEpochData();
            DownloadEventData eventDlg = new DownloadEventData();

            epd.CreationTime = DateTime.UtcNow;
            Cursor lastCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                epd.DeviceConfig = tt.GetDeviceConfig();

                if (epd.DeviceConfig.valid == false)
                {
                    MessagePopup.Show(this, "No data to download, device is not configured.");
                    return false;
                }

                ttr.MonitorInfo minfo = tt.GetMonitorInfo();
                // A recorder counts as empty only when both its flash page count and its sample
                // count are zero.
                bool datamemempty = (minfo.Data_Flash_Count == 0) && (minfo.Data_Sample_Count == 0);
                bool eventmemempty = (minfo.Event_Flash_Count == 0) && (minfo.Event_Sample_Count == 0);

                // With both recorders enabled, the download stops only if both are empty; data
                // empty with events present still goes ahead, and the data dialog is still shown.
                if (epd.DeviceConfig.Data_Enable && epd.DeviceConfig.Event_Enable)
                {
                    if (datamemempty && eventmemempty)
                    {
                        MessagePopup.Show(this, "No data to download, device is empty.");
                        return false;
                    }
                }
                else if (epd.DeviceConfig.Data_Enable)
                {
                    if (datamemempty)
                    {
                        MessagePopup.Show(this, "No data to download, device is empty.");
                        return false;
                    }
                }
                else if (epd.DeviceConfig.Event_Enable)
                {
                    if (eventmemempty)
                    {
                        MessagePopup.Show(this, "No data to download, device is empty.");
                        return false;
                    }
                }
                else
                {
                    MessagePopup.Show(this, "No data to download, device is not configured.");
                    return false;
                }

                epd.DeviceID = tt.Identify();
                epd.DeviceCaps = tt.GetDeviceCaps();
                epd.DeviceAlerts = tt.GetAlerts();
                epd.DeviceNotes = tt.GetScratchPadString();
                epd.DeviceCal = tt.GetDeviceCal();
                epd.DeviceInfo = tt.GetDeviceInfo();
                epd.DeviceInitTime = tt.GetInitTime();
                // Status polling is paused while the download dialogs talk to the device, so timer
                // reads never interleave with the transfer. The finally block turns polling back
                // on for every exit path that leaves the device connected.
                StatusPollEnable(false);
                // Abort reports the exception kept by the dialog; Cancel returns silently; OK
                // stores the downloaded records.
                if (epd.DeviceConfig.Data_Enable)
                {
                    dataDlg.tt = tt;
                    dataDlg.Text = "Download Data Recorder";
                    switch (dataDlg.ShowDialog())
                    {
                        case DialogResult.Abort:
                            MessagePopup.Show(this, String.Format("Download Failed: {0}", dataDlg.except.Message));
                            return false;
                        case DialogResult.Cancel:
                            return false;
                        case DialogResult.OK:
                            epd.RecordData = dataDlg.Data;
                            break;
                    }
                }
                if (epd.DeviceConfig.Event_Enable)
                {
                    eventDlg.tt = tt;
                    eventDlg.Text = "Download Event Recorder";
                    switch (eventDlg.ShowDialog())
                    {
                        case DialogResult.Abort:
                            MessagePopup.Show(this, String.Format("Download Failed: {0}", eventDlg.except.Message));
                            return false;
                        case DialogResult.Cancel:
                            return false;
                        case DialogResult.OK:
                            epd.EventData = eventDlg.Data;
                            break;
                    }
                }
                // Re-enabling here refreshes the status bar once; the call in finally then finds
                // the timer running and does not refresh again.
                StatusPollEnable(true);
            }
            catch (ttrbase.TTR_Exception xcp)
            {
                ErrorDeviceDisconnect();
                MessagePopup.Show(this, String.Format("Could not download data: {0}\n{1}", xcp.Message, xcp.ToString()));
                return false;
            }
            finally
            {
                Cursor.Current = lastCursor;
                // Passing tt.Connected keeps the timer off when the device reports disconnected
                // after a teardown.
                StatusPollEnable(tt.Connected);
            }

            // One empty note is created per downloaded record, so the note lists line up index by
            // index with the record lists.
            if (epd.DeviceConfig.Data_Enable)
            {
                epd.RecordNotes = new List<string>();
                for (int n = 0; n < epd.RecordData.Count; n++)
                {
                    epd.RecordNotes.Add("");
                }
            }

            if (epd.DeviceConfig.Event_Enable)
            {
                epd.EventNotes = new List<string>();
                for (int n = 0; n < epd.EventData.Count; n++)
                {
                    epd.EventNotes.Add("");
                }
            }

            mHost.NewDocument(epd);
            Cursor.Current = lastCursor;
            return true;
        }

        /// <summary>
        /// Only creates a stream document and hands it to the host; device streaming starts only
        /// when DocumentAttach is called with it.
        /// </summary>
        private void CaptureData()
        {
            if (mHost == null)
                return;
            if (!mHost.PreNewDocument())
                return;
            GPxStreamData sd = new GPxStreamData();
            mHost.NewDocument(sd);
        }

        /// <summary>
        /// The recorder commands are enabled only while no document is attached. The Stream items
        /// are never touched here, so capture stays available, and disabling the Protect parent
        /// also blocks its password submenu.
        /// </summary>
        private void SetStreamGui()
        {
            bool enabled = false;

            if (mAttachedDoc == null)
                enabled = true;
            tsMen_Device_Initialize.Enabled = enabled;
            tsMen_Device_Download.Enabled = enabled;
            tsMen_Device_Status.Enabled = enabled;
            tsMen_Device_Erase.Enabled = enabled;
            tsMen_Device_Protect.Enabled = enabled;
            tsBtn_Init.Enabled = enabled;
            tsBtn_Download.Enabled = enabled;
            tsBtn_Status.Enabled = enabled;
        }
    }
}
