using System;
using System.Collections.Generic;

namespace Dormelia {
    /// <summary>
    /// Driver for the GP1 firmware with the data and event recorders (0.5.x), over the sdcomm
    /// transport. What SensorDevice already does is done here the same way: its command codes, its
    /// FRAM map, its record CRC and cmdmaker. The nested record types are in ttr.Records.cs.
    /// </summary>
    public partial class ttr : sdcomm {
        #region Constants
        // Commands the SensorDevice firmware lacks. Replies carry the layouts given with each
        // method below.
        const byte CMD_MONITOR_STATUS = 0x40;
        const byte CMD_MONITOR = 0x41;
        const byte CMD_STREAMING = 0x42;
        const byte CMD_SIMSAMPLES = 0x43;
        const byte CMD_SIMTEMP = 0x44;
        const byte CMD_SINGLESTEP = 0x45;

        // FRAM records the SensorDevice map leaves room for, between its password record (0x0900,
        // 19 bytes) and its scratch pad (0x1400).
        const ushort FRAM_CONFIG_BASE = 0x0A00;
        const ushort FRAM_MONITORINFO_BASE = 0x0C00;
        const ushort FRAM_INITTIME_BASE = 0x0C20;

        // Data flash: calibration in pages 0 to 18 as on SensorDevice, and the recorders from page
        // 256, where SensorDevice's data pages start. The data recorder comes first, the event
        // recorder follows it at 256 + DeviceConfig.Data_Flash_Max_Pages.
        const int FLASH_CAL_PAGES = 19;
        const int FLASH_DATA_BASE = 256;
        const int FLASH_PAGE_SIZE = 264;
        #endregion

        DeviceCal calcache = null;	//GetSamples calibrates every batch, so the calibration is read once per connection

        /// <summary>
        /// The attached devices with the GP1's ID.
        /// </summary>
        public new List<TTRDevice> ListDevices() {
            return ListTTRDevices();
        }

        /// <summary>
        /// As SensorDevice.Connect: the lock transition first, and only a locked device is sent
        /// the password. A wrong one disconnects and throws DEVICE_LOCKED (9).
        /// </summary>
        public void Connect(TTRDevice device, string Password) {
            try {
                DeviceConnect(device.SerialNumber);
                calcache = null;
                if (PasswordCommand("LockDevice", 2, "") != 0) {
                    if (PasswordCommand("UnlockDevice", 1, Password) != 0)
                        throw new ttrbase.TTR_Exception("Device Locked, unlock with proper password", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_LOCKED);
                }
            }
            catch (Exception) {
                Disconnect();
                throw;
            }
        }

        public override void Disconnect() {
            calcache = null;
            base.Disconnect();
        }

        public bool IsDeviceLocked(TTRDevice device) {
            return OnDevice(device, dev => dev.PasswordCommand("GetLockStatus", 0, "") != 0);
        }

        public VersionInfo GetFirmwareVersion(TTRDevice device) {
            return Identify(device).FirmwareVersion;
        }

        public UInt16 GetCodeCRC(TTRDevice device) {
            return OnDevice(device, dev => ttrbase.ExtractU16(dev.Command("GetCodeCRC", SensorDevice.CMD_CODECRC, new byte[0], 3), 0));
        }

        public DeviceIdentify Identify(TTRDevice device) {
            return OnDevice(device, dev => dev.Identify());
        }

        /// <summary>
        /// As SensorDevice's calls by serial number: over the open connection when it is to this
        /// device, otherwise over a connection of its own, opened with the lock transition and
        /// closed again.
        /// </summary>
        T OnDevice<T>(TTRDevice device, Func<ttr, T> call) {
            if (connected && (_connecteddevice == device.SerialNumber)) return call(this);

            ttr dev = new ttr();
            try {
                dev.DeviceConnect(device.SerialNumber);
                dev.PasswordCommand("LockDevice", 2, "");
                return call(dev);
            }
            finally {
                dev.Disconnect();
            }
        }

        /// <summary>
        /// SensorDevice's password command: sub-command 0 (status), 1 (unlock) or 2 (lock
        /// transition), then the password in 16 bytes. Answers 0 when unlocked.
        /// </summary>
        byte PasswordCommand(string name, byte sub, string password) {
            SensorDevice.cmdmaker cmdmake = new SensorDevice.cmdmaker();

            cmdmake.add_u8(sub);
            cmdmake.add_string(password, 16);

            return Command(name, SensorDevice.CMD_PASSWORD, cmdmake.ToArray(), 1)[0];
        }

        /// <summary>
        /// Reply is 5 bytes: the monitor state, then the data and event recorder page counts as
        /// big-endian 16-bit values.
        /// </summary>
        public DeviceStatus GetDeviceStatus() {
            byte[] resp = Command("GetDeviceStatus", CMD_MONITOR_STATUS, new byte[0], 5);
            DeviceStatus status = new DeviceStatus();

            status.State = (MonitorState)resp[0];
            status.Data_Flash_Count = ttrbase.ExtractU16(resp, 1);
            status.Event_Flash_Count = ttrbase.ExtractU16(resp, 3);

            return status;
        }

        public MonitorInfo GetMonitorInfo() {
            MonitorInfo info = new MonitorInfo();
            byte[] data = new byte[0];

            Fram_Read(FRAM_MONITORINFO_BASE, MonitorInfo.RECORD_SIZE, ref data);
            info.ParseMonitorInfo(data, 0);

            return info;
        }

        public InitTime GetInitTime() {
            InitTime init = new InitTime();
            byte[] data = new byte[0];

            Fram_Read(FRAM_INITTIME_BASE, InitTime.RECORD_SIZE, ref data);
            init.ParseInitTime(data, 0);

            return init;
        }

        public DeviceAlerts GetAlerts() {
            DeviceAlerts alerts = new DeviceAlerts();

            alerts.Bits = ttrbase.ExtractU32(Command("GetAlerts", SensorDevice.CMD_ALERT, new byte[0], 4), 0);

            return alerts;
        }

        public DeviceConfig GetDeviceConfig() {
            DeviceConfig config = new DeviceConfig();
            byte[] data = new byte[0];

            Fram_Read(FRAM_CONFIG_BASE, DeviceConfig.RECORD_SIZE, ref data);
            config.ParseDeviceConfig(data, 0);

            return config;
        }

        public void SetDeviceConfig(DeviceConfig config) {
            Fram_Write(FRAM_CONFIG_BASE, config.ToRecord());
        }

        public DeviceCaps GetDeviceCaps() {
            DeviceCaps caps = new DeviceCaps();
            byte[] data = new byte[0];

            Fram_Read(SensorDevice.FRAM_DEVCAPS_BASE, 4, ref data);
            caps.ParseDeviceCaps(data);

            return caps;
        }

        public DeviceInfo GetDeviceInfo() {
            DeviceInfo info = new DeviceInfo();
            byte[] data = new byte[0];

            Fram_Read(SensorDevice.FRAM_DEVINFO_BASE, 67, ref data);
            info.ParseDeviceInfo(data);

            return info;
        }

        public DeviceCal GetDeviceCal() {
            byte[] lbuffer = new byte[FLASH_CAL_PAGES * FLASH_PAGE_SIZE];
            byte[] data = new byte[0];

            if (calcache != null) return calcache;

            DeviceCal cal = new DeviceCal();
            for (int i = 0; i < FLASH_CAL_PAGES; i++) {
                Flash_Read(i, ref data);
                Array.Copy(data, 0, lbuffer, i * FLASH_PAGE_SIZE, FLASH_PAGE_SIZE);
            }
            cal.ParseDeviceCal(lbuffer);
            calcache = cal;

            return cal;
        }

        public DevicePassword GetDevicePassword() {
            DevicePassword passwd = new DevicePassword();
            byte[] data = new byte[0];

            Fram_Read(SensorDevice.FRAM_PASSWORD_BASE, 19, ref data);
            passwd.ParseDevicePassword(data);

            return passwd;
        }

        public void SetDevicePassword(DevicePassword passwd) {
            SensorDevice.cmdmaker cmdmake = new SensorDevice.cmdmaker();

            cmdmake.add_bool_u8(passwd.enabled);
            cmdmake.add_string(passwd.password, 16);
            Fram_Write(SensorDevice.FRAM_PASSWORD_BASE, cmdmake.ToArrayCRC());
        }

        /// <summary>
        /// The scratch pad is a 2-byte CRC and 1022 bytes of text; a failing CRC reads as empty.
        /// </summary>
        public string GetScratchPadString() {
            byte[] data = new byte[0];

            Fram_Read(SensorDevice.FRAM_SCRATCH_BASE, 1024, ref data);
            if (ttrbase.ExtractU16(data, 0) != SensorDevice.computecrc16(data, 2)) return "";

            return ttrbase.ExtractString(data, 2, 1022);
        }

        public void SetScratchPad(string data) {
            SensorDevice.cmdmaker cmdmake = new SensorDevice.cmdmaker();

            cmdmake.add_string(data, 1022);
            Fram_Write(SensorDevice.FRAM_SCRATCH_BASE, cmdmake.ToArrayCRC());
        }

        /// <summary>
        /// Battery voltage from the 12-bit reading on a 3.0 V scale, with 1.8 V as empty and
        /// 3.0 V as full, as SensorDevice.GetPercentBat.
        /// </summary>
        public double GetPercentBat() {
            double vbat = ttrbase.ExtractU16(Command("GetVBat", SensorDevice.CMD_VBAT, new byte[0], 2), 0) / 4095.0 * 3.0;

            return (Math.Min(Math.Max(vbat, 1.8), 3.0) - 1.8) / 1.2;
        }

        public double GetTemperature() {
            return SensorDevice.ConvertTemperature(ttrbase.ExtractS16(Command("GetTemperature", SensorDevice.CMD_TEMP, new byte[0], 2), 0));
        }

        public int GetAccelRange() {
            return Command("GetAccelRange", SensorDevice.CMD_GETACCELGRANGE, new byte[0], 1)[0];
        }

        public void SetAccelRange(int grange) {
            if (Command("SetAccelRange", SensorDevice.CMD_ACCELGRANGE, new byte[] { (byte)grange }, 1)[0] != 1)
                throw new ttrbase.TTR_Exception("SetAccelRange: Calibration CRC Fail", ttrbase.TTR_EXCEPTION_TYPE.INVALID_CALIBRATION);
        }

        public void SetAccelSleep(bool Sleep) {
            Command("SetAccelSleep", SensorDevice.CMD_ACCELSLEEP, new byte[] { (byte)(Sleep ? 1 : 0) }, 1);
        }

        public void SetLED(int command, int priority, int led, int on_count, int off_count, int cycles) {
            Command("SetLED", SensorDevice.CMD_LED, new byte[] { (byte)command, (byte)priority, (byte)led, (byte)on_count, (byte)off_count, (byte)cycles }, 0);
        }

        public void EraseData() {
            Command("EraseData", SensorDevice.CMD_ERASEDATA, new byte[0], 0);
        }

        public void SoftwareTrigger() {
            Command("SoftwareTrigger", SensorDevice.CMD_SWSTART, new byte[0], 0);
        }

        public void AccelPurge() {
            Command("AccelPurge", SensorDevice.CMD_ACCELPURGE, new byte[0], 0);
        }

        /// <summary>
        /// Enabling first stores the init time record (now, UTC) that the downloads stamp records
        /// from. Command: enable flag, then the epoch in seconds as a big-endian 16-bit value.
        /// </summary>
        public void MonitorEnable(bool en, int epoch) {
            if (en) {
                SensorDevice.cmdmaker cmdmake = new SensorDevice.cmdmaker();
                cmdmake.add_datetime(DateTime.UtcNow, 32);
                Fram_Write(FRAM_INITTIME_BASE, cmdmake.ToArrayCRC());
            }
            Command("MonitorEnable", CMD_MONITOR, new byte[] { (byte)(en ? 1 : 0), (byte)(epoch >> 8), (byte)epoch }, 0);
        }

        public void MonitorDisable() {
            MonitorEnable(false, 0);
        }

        public void SampleStreamingEnable(bool en) {
            Command("SampleStreamingEnable", CMD_STREAMING, new byte[] { (byte)(en ? 1 : 0) }, 0);
        }

        public void SimulateSamplesEnable(bool en) {
            Command("SimulateSamplesEnable", CMD_SIMSAMPLES, new byte[] { (byte)(en ? 1 : 0) }, 0);
        }

        /// <summary>
        /// Command: enable flag, then the temperature in whole degrees as a signed big-endian
        /// 16-bit value.
        /// </summary>
        public void SimulateTemperature(bool en, int degC) {
            Command("SimulateTemperature", CMD_SIMTEMP, new byte[] { (byte)(en ? 1 : 0), (byte)(degC >> 8), (byte)degC }, 0);
        }

        public void SingleStepEnable(bool en) {
            Command("SingleStepEnable", CMD_SINGLESTEP, new byte[] { (byte)(en ? 1 : 0) }, 0);
        }

        /// <summary>
        /// As SensorDevice.GetButtonPressed: a reply of 1 means not pressed.
        /// </summary>
        public bool GetButtonState() {
            return Command("GetButtonState", SensorDevice.CMD_SWITCH, new byte[0], 1)[0] != 1;
        }

        public void GetCurrentSample(out double X, out double Y, out double Z) {
            byte[] resp = Command("GetCurrentSample", SensorDevice.CMD_RTSAMPLES, new byte[0], 6);

            X = (ttrbase.ExtractU16(resp, 0) - 16348.0) / 1000.0;
            Y = (ttrbase.ExtractU16(resp, 2) - 16348.0) / 1000.0;
            Z = (ttrbase.ExtractU16(resp, 4) - 16348.0) / 1000.0;
        }

        /// <summary>
        /// SensorDevice's sample reply: count, missed (2), temperature (2), range, then 5-byte
        /// records, calibrated here for the range the device reports.
        /// </summary>
        public List<RawDataRecord> GetSamples(out int missed) {
            DeviceCal cal = GetDeviceCal();
            List<RawDataRecord> records = new List<RawDataRecord>();
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetSamples: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(SensorDevice.CMD_RAWSAMPLES, new byte[0], ref resp);

            hexprint(2, "GetSamples", resp);

            if (resp.Length < 6 || resp.Length != resp[0] * 5 + 6) throw new ttrbase.TTR_Exception("GetSamples: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            missed = ttrbase.ExtractU16(resp, 1);
            for (int i = 0; i < resp[0]; i++) {
                RawDataRecord rec = new RawDataRecord();
                rec.ParseDataRecord(resp, i * 5 + 6);
                rec.Temperature = SensorDevice.ConvertTemperature(ttrbase.ExtractS16(resp, 3));
                rec.CalibrateData(cal, resp[5]);
                records.Add(rec);
            }

            return records;
        }

        /// <summary>
        /// Reads the data recorder: MonitorInfo.Data_Sample_Count records of
        /// DeviceConfig.DataRecordBitSize() bits each, packed back to back, most significant bit
        /// first, from the first byte of flash page 256 on. Record n is stamped init time + n
        /// epochs. Returns an empty list when the progress callback asks to stop.
        /// </summary>
        public List<EpochDataRecord> DownloadEpochData(ttrbase.DownloadProgress prog, object ctx) {
            List<EpochDataRecord> records = new List<EpochDataRecord>();
            DeviceConfig config = GetDownloadConfig("DownloadEpochData");
            MonitorInfo info = GetMonitorInfo();
            InitTime init = GetInitTime();
            byte[] data = new byte[0];

            if (!info.valid) throw new ttrbase.TTR_Exception("DownloadEpochData: No monitor info", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            if (!init.valid) throw new ttrbase.TTR_Exception("DownloadEpochData: Invalid init time", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            int pages = (int)(((long)info.Data_Sample_Count * config.DataRecordBitSize() + FLASH_PAGE_SIZE * 8 - 1) / (FLASH_PAGE_SIZE * 8));
            byte[] buffer = new byte[pages * FLASH_PAGE_SIZE];
            for (int i = 0; i < pages; i++) {
                Flash_Read(FLASH_DATA_BASE + i, ref data);
                Array.Copy(data, 0, buffer, i * FLASH_PAGE_SIZE, FLASH_PAGE_SIZE);
                if (prog != null && prog((double)(i + 1) / pages, ctx)) return new List<EpochDataRecord>();
            }

            BitField bits = new BitField(buffer, false);
            for (int i = 0; i < info.Data_Sample_Count; i++) {
                EpochDataRecord rec = new EpochDataRecord();
                rec.Transfer(bits, config);
                rec.valid = true;
                rec.TimeStamp = init.Time_Date.AddSeconds(i * config.Epoch);
                records.Add(rec);
            }

            return records;
        }

        /// <summary>
        /// Reads MonitorInfo.Event_Flash_Count pages of the event recorder. They are
        /// SensorDevice.RawDataPage pages (CRC, page number, count, seconds from init time,
        /// temperature, up to 50 five-byte samples); consecutive pages with the same time offset
        /// are one event, and pages failing their CRC are skipped. Samples are 0.01 s apart; the
        /// one at the pre-trigger time is marked Trigger.
        /// </summary>
        public List<List<RawDataRecord>> DownloadRawData(ttrbase.DownloadProgress prog, object ctx) {
            List<List<RawDataRecord>> events = new List<List<RawDataRecord>>();
            List<RawDataRecord> ev = null;
            UInt32 offset = 0;
            DeviceConfig config = GetDownloadConfig("DownloadRawData");
            MonitorInfo info = GetMonitorInfo();
            InitTime init = GetInitTime();
            byte[] data = new byte[0];

            if (!info.valid) throw new ttrbase.TTR_Exception("DownloadRawData: No monitor info", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            if (!init.valid) throw new ttrbase.TTR_Exception("DownloadRawData: Invalid init time", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            DeviceCal cal = GetDeviceCal();
            if (!cal.valid) throw new ttrbase.TTR_Exception("DownloadRawData: Invalid device calibration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            int trigger = (int)Math.Round(config.ER_Set_PreTrig_Time * 100.0);
            for (int i = 0; i < info.Event_Flash_Count; i++) {
                SensorDevice.RawDataPage page = new SensorDevice.RawDataPage();
                Flash_Read(FLASH_DATA_BASE + config.Data_Flash_Max_Pages + i, ref data);
                if (page.ParseDataPage(data, 0)) {
                    if (ev == null || offset != page.TimeOffset) {
                        ev = new List<RawDataRecord>();
                        events.Add(ev);
                        offset = page.TimeOffset;
                    }
                    for (int j = 0; j < page.Count; j++) {
                        RawDataRecord rec = new RawDataRecord();
                        rec.ParseDataRecord(page.Data, 12 + j * 5);
                        rec.Temperature = page.Temperature;
                        rec.TimeOffset = page.TimeOffset;
                        rec.DataSet = events.Count - 1;
                        rec.Trigger = ev.Count == trigger;
                        rec.TimeStamp = init.Time_Date.AddSeconds(page.TimeOffset + ev.Count * 0.01);
                        rec.CalibrateData(cal, config.Accel_Range);
                        ev.Add(rec);
                    }
                }
                if (prog != null && prog((double)(i + 1) / info.Event_Flash_Count, ctx)) return new List<List<RawDataRecord>>();
            }

            return events;
        }

        DeviceConfig GetDownloadConfig(string name) {
            DeviceConfig config = GetDeviceConfig();

            if (!config.valid) throw new ttrbase.TTR_Exception(name + ": Invalid device configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            return config;
        }

        /// <summary>
        /// Sends one command and checks that the reply has exactly resplen data bytes.
        /// </summary>
        byte[] Command(string name, byte cmd, byte[] param, int resplen) {
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception(name + ": Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(cmd, param, ref resp);

            hexprint(2, name, resp);

            if (resp.Length != resplen) throw new ttrbase.TTR_Exception(name + ": Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            return resp;
        }

        /// <summary>
        /// As SensorDevice.Fram_Read: chunks of up to 264 bytes, each asked for with a 16-bit
        /// address and count.
        /// </summary>
        void Fram_Read(int address, int count, ref byte[] data) {
            data = new byte[count];
            for (int pos = 0; pos < count; pos += FLASH_PAGE_SIZE) {
                int num = Math.Min(count - pos, FLASH_PAGE_SIZE);
                byte[] resp = Command("Fram_Read", SensorDevice.CMD_FRAM_READ, new byte[] { (byte)((address + pos) >> 8), (byte)(address + pos), (byte)(num >> 8), (byte)num }, num);
                Array.Copy(resp, 0, data, pos, num);
            }
        }

        /// <summary>
        /// As SensorDevice.Fram_Write: chunks of up to 264 bytes after a 16-bit address, each
        /// acknowledged with 1.
        /// </summary>
        void Fram_Write(int address, byte[] data) {
            for (int pos = 0; pos < data.Length; pos += FLASH_PAGE_SIZE) {
                int num = Math.Min(data.Length - pos, FLASH_PAGE_SIZE);
                byte[] cmd = new byte[num + 2];
                cmd[0] = (byte)((address + pos) >> 8);
                cmd[1] = (byte)(address + pos);
                Array.Copy(data, pos, cmd, 2, num);
                if (Command("Fram_Write", SensorDevice.CMD_FRAM_WRITE, cmd, 1)[0] != 1)
                    throw new ttrbase.TTR_Exception("Fram_Write: Write Verify Failed", ttrbase.TTR_EXCEPTION_TYPE.WRITE_VERIFY_FAILED);
            }
        }

        /// <summary>
        /// As SensorDevice.Flash_Read: one 264-byte page by its 32-bit byte address.
        /// </summary>
        void Flash_Read(int page, ref byte[] data) {
            int address = page * FLASH_PAGE_SIZE;

            data = Command("Flash_Read", SensorDevice.CMD_FLASH_READ, new byte[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address, FLASH_PAGE_SIZE >> 8, FLASH_PAGE_SIZE & 0xFF }, FLASH_PAGE_SIZE);
        }
    }
}
