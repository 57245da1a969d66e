/*
 * Command-line tool that reads the stored data from one connected device and saves it to a file.
 * Main parses a hex device type, a serial number and an optional password, then DoDownload sets
 * the exit code. DoDownload calls Connect, DataAvailable and DownloadDevice in that order on one
 * GPx, whose tt connection they share, then asks for a file name and saves the document that
 * DownloadDevice left in mHost.DataDoc. The GP1EpochData part adds the suggested file name, the
 * fields the download fills, and the versioned settings stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dormelia;
using Valdevia;
using ObdaLin;

namespace Downloader
{
    static partial class Downloader
    {
        /// <summary>
        /// WinForms dialogs such as SaveFileDialog require a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            uint DeviceType = 0;
            string SerialNumber = "";
            string Password = "";

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Check Command line for support
            if (args.Length < 2) ExitUsage("");      // Check for device type id and serial number (at least)

            try{
                // Parsed as hexadecimal, so "1A" gives 26; non-hex text or a value beyond uint
                // range throws and leads to the usage exit.
                DeviceType = Convert.ToUInt32(args[0], 16);
            }catch{
                // ExitUsage ends the process, so execution never continues with DeviceType unset.
                ExitUsage(string.Format("Invalid DeviceType {0}", args[0]));
            }
            SerialNumber = args[1];
            if (args.Length >= 3) Password = args[2];   // get device password when provided

            // The value DoDownload returns becomes the process exit code.
            Environment.Exit(DoDownload(DeviceType, SerialNumber, Password));
        }

        static void ExitUsage(string error)
        {
            string text = "Usage: Downloader DeviceType SerialNumber [Password]";
            // With an empty error only the usage line is shown; otherwise the error is placed
            // above it.
            if (error != "")
            {
                text = error + "\n" + text;
            }
            MessagePopup.Show(null, text);
            Environment.Exit(1);
        }

        /// <summary>
        /// Returns 0 when there is nothing to save, when the user declines, or after a successful
        /// save; returns 1 for failed connect, failed read, failed or cancelled download, empty
        /// document, dismissed save dialog or failed save.
        /// </summary>
        static int DoDownload(uint DeviceType, string SerialNumber, string Password)
        {
            GPx ctl = new GPx();
            if (!ctl.Connect(DeviceType, SerialNumber, Password)) return 1;

            // Only Fail and NoData leave here; DataAvailable falls through to the prompt.
            switch (ctl.DataAvailable())
            {
                case GPx.DataAvailableStatus.Fail: return 1;
                case GPx.DataAvailableStatus.NoData: return 0;
            }

            // Declining is not an error, so it returns 0 like the no-data case.
            if (MessagePopup.Show(null, "This device contains data that will be erased during the update process. Would you like to save the data before proceeding?", "Save Data", MessagePopup.TYPE_YES_NO) == DialogResult.No){
                return 0;
            }

            if (!ctl.DownloadDevice()) return 1;

            if (ctl.mHost.DataDoc == null)
            {
                MessagePopup.Show(null, "No data, document is empty.");
                return 1;
            }
            string FileName = GetSaveFileName(ctl.mHost.DataDoc.SuggestFileName);
            // An empty name means the save dialog was dismissed.
            if (FileName == "") return 1;

            ctl.mHost.DataDoc.DocumentFileName = FileName;
            if (!ctl.mHost.DataDoc.SaveFile()) return 1;
            return 0;
        }

        static string GetSaveFileName(string FileName)
        {
            // Pre-fills the suggested name; RestoreDirectory puts the working directory back after
            // the dialog closes.
            SaveFileDialog sd = new SaveFileDialog();
            sd.Title = "Save Data";
            sd.Filter = "Dormelia files (*.snr)|*.snr|All files (*.*)|*.*";
            sd.FilterIndex = 1;
            sd.RestoreDirectory = true;
            sd.FileName = FileName;

            if (sd.ShowDialog() != DialogResult.OK)
            {
                return "";
            }
            return sd.FileName;
        }

        /// <summary>
        /// Holds one connection, tt, used by Connect, DataAvailable and DownloadDevice, so Connect
        /// must succeed before the other two are called. It passes itself as the owner of its
        /// message popups.
        /// </summary>
        class GPx : UserControl
        {
            ttr tt = new ttr();
            public IHost mHost = new IHost();

            /// <summary>
            /// PreNewDocument always allows a new document, and NewDocument keeps the downloaded
            /// data in DataDoc for DoDownload to save.
            /// </summary>
            public class IHost
            {
                public bool PreNewDocument()
                {
                    return true;
                }

                public void NewDocument(Valdevia.GP1EpochData DD)
                {
                    DataDoc = DD;
                }

                public Valdevia.GP1EpochData DataDoc = null;
            }
            /// <summary>
            /// These three methods have empty bodies, so the calls to them from TTRConnect and
            /// DownloadDevice do nothing here.
            /// </summary>
            void StatusPollEnable(bool sp)
            {
            }
            void ErrorDeviceDisconnect()
            {
            }

            void UpdateDeviceList()
            {
            }

            /// <summary>
            /// Loops until connected, cancelled or failed: a locked device with no password opens
            /// the password dialog, and Cancel returns false. A wrong password clears the password
            /// and retries, so the next pass prompts again. Because device is a class, the password
            /// finally used stays on the caller's item.
            /// </summary>
            bool TTRConnect(ref ttr tt, TTRDeviceItem device, bool EnPasswdDisable)
            {
                Passwd dpw = new Passwd();

                dpw.Password = "";
                dpw.DisablePassword = false;
                dpw.ShowDisablePassword = EnPasswdDisable;

                while (true)
                {      // redo if specified password does not meet specs
                    try
                    {
                        // A password supplied by the caller is tried first without prompting;
                        // after a rejected try it is cleared so this branch prompts.
                        if (device.Password == "")
                        {
                            dpw.Password = "";
                            dpw.DisablePassword = false;

                            if (tt.IsDeviceLocked(device.Device))
                            {
                                if (dpw.ShowDialog() == DialogResult.Cancel) return false;
                                device.Password = dpw.Password;
                            }
                        }
                        tt.Connect(device.Device, device.Password);

                        // DisablePassword can only be set from the dialog; Connect passes false,
                        // so the dialog does not show that option.
                        if (dpw.DisablePassword)
                        {
                            ttr.DevicePassword passwd = new ttr.DevicePassword();
                            passwd.enabled = false;
                            tt.SetDevicePassword(passwd);
                        }

                        ttr.DeviceStatus status = tt.GetDeviceStatus();
                        // Streaming is switched off and the LED reset only when the device reports
                        // the Storage state.
                        if (status.State == ttr.MonitorState.Storage)
                        {
                            tt.SampleStreamingEnable(false);
                            tt.SetLED(SensorDevice.LED_CMD_RESET, SensorDevice.LED_PRIO_COMMAND, SensorDevice.LED_NONE, 0, 0, 0);
                        }
                        tt.SetAccelSleep(false);

                        return true;
                    }
                    catch (ttrbase.TTR_Exception e)
                    {
                        // ERR_LOCKED is the only code treated as a wrong password. Any other code
                        // refreshes the device list and is rethrown to the caller.
                        if (e.ErrorCode != ttrbase.TTR_Exception.ERR_LOCKED)
                        {
                            UpdateDeviceList();
                            throw;
                        }
                        MessagePopup.Show(this, "Invalid Password, please try again");
                        device.Password = "";
                    }
                }
            }

            /// <summary>
            /// Uses a separate ttr instance only to list devices. A match needs both DevID and an
            /// exact, case-sensitive serial string; the first match is returned, and null if there
            /// is none.
            /// </summary>
            ttrbase.TTRDevice GetTTRDevice(uint DeviceType, string SerialNumber)
            {
                ttr ttr = new ttr();
                List<ttrbase.TTRDevice> devices = ttr.ListDevices();
                if (devices.Count == 0) return null;
                foreach (ttrbase.TTRDevice device in devices)
                {
                    if ((device.DevID == DeviceType) && (device.SerialNumber == SerialNumber)) return device;
                }
                return null;
            }

            /// <summary>
            /// Connect to device
            /// </summary>
            /// <returns>True on success</returns>
            public bool Connect(uint DeviceType, string SerialNumber, string Password)
            {
                // The command-line password travels on this item into TTRConnect.
                TTRDeviceItem device = new TTRDeviceItem();
                device.Password = Password;
                sdcomm.DeviceIdentify ID = null;

                device.Device = GetTTRDevice(DeviceType, SerialNumber);
                if (device.Device == null)
                {
                    MessagePopup.Show(this, string.Format("Could not connect to device: {0:X} - {1} :: Device not found", DeviceType, SerialNumber));
                    return false;
                }

                try
                {
                    // Identify is called before connecting; any exception is shown and Connect
                    // returns false.
                    ID = tt.Identify(device.Device);
                }
                catch (Exception e)
                {
                    MessagePopup.Show(this, string.Format("Could not get device information: {0:X} - {1} :: {2}", DeviceType, SerialNumber, e.Message));
                    return false;
                }

                // Exactly one firmware version is accepted; any other, older or newer, is rejected
                // before connecting.
                if (ID.FirmwareVersion != new sdcomm.VersionInfo(0, 5, 2))
                {
                    MessagePopup.Show(this, string.Format("Could not connect to device: Unsupported firmware version - v{0}", ID.FirmwareVersion.VersionString()));
                    return false;
                }

                try
                {
                    // False here means the password prompt was cancelled, and Connect returns
                    // false without a message.
                    if (!TTRConnect(ref tt, device, false)) return false;

                    // Once connected, password protection on the device is turned off.
                    ttr.DevicePassword passwd = new ttr.DevicePassword();
                    passwd.enabled = false;
                    tt.SetDevicePassword(passwd);
                }
                catch (Exception e)
                {
                    // Catches every exception, including the non-password errors TTRConnect
                    // rethrows, and disconnects tt before failing.
                    MessagePopup.Show(this, string.Format("Could not connect to device: {0:X} - {1} :: {2}", DeviceType, SerialNumber, e.Message));
                    tt.Disconnect();
                    return false;
                }
                return true;
            }

            public enum DataAvailableStatus
            {
                DataAvailable,
                NoData,
                Fail
            }

            /// <summary>
            /// DataAvailable returns: 
            ///    NoData - no data to download
            ///    DataAvailable - data available for download
            ///    Fail - failed to read the device
            /// </summary>
            public DataAvailableStatus DataAvailable()
            {
                ttr.DeviceConfig config = null;

                try{
                    // An invalid configuration counts as NoData, not Fail.
                    config = tt.GetDeviceConfig();
                    if (!config.valid)
                    {
                        return DataAvailableStatus.NoData;
                    }
                    ttr.MonitorInfo info = tt.GetMonitorInfo();
                    // A stream is empty only when both its flash and sample counts are zero.
                    bool DataEmpty  = (info.Data_Flash_Count == 0)  && (info.Data_Sample_Count == 0);
                    bool EventEmpty = (info.Event_Flash_Count == 0) && (info.Event_Sample_Count == 0);

                    // Only enabled streams count: with Data_Enable alone, data counts of 0 and 0
                    // give NoData even if events are stored, and with neither stream enabled the
                    // result is NoData.
                    if (config.Data_Enable && config.Event_Enable){
                        if (DataEmpty && EventEmpty){
                            return DataAvailableStatus.NoData;
                        }
                    }else if (config.Data_Enable){
                        if (DataEmpty){
                            return DataAvailableStatus.NoData;
                        }
                    }else if (config.Event_Enable){
                        if (EventEmpty){
                            return DataAvailableStatus.NoData;
                        }

                    }else{
                        return DataAvailableStatus.NoData;
                    }
                }
                catch (ttrbase.TTR_Exception ex)
                {
                    MessagePopup.Show(this, String.Format("Could not download data: {0}\n{1}", ex.Message, ex.ToString()));
                    return DataAvailableStatus.Fail;
                }
                return DataAvailableStatus.DataAvailable;
            }


            /// <summary>
            /// DownloadDevice
            /// 
            /// Reads the configuration and identity of the attached device, downloads the recorder data
            /// and the event data that are enabled, and hands the result to the host as a new document.
            /// </summary>
            /// <returns>True on success</returns>
            public bool DownloadDevice()
            {
                Valdevia.GP1EpochData GP1DataDoc = new Valdevia.GP1EpochData();
                // Both progress dialogs are created up front but shown only for the streams
                // enabled in the configuration.
                DownloadEpochData DSdlg = new DownloadEpochData();
                DownloadEventData DEdlg = new DownloadEventData();

                if (mHost == null) return false;
                if (!mHost.PreNewDocument()) return false;


                // CreationTime also drives the fallback file name in SuggestFileName.
                GP1DataDoc.CreationTime = DateTime.UtcNow;    // All dates internally are UTC

                // The cursor is restored both in finally and on the success path.
                Cursor orgcursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    GP1DataDoc.DeviceConfig = tt.GetDeviceConfig();

                    if (!GP1DataDoc.DeviceConfig.valid)
                    {
                        MessagePopup.Show(this, "No data to download, device is not configured.");
                        return false;
                    }

                    ttr.MonitorInfo info = tt.GetMonitorInfo();
                    bool DataEmpty  = (info.Data_Flash_Count == 0)  && (info.Data_Sample_Count == 0);
                    bool EventEmpty = (info.Event_Flash_Count == 0) && (info.Event_Sample_Count == 0);

                    // Repeats the emptiness rules of DataAvailable, this time showing a message
                    // for each empty or unconfigured case.
                    if (GP1DataDoc.DeviceConfig.Data_Enable && GP1DataDoc.DeviceConfig.Event_Enable)
                    {
                        if(DataEmpty && EventEmpty) {
                            MessagePopup.Show(this, "No data to download, device is empty.");
                            return false;
                        }
                    }
                    else if (GP1DataDoc.DeviceConfig.Data_Enable)
                    {
                        if (DataEmpty)
                        {
                            MessagePopup.Show(this, "No data to download, device is empty.");
                            return false;
                        }
                    }
                    else if (GP1DataDoc.DeviceConfig.Event_Enable)
                    {
                        if (EventEmpty)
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

                    // Identity and the other device records are read only after the checks show
                    // that there is data to download.
                    GP1DataDoc.DeviceID = tt.Identify();
                    GP1DataDoc.DeviceCaps = tt.GetDeviceCaps();
                    GP1DataDoc.DeviceAlerts = tt.GetAlerts();
                    GP1DataDoc.DeviceNotes = tt.GetScratchPadString();
                    GP1DataDoc.DeviceCal = tt.GetDeviceCal();
                    GP1DataDoc.DeviceInfo = tt.GetDeviceInfo();
                    GP1DataDoc.DeviceInitTime = tt.GetInitTime();

                    StatusPollEnable(false);
                    // Recorder data is downloaded before event data. Abort shows the worker's
                    // exception message, Cancel stops without a message, and OK stores the
                    // dialog's Data.
                    if (GP1DataDoc.DeviceConfig.Data_Enable)
                    {
                        DSdlg.tt = this.tt;
                        DSdlg.Text = "Download Data Recorder";
                        switch (DSdlg.ShowDialog())
                        {
                            case System.Windows.Forms.DialogResult.Abort:
                                MessagePopup.Show(this, String.Format("Download Failed: {0}", DSdlg.except.Message));
                                return false;

                            case System.Windows.Forms.DialogResult.Cancel:
                                return false;

                            case System.Windows.Forms.DialogResult.OK:
                                GP1DataDoc.RecordData = DSdlg.Data;
                                break;
                        }
                    }

                    if (GP1DataDoc.DeviceConfig.Event_Enable)
                    {
                        // The event dialog uses the same tt connection and the same Abort, Cancel
                        // and OK handling as the recorder dialog.
                        DEdlg.tt = tt;
                        DEdlg.Text = "Download Event Recorder";
                        switch (DEdlg.ShowDialog())
                        {
                            case System.Windows.Forms.DialogResult.Abort:
                                MessagePopup.Show(this, String.Format("Download Failed: {0}", DEdlg.except.Message));
                                return false;

                            case System.Windows.Forms.DialogResult.Cancel:
                                return false;

                            case System.Windows.Forms.DialogResult.OK:
                                GP1DataDoc.EventData = DEdlg.Data;

                                break;
                        }
                    }

                    StatusPollEnable(true);
                }
                catch (ttrbase.TTR_Exception ex)
                {
                    ErrorDeviceDisconnect();
                    MessagePopup.Show(this, String.Format("Could not download data: {0}\n{1}", ex.Message, ex.ToString()));
                    return false;
                }
                finally
                {
                    Cursor.Current = orgcursor;
                    StatusPollEnable(true);
                }

                // initialize notes to empty strings
                if (GP1DataDoc.DeviceConfig.Data_Enable)
                {
                    // One note per record keeps RecordNotes[i] paired with RecordData[i]; three
                    // records give three empty notes.
                    GP1DataDoc.RecordNotes = new List<string>();
                    for (int i = 0; i < GP1DataDoc.RecordData.Count; i++) GP1DataDoc.RecordNotes.Add("");
                }

                if (GP1DataDoc.DeviceConfig.Event_Enable)
                {
                    // One note per event, that is per inner list of EventData.
                    GP1DataDoc.EventNotes = new List<string>();
                    for (int i = 0; i < GP1DataDoc.EventData.Count; i++) GP1DataDoc.EventNotes.Add("");
                }

                // Only a complete download reaches here; DoDownload then reads the result from
                // mHost.DataDoc.
                mHost.NewDocument(GP1DataDoc);

                Cursor.Current = orgcursor;
                return true;
            }

            /// <summary>
            /// Carries the device and the password through TTRConnect, which may replace Password
            /// with the one the user typed. ToString shows the name and the serial number.
            /// </summary>
            class TTRDeviceItem
            {
                public override string ToString()
                {
                    return string.Format("{0} - {1}", this.Device.DeviceName, this.Device.SerialNumber);
                }

                public ttrbase.TTRDevice Device = null;
                public sdcomm.DeviceIdentify ID = null;
                public bool Comm = false;
                public string Password = "";
            }
        }

        partial class GP1EpochData
        {
            /// <summary>
            /// Uses the configuration notes, passed through StripFileName, when the configuration
            /// is valid and the notes are non-empty. If that yields an empty string, it falls back
            /// to CreationTime formatted as two-digit month and day, four-digit year, then 24-hour
            /// hour, minute and second with no separators, 14 digits in all. That time is UTC.
            /// </summary>
            public string SuggestFileName
            {
                get
                {
                    string SuggestFileName = "";

                    if ((DeviceConfig != null) && DeviceConfig.valid && (DeviceConfig.Notes != ""))
                    {
                        SuggestFileName = ObdaLin.Utilities.StripFileName(DeviceConfig.Notes);
                    }

                    if (SuggestFileName == "")
                    {
                        SuggestFileName = CreationTime.ToString("MMddyyyyHHmmss");
                    }

                    return SuggestFileName;
                }
            }

            bool SaveCompressedSNR = true;
            public string mFileName = "";
            /// <summary>
            /// Set at construction and set again in DownloadDevice just before reading the device.
            /// </summary>
            public DateTime CreationTime = DateTime.UtcNow;       // time the container is defined

            /// <summary>
            /// Filled only when Data_Enable is set; RecordNotes then has the same count.
            /// </summary>
            public List<ttr.EpochDataRecord> RecordData = null;
            public List<string> RecordNotes = null;
            public ttr.DeviceCal DeviceCal = null;               // Standard calibration values
            public ttr.DeviceConfig DeviceConfig = null;              // saved Device Configuration data
            public sdcomm.DeviceIdentify DeviceID = null;
            public ttr.DeviceCaps DeviceCaps = null;
            public ttr.DeviceAlerts DeviceAlerts = null;
            public string DeviceNotes = null;
            public ttr.DeviceInfo DeviceInfo = null;
            public ttr.InitTime DeviceInitTime = null;

            /// <summary>
            /// Each inner list is one event's raw records; filled only when Event_Enable is set.
            /// </summary>
            public List<List<ttr.RawDataRecord>> EventData = null;
            public List<string> EventNotes = null;

            public CGUISettings GUISettings = new CGUISettings();

            /// <summary>
            /// Empty body; no change tracking happens here.
            /// </summary>
            void SetChanged(bool ch)
            {
            }

            public class CGUISettings
            {
                /// <summary>
                /// Writes only a two-byte version 0; Flush pushes it to the stream without closing
                /// the stream.
                /// </summary>
                public void Serialize(Stream stream)
                {
                    BinaryWriter w = new BinaryWriter(stream);

                    w.Write((ushort)0);     // version

                    w.Flush();
                }
                public void Deserialize(Stream stream)
                {
                    // Reads only the two-byte version that Serialize writes, leaving the stream
                    // just after it.
                    BinaryReader r = new BinaryReader(stream);

                    int version = r.ReadUInt16();       // version

                    // Any version but 0 is rejected with BAD_SERIAL_STREAM.
                    if (version != 0) throw new ttrbase.TTR_Exception("Deserialize: Unsupported serial stream", ttrbase.TTR_Exceptions.BAD_SERIAL_STREAM);
                }
            };
        }
    }
}
