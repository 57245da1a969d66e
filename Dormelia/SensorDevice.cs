/*
 * Talks to a sensor logger through the inherited sdcomm transport. Each device method sends one
 * command byte and a big-endian payload through ExecuteFunction, checks the reply length and
 * decodes the fields. Configuration, calibration, device info, capabilities, password, timestamp
 * and track records are kept in FRAM or flash as byte blobs headed by a CRC16; cmdmaker.ToArrayCRC
 * builds them and the nested Parse methods check them with computecrc16. Each instance has an
 * InfoCache for identity, info, caps, config and calibration, flushed on connect and on
 * disconnect. DownloadDataPages returns recorded data as 264-byte pages, and the mode-specific
 * Download methods turn those pages into timestamped records.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Dormelia {
	/// <summary>
	/// Driver for the logger over the sdcomm transport. Every device call first checks the
	/// connected flag and throws DEVICE_NOT_CONNECTED, then checks the exact response length, so a
	/// firmware change in any reply size surfaces as INVALID_RESPONSE_LENGTH rather than as
	/// silently misparsed fields.
	/// </summary>
	public class SensorDevice : sdcomm {
		#region Constants
		/// <summary>
		/// Command codes, passed as the first argument of ExecuteFunction. The codes run in
		/// sequence from 0x10 to 0x3d with no gaps. The ones marked internal can also be used by
		/// other classes in the same assembly; the private ones are only visible inside this class
		/// and its nested types.
		/// </summary>
		const byte CMD_TBR = 0x10;
		const byte CMD_FREERAM = 0x11;
		internal const byte CMD_LED = 0x12;
		const byte CMD_RECORDDATA = 0x13;
		internal const byte CMD_FRAM_READ = 0x14;
		internal const byte CMD_FRAM_WRITE = 0x15;
		const byte CMD_FRAM_ERASE = 0x16;
		internal const byte CMD_FLASH_READ = 0x17;
		const byte CMD_FLASH_WRITE = 0x18;
		const byte CMD_FLASH_ERASE =	 	0x19;
		internal const byte CMD_TEMP = 0x1a;
		const byte CMD_ADC = 0x1b;
		const byte CMD_SAMPBUF = 0x1c;
		internal const byte CMD_VBAT = 0x1d;
		internal const byte CMD_ACCELGRANGE = 0x1e;
		internal const byte CMD_ACCELPURGE = 0x1f;
		const byte CMD_TRACKING = 0x20;
		const byte CMD_SAMPLES = 0x21;
		const byte CMD_CHECKCRC = 0x22;
		const byte CMD_FILT_HP = 0x23;
		const byte CMD_FILT_LP = 0x24;
		const byte CMD_FILTERTEST = 0x25;
		const byte CMD_PAGEBUFFER = 0x26;
		const byte CMD_STORE_SAMPLE = 0x27;
		const byte CMD_FLASH_PBLANK = 0x28;
		const byte CMD_INIT_SAMPLE = 0x29;
		const byte CMD_TSTATUS = 0x2a;
		const byte CMD_FRAM_READSR = 0x2b;
		const byte CMD_FRAM_WRITESR = 0x2c;
		const byte CMD_INIT_SAMPLE_RAW = 0x2d;
		const byte CMD_STORE_SAMPLE_RAW = 0x2e;
		internal const byte CMD_ALERT = 0x2f;
		const byte CMD_BUTTON = 0x30;
		internal const byte CMD_ERASEDATA = 0x31;
		const byte CMD_STATUS = 0x32;
		internal const byte CMD_PASSWORD = 0x33;
		internal const byte CMD_SWSTART = 0x34;
		const byte CMD_FLASHWP = 0x35;
		const byte CMD_FILTERDATA = 0x36;
		internal const byte CMD_SWITCH = 0x37;
		internal const byte CMD_ACCELSLEEP = 0x38;
		internal const byte CMD_RAWSAMPLES = 0x39;
		internal const byte CMD_GETACCELGRANGE = 0x3a;
		internal const byte CMD_CODECRC = 0x3b;
		const byte CMD_MEMORY_READ = 0x3c;
		internal const byte CMD_RTSAMPLES = 0x3d;

		//LED COMMANDS
		public const int LED_CMD_NONE = 0;
		/// <summary>
		/// Codes for the first byte that SetLED sends, numbered 0 to 4. Their meaning is decided by
		/// the device firmware. This class only copies the chosen value into the command.
		/// </summary>
		public const int LED_CMD_RESET = 1;
		public const int LED_CMD_OFF = 2;
		public const int LED_CMD_ON = 3;
		public const int LED_CMD_BLINK = 4;

		//LEDS
		public const int LED_NONE = 0;
		/// <summary>
		/// Selectors for the third byte of SetLED. LED_NONE is 0, the same value as LED_CMD_NONE
		/// and LED_PRIO_IDLE, so a call that passes only the NONE and IDLE constants sends zeros in
		/// the first three bytes.
		/// </summary>
		public const int LED_RED = 1;
		public const int LED_GREEN = 2;
		public const int LED_YELLOW = 3;

		//LED PRIORITIES
		public const int LED_PRIO_IDLE = 0;
		/// <summary>
		/// Priorities for the second byte of SetLED. They are spaced 5 apart, from idle (0) up to
		/// command (25), so every one fits in the single byte that SetLED sends.
		/// </summary>
		public const int LED_PRIO_STATUS = 5;
		public const int LED_PRIO_POWERUP = 10;
		public const int LED_PRIO_ANNOUNCE = 15;
		public const int LED_PRIO_BUTTON = 20;
		public const int LED_PRIO_COMMAND = 25;
		#endregion

		#region Variables
		//CRC16 TABLE
		static ushort[] crc16_table = new ushort[] {
			0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401,
			0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400
		};

		//VERSION SUPPORT
		VersionInfo VERSIONSUPPORT = new VersionInfo(1,0,0,0);

		//FRAM BASE ADDRESSES
		const ushort FRAM_CONFIG_BASE = 0x0000;
		/// <summary>
		/// FRAM map as used by the readers below: a 348-byte config at 0x0000, an 8-byte timestamp
		/// at 0x0400, two 12-byte track records at 0x0500, and 264-byte buffer pages from 0x0600.
		/// The two buffer pages read by DownloadNewestBufferDataPage end at 0x0810, before the
		/// password record at 0x0900.
		/// </summary>
		const ushort FRAM_TIMESTAMP_BASE = 0x0400;
		const ushort FRAM_TRACKINFO_BASE = 0x0500;
		const ushort FRAM_PAGEBUFFER_BASE = 0x0600;
		internal const ushort FRAM_PASSWORD_BASE = 0x0900;
		/// <summary>
		/// The scratch pad takes 1024 bytes at 0x1400, device info takes 67 bytes at 0x1800, and
		/// capabilities take 4 bytes at 0x1900. These are marked internal, so other classes in the
		/// assembly can address the same regions.
		/// </summary>
		internal const ushort FRAM_SCRATCH_BASE = 0x1400;
		internal const ushort FRAM_DEVINFO_BASE = 0x1800;
		internal const ushort FRAM_DEVCAPS_BASE = 0x1900;

		/// <summary>
		/// Each SensorDevice has its own cache. The temporary instances created by IsDeviceLocked,
		/// GetFirmwareVersion(string) and GetCodeCRC(string) start with empty caches and never
		/// touch this one.
		/// </summary>
		InfoCache DeviceCache = new InfoCache();
        #endregion

        /// <summary>
        /// InfoCache starts with the global switch and every entry turned off, and its setters
        /// ignore values for disabled entries. Without these two calls, no Get method would ever be
        /// served from the cache.
        /// </summary>
        public SensorDevice() {
            DeviceCache.enable = true;
            DeviceCache.all_enable(true);
        }

        /// <summary>
        /// Changes only the global switch. The setters do not check this switch, so values read
        /// while caching is off are still stored. They become visible again when the switch is
        /// turned back on.
        /// </summary>
        public bool CacheEnabled {
            get { return DeviceCache.enable; }
            set { DeviceCache.enable = value; }
        }

        /// <summary>
        /// Passes an empty password. On a device that reports itself locked, that empty string is
        /// what UnlockDevice sends.
        /// </summary>
        public override void Connect(string Device) {
            Connect(Device, "");
        }

        /// <summary>
        /// Steps run in this order: open the transport, flush the cache, check the firmware
        /// version, then handle the lock. Because the version is checked first, unsupported
        /// firmware is refused before any password command is sent. Every step sits inside the try,
        /// so any exception leaves the transport disconnected before it is rethrown.
        /// </summary>
        public void Connect(string Device, string Password) {
            try {
                // Opens the transport without the version or lock checks. The temporary instances
                // created further down call this directly, for the same reason.
                DeviceConnect(Device);
                DeviceCache.flush(); //If we connected to a new device flush the cache
                // Identify goes through the cache, so the version is read from the device only
                // once per connection. The flush on the line above makes sure a previous device's
                // identity is not reused.
                if (GetFirmwareVersion() > VERSIONSUPPORT) { //Check firmware version
                    Disconnect();
                    throw new ttrbase.TTR_Exception("Unsupported firmware version, please update to a newer version of this software", ttrbase.TTR_EXCEPTION_TYPE.FIRMWARE_NOT_SUPPORTED);
                }
                // LockDevice returns true when the device reports itself locked. Only then is the
                // password sent; an unlocked device accepts the connection with any password,
                // including the empty one passed by Connect(Device).
                if (LockDevice()) { //Check to see if we are locked
                    if (!UnlockDevice(Password)) { //We are locked, unlock with password
                        Disconnect();	//Bad password, disconnect
                        throw new ttrbase.TTR_Exception("Device Locked, unlock with proper password", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_LOCKED);
                    }
                }
            }
            catch (Exception) {
                Disconnect();
                // The Disconnect runs even when an inner branch has already disconnected.
                throw;
            }
        }

        /// <summary>
        /// The flush runs before base.Disconnect, so cached records are already marked stale even
        /// if the base call throws.
        /// </summary>
        public override void Disconnect() {
			DeviceCache.flush(); //flush cache on disconnect
			base.Disconnect();
		}

        /// <summary>
        /// Reuses the open connection when the name matches, otherwise opens a temporary
        /// SensorDevice. The temporary one is disconnected both inside the try and in the finally,
        /// so Disconnect must stay harmless when called twice.
        /// </summary>
        public bool IsDeviceLocked(string Device) {
            // Used only when the requested device is not the one this instance already has open.
            SensorDevice Dev;       //If the device is not the currently connected device create a new one
            bool RetStatus;

            //Check to see if this is device is connected, if it is use the currently connected one
            if (connected && (_connecteddevice == Device)) {
                // No lock transition is sent on this path. The open session is only asked for its
                // status.
                RetStatus = GetLockStatus();
            }
            else { //Create a new one and mess with it
                // The new instance opens a separate connection to the named device, so this
                // instance's connection and cache are left alone.
                Dev = new SensorDevice();
                try {
                    Dev.DeviceConnect(Device);
                    // The LockDevice call is issued before reading the status, matching the order
                    // Connect uses, so the device sees the same command sequence as on a normal
                    // connect.
                    Dev.LockDevice();	//initial transition to prepare for password
                    RetStatus = Dev.GetLockStatus();
                    Dev.Disconnect();
                }
                finally {
                    Dev.Disconnect();
                }
            }

            // True means the status reply byte was nonzero.
            return RetStatus;
        }

        /// <summary>
        /// Goes through the cached Identify, so repeated calls on one connection query the device
        /// only once while id caching is on.
        /// </summary>
        public VersionInfo GetFirmwareVersion() {
            return Identify().FirmwareVersion; //This is cached
        }

        /// <summary>
        /// Same connect-or-temporary pattern as IsDeviceLocked. On the temporary path the value
        /// comes from the new instance's own empty cache, so it is always read from the device.
        /// </summary>
        public VersionInfo GetFirmwareVersion(string Device) {
            SensorDevice Dev;
            DeviceIdentify idinfo;

			//Check to see if this is device is connected, if it is use the currently connected one
			if (connected && (_connecteddevice == Device)) {
                // On this path the version comes from this instance's cache when it holds one, and
                // no lock transition is sent.
                idinfo = Identify();
			}
			else { //Create a new one and mess with it
				Dev = new SensorDevice();
				try {
					Dev.DeviceConnect(Device);
                    Dev.LockDevice(); //initial transition to prepare for password
                    idinfo = Dev.Identify();
					Dev.Disconnect();
				}
				finally {  
					Dev.Disconnect();
				}
			}

            return idinfo.FirmwareVersion;
        }

        /// <summary>
        /// Follows the same pattern as IsDeviceLocked. If the name matches the open connection,
        /// that connection is used. Otherwise a temporary instance connects, sends the lock
        /// transition, reads the code CRC and is disconnected again.
        /// </summary>
        public UInt16 GetCodeCRC(string Device) {
            SensorDevice Dev;
            UInt16 Code;

            //Check to see if this is device is connected, if it is use the currently connected one
            if (connected && (_connecteddevice == Device)) {
                Code = GetCodeCRC();
            }
            else { //Create a new one and mess with it
                Dev = new SensorDevice();
                try {
                    Dev.DeviceConnect(Device);
                    Dev.LockDevice();	//initial transition to prepare for password
                    Code = Dev.GetCodeCRC();
                    Dev.Disconnect();
                }
                finally {
                    Dev.Disconnect();
                }
            }

			return Code;
		}

		/// <summary>
		/// Response is 4 bytes: a big-endian 16-bit value returned directly, followed by dco and
		/// rsel in bytes 2 and 3.
		/// </summary>
		public int GetTBR(ref int dco, ref int rsel) {
			// Starts empty so that resp always refers to an array before the call. The reply then
			// arrives in it.
			byte[] resp = new byte[0];

			if (!connected) throw new ttrbase.TTR_Exception("GetTBR: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

			ExecuteFunction(CMD_TBR, ref resp);

			hexprint(2, "GetTBR", resp);

			if (resp.Length != 4) throw new ttrbase.TTR_Exception("GetTBR: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

			dco = resp[2];
			rsel = resp[3];

			// Bytes 0x12 and 0x34 give 0x1234, which is 4660.
			return (resp[0] << 8) | resp[1];
		}

		/// <summary>
		/// Returns the 2-byte big-endian value from the free-RAM command, so the result is always
		/// between 0 and 65535.
		/// </summary>
		public int GetFreeRAM() {
			byte[] resp = new byte[0];


			if (!connected) throw new ttrbase.TTR_Exception("GetFreeRAM: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

			ExecuteFunction(CMD_FREERAM, ref resp);

			hexprint(2, "GetFreeRAM", resp);

			if (resp.Length != 2) throw new ttrbase.TTR_Exception("GetFreeRAM: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

			// For example, 0x01 followed by 0x00 gives 256.
			return (resp[0] << 8) | resp[1];
		}

        /// <summary>
        /// Throws away the verify flag and returns only the 16-bit CRC.
        /// </summary>
        public UInt16 GetCodeCRC() {
            bool validate;
            return GetCodeCRC(out validate);
        }

        /// <summary>
        /// Response is 3 bytes: a big-endian CRC in bytes 0 and 1, and a verify flag in byte 2
        /// where any nonzero value means true.
        /// </summary>
        public UInt16 GetCodeCRC(out bool verify) {
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetCodeCRC: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_CODECRC, ref resp);

            hexprint(2, "GetCodeCRC", resp);

            if (resp.Length != 3) throw new ttrbase.TTR_Exception("GetCodeCRC: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // Only 0 counts as false; for example, both 1 and 0xFF set verify to true.
            verify = resp[2] == 0 ? false : true;

            return ttrbase.ExtractU16(resp, 0);
        }

        /// <summary>
        /// Each argument is truncated to its low byte, so values above 255 wrap rather than being
        /// rejected. The LED_CMD_, LED_ and LED_PRIO_ constants above are the intended inputs.
        /// </summary>
        public void SetLED(int command, int priority, int led, int on_count, int off_count, int cycles) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[6];

            if (!connected) throw new ttrbase.TTR_Exception("SetLED: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Each argument goes into its own byte in the order command, priority, led, on count,
            // off count, cycles. The counts therefore range from 0 to 255.
            cmd[0] = (byte)(command & 0xFF);
            cmd[1] = (byte)(priority & 0xFF);
            cmd[2] = (byte)(led & 0xFF);
            cmd[3] = (byte)(on_count & 0xFF);
            cmd[4] = (byte)(off_count & 0xFF);
            cmd[5] = (byte)(cycles & 0xFF);

            ExecuteFunction(CMD_LED, cmd, ref resp);

            hexprint(2, "SetLED", resp);

            // An acknowledgement must be empty. Any payload at all counts as a length error.
            if (resp.Length != 0) throw new ttrbase.TTR_Exception("SetLED: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Returns the 264-byte reply of the page-buffer command unchanged. DownloadRamDataPage
        /// parses it as a DataPage.
        /// </summary>
        public byte[] GetPagebuffer() {
            byte[] resp = new byte[0];
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetPagebuffer: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Sends an explicit empty payload. The other no-argument commands also either pass an
            // empty array or use the overload without data.
            ExecuteFunction(CMD_PAGEBUFFER, data, ref resp);

            hexprint(2, "GetPagebuffer", resp);

            // 264 bytes is the page size used throughout: flash pages, FRAM transfer chunks,
            // buffer pages and DataPage all share it.
            if (resp.Length != 264) throw new ttrbase.TTR_Exception("GetPagebuffer: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            return resp;
        }

        /// <summary>
        /// Decoded 20-byte reply of the tracking-status command. Unlike the FRAM records further
        /// down, it carries no CRC and has no valid flag.
        /// </summary>
        public class TrackingInfo {
            public bool RemoteStart;
            public int TrackInfoCount;
            public int SampleBlock;
            public int FlashPage;
            public UInt32 DelayStart, StartTime;
            public double SecondsTillEpoch;
            public UInt32 RawStartTime;

            /// <summary>
            /// All fields start at zero, and GetTrackingInfo overwrites every one of them.
            /// </summary>
            public TrackingInfo() {
                RemoteStart = false;
                TrackInfoCount = 0;
                SampleBlock = 0;
                FlashPage = 0;
                DelayStart = 0;
                StartTime = 0;
                SecondsTillEpoch = 0;
                RawStartTime = 0;
            }

            /// <summary>
            /// One field per line, each ending in a newline. SecondsTillEpoch is printed with two
            /// decimals.
            /// </summary>
            public override string ToString() {
                string ret = "";

                ret += String.Format("RemoteStart      = {0}\n", RemoteStart);
                ret += String.Format("TrackInfoCount   = {0}\n", TrackInfoCount);
                ret += String.Format("SampleBlock      = {0}\n", SampleBlock);
                ret += String.Format("FlashPage        = {0}\n", FlashPage);
                ret += String.Format("DelayStart       = {0}\n", DelayStart);
                ret += String.Format("StartTime        = {0}\n", StartTime);
                ret += String.Format("SecondsTillEpoch = {0:0.00}\n", SecondsTillEpoch);
                ret += String.Format("RawStartTime     = {0}\n", RawStartTime);

                return ret;
            }

            /// <summary>
            /// Parses from the start of the array.
            /// </summary>
            public void ParseTrackingInfo(byte[] data) {
                ParseTrackingInfo(data, 0);
            }

            /// <summary>
            /// Layout, 20 bytes, big-endian: remote start flag, count, sample block (2), flash page
            /// (2), delay start (4), start time (4), seconds till epoch in hundredths (2), raw
            /// start time (4). For example, a raw value of 250 becomes 2.50 s.
            /// </summary>
            public void ParseTrackingInfo(byte[] data, int idx) {
                //Verify length
                if (data.Length - idx - 20 < 0) throw new ttrbase.TTR_Exception("ParseTrackingInfo: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

				RemoteStart = data[idx] == 0 ? false : true;
				// One byte, so the count runs from 0 to 255.
				TrackInfoCount = data[idx + 1];
				SampleBlock = ttrbase.ExtractU16(data, idx + 2);
				FlashPage = ttrbase.ExtractU16(data, idx + 4);
				DelayStart = ttrbase.ExtractU32(data, idx + 6);
				StartTime = ttrbase.ExtractU32(data, idx + 10);
				// The division by 100.0 happens in floating point, so a raw value of 5 gives 0.05
				// rather than 0.
				SecondsTillEpoch = ttrbase.ExtractU16(data, idx + 14) / 100.0;
				RawStartTime = ttrbase.ExtractU32(data, idx + 16);
            }
        }

        /// <summary>
        /// Unlike GetTrackInfo, which reads the two CRC-protected track records from FRAM, this
        /// sends the tracking-status command and decodes its reply directly.
        /// </summary>
        public TrackingInfo GetTrackingInfo() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            TrackingInfo tinfo = new TrackingInfo();

            if (!connected) throw new ttrbase.TTR_Exception("GetTrackingInfo: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_TSTATUS, cmd, ref resp);

            hexprint(2, "GetTrackingInfo", resp);

            //Check the response
            if (resp.Length != 20) throw new ttrbase.TTR_Exception("GetTrackingInfo: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // The length check above already guarantees 20 bytes, so the parser's own length check
            // cannot fail here.
            tinfo.ParseTrackingInfo(resp);

            return tinfo;
        }

        /// <summary>
        /// Decoded 9-byte reply of the status command. Like TrackingInfo, it carries no CRC and has
        /// no valid flag.
        /// </summary>
        public class DeviceStatus {
            public byte Mode;
            public bool TrackingActive;
            public bool Armed;
            public bool TrackingEnable;
            public bool ProcessEnable;
            public int FlashCount;
            public int SampleCount;

            /// <summary>
            /// Every field is overwritten by ParseDeviceStatus, so these values are seen only
            /// before parsing.
            /// </summary>
            public DeviceStatus() {
                Mode = 0x00;
                TrackingActive = false;
                Armed = false;
                TrackingEnable = false;
                ProcessEnable = false;
                FlashCount = 0;
                SampleCount = 0;
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("Mode           = {0}\n", Mode);
                ret += String.Format("TrackingActive = {0}\n", TrackingActive);
                ret += String.Format("Armed          = {0}\n", Armed);
                ret += String.Format("TrackingEnable = {0}\n", TrackingEnable);
                ret += String.Format("ProcessEnable  = {0}\n", ProcessEnable);
                ret += String.Format("FlashCount     = {0}\n", FlashCount);
                ret += String.Format("SampleCount    = {0}\n", SampleCount);

                return ret;
            }

            /// <summary>
            /// Parses from the start of the array.
            /// </summary>
            public void ParseDeviceStatus(byte[] data) {
                ParseDeviceStatus(data, 0);
            }

            /// <summary>
            /// Layout, 9 bytes: mode, four boolean bytes, then FlashCount and SampleCount as
            /// big-endian 16-bit values.
            /// </summary>
            public void ParseDeviceStatus(byte[] data, int idx) {
                //Verify length
                if (data.Length - idx - 9 < 0) throw new ttrbase.TTR_Exception("ParseDeviceStatus: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                Mode = data[idx];
                TrackingActive = ttrbase.ExtractBoolU8(data, idx + 1);
                Armed = ttrbase.ExtractBoolU8(data, idx + 2);
                TrackingEnable = ttrbase.ExtractBoolU8(data, idx + 3);
                ProcessEnable = ttrbase.ExtractBoolU8(data, idx + 4);
                // The counts sit right after the mode byte and the four flag bytes: FlashCount at
                // offset 5 and SampleCount at offset 7.
                FlashCount = ttrbase.ExtractU16(data, idx + 5);
                SampleCount = ttrbase.ExtractU16(data, idx + 7);
            }
        }

        /// <summary>
        /// Asks the device each time. Nothing here is cached.
        /// </summary>
        public DeviceStatus GetDeviceStatus() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            DeviceStatus status = new DeviceStatus();

            if (!connected) throw new ttrbase.TTR_Exception("GetDeviceStatus: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_STATUS, cmd, ref resp);

            hexprint(2, "GetDeviceStatus", resp);

            //Check the response
            if (resp.Length != 9) throw new ttrbase.TTR_Exception("GetDeviceStatus: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            status.ParseDeviceStatus(resp);

            return status;
        }

        /// <summary>
        /// Starts the sample run at page 0.
        /// </summary>
        public void InitSample() {
            InitSample(0);
        }

        /// <summary>
        /// The page number is sent as a big-endian 16-bit value, so only the low 16 bits of page
        /// reach the device.
        /// </summary>
        public void InitSample(int page) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[2];

            if (!connected) throw new ttrbase.TTR_Exception("InitSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Load the command array
            cmd[0] = (byte)((page >> 8) & 0xFF);
            // cmd[0] above holds the high byte. Page 300 gives 0x01, 0x2C, and page 65536 gives
            // 0x00, 0x00 because only 16 bits are kept.
            cmd[1] = (byte)(page & 0xFF);

            //Execute the Command
            ExecuteFunction(CMD_INIT_SAMPLE, cmd, ref resp);

            hexprint(2, "InitSample", resp);

            //Check the response
            if (resp.Length != 0) throw new ttrbase.TTR_Exception("InitSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// The sample is padded with zeros or truncated to exactly 17 bytes. The device returns a
        /// status byte where 0 means success.
        /// </summary>
        public bool StoreSample(byte[] sample) {
            // The reply is one status byte; a success or failure is reported through the return
            // value, not by an exception.
            byte[] resp = new byte[0];
            byte[] cmd = new byte[17];

            if (!connected) throw new ttrbase.TTR_Exception("StoreSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Copy the sample data to the command array
            for (int i = 0; i < 17; i++) {
                // A sample of 10 bytes is followed by 7 zero bytes; a 20-byte sample loses its
                // last 3 bytes.
                if (i < sample.Length) {
                    cmd[i] = sample[i];
                }
                else {
                    cmd[i] = 0;
                }
            }

            //Execute the Command
            ExecuteFunction(CMD_STORE_SAMPLE, cmd, ref resp);

            hexprint(2, "StoreSample", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("StoreSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // A nonzero status returns false without throwing, so callers must check the result
            // themselves.
            return resp[0] == 0 ? true : false;
        }

        /// <summary>
        /// Sends the raw-mode init command with no payload and expects an empty acknowledgement.
        /// Unlike InitSample, it takes no page number.
        /// </summary>
        public void InitRawSample() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("InitRawSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Execute the Command
            ExecuteFunction(CMD_INIT_SAMPLE_RAW, cmd, ref resp);

            hexprint(2, "InitRawSample", resp);

            //Check the response
            if (resp.Length != 0) throw new ttrbase.TTR_Exception("InitRawSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Same scheme as StoreSample, but the sample is fixed at 5 bytes, matching the size of a
        /// raw record.
        /// </summary>
        public bool StoreRawSample(byte[] sample) {
            // The 5-byte size matches the record size that RawDataRecord.ParseDataRecord reads.
            byte[] resp = new byte[0];
            byte[] cmd = new byte[5];

            if (!connected) throw new ttrbase.TTR_Exception("StoreRawSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Copy the sample data to the command array
            for (int i = 0; i < 5; i++) {
                // Short samples are padded with zeros up to 5 bytes, and longer ones are cut at 5.
                if (i < sample.Length) {
                    cmd[i] = sample[i];
                }
                else {
                    cmd[i] = 0;
                }
            }

            //Execute the Command
            ExecuteFunction(CMD_STORE_SAMPLE_RAW, cmd, ref resp);

            hexprint(2, "StoreRawSample", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("StoreRawSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // As in StoreSample, a status of 0 means success.
            return resp[0] == 0 ? true : false;
        }

        /// <summary>
        /// Each coefficient is sent as a big-endian 16-bit value. Negative ints keep their
        /// two's-complement low 16 bits.
        /// </summary>
        public void SetFilterHP(int alpha, int beta, int gamma) {
            // The coefficients are sent in the order received. SetFilters passes its rounded
            // gamma, alpha and beta here, in that order.
            byte[] resp = new byte[0];
            byte[] cmd = new byte[6];

            if (!connected) throw new ttrbase.TTR_Exception("SetFilterHP: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Load the command array
            cmd[0] = (byte)((alpha >> 8) & 0xFF);
            // cmd[0] above holds the high byte. An alpha of -3 becomes 0xFF, 0xFD, and 300 becomes
            // 0x01, 0x2C.
            cmd[1] = (byte)(alpha & 0xFF);
            cmd[2] = (byte)((beta >> 8) & 0xFF);
            cmd[3] = (byte)(beta & 0xFF);
            cmd[4] = (byte)((gamma >> 8) & 0xFF);
            cmd[5] = (byte)(gamma & 0xFF);

            //Execute the Command
            ExecuteFunction(CMD_FILT_HP, cmd, ref resp);

            hexprint(2, "SetFilterHP", resp);

            //Check the response
            if (resp.Length != 0) throw new ttrbase.TTR_Exception("SetFilterHP: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Same 6-byte big-endian layout as SetFilterHP, sent under the low-pass command code.
        /// </summary>
        public void SetFilterLP(int alpha, int beta, int gamma) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[6];

            if (!connected) throw new ttrbase.TTR_Exception("SetFilterLP: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Load the command array
            cmd[0] = (byte)((alpha >> 8) & 0xFF);
            cmd[1] = (byte)(alpha & 0xFF);
            cmd[2] = (byte)((beta >> 8) & 0xFF);
            cmd[3] = (byte)(beta & 0xFF);
            cmd[4] = (byte)((gamma >> 8) & 0xFF);
            cmd[5] = (byte)(gamma & 0xFF);

            //Execute the Command
            ExecuteFunction(CMD_FILT_LP, cmd, ref resp);

            hexprint(2, "SetFilterLP", resp);

            //Check the response
            if (resp.Length != 0) throw new ttrbase.TTR_Exception("SetFilterLP: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Computes second-order filter coefficients for a 100 Hz sample rate and scales them by
        /// 512 into fixed point, then sends LP before HP. The gamma term differs between the two:
        /// LP uses (0.5+alpha-beta)/4 and HP uses (0.5+alpha+beta)/4. For example, fc_lp of 40
        /// gives wc ≈ 2.513. DeviceConfig.SetFilters repeats this math and must stay in step with
        /// it.
        /// </summary>
        public void SetFilters(double fc_hp, double fc_lp) {
            // Scaling by 512 turns each coefficient into a fixed-point integer. For example, 0.5
            // becomes 256.
            const double abs_fscale = 512.0;
            // Sample rate in hertz. It turns each cutoff into a normalized angle wc = 2π·fc/100.
            const double abs_fsamp = 100;
            double sqrt2 = Math.Sqrt(2);

            double wc = 0.0;
            double alpha = 0.0;
            double beta = 0.0;
            double gamma = 0.0;
            int fa = 0;
            int fb = 0;
            int fg = 0;

            //Low Pass Filter

            //Calculate the filter
            wc = 2 * Math.PI * fc_lp / abs_fsamp;
            // With fc_lp = 40: sin(wc) ≈ 0.5878, so the ratio term is 0.5844/1.4156 and alpha ≈
            // 0.2064.
            alpha = 0.5 * ((1 - 0.5 * sqrt2 * Math.Sin(wc)) / (1 + 0.5 * sqrt2 * Math.Sin(wc)));
            beta = (0.5 + alpha) * Math.Cos(wc);
            // Continuing the example: beta = 0.7064 × cos(2.513) ≈ -0.5715, and gamma = (0.7064 +
            // 0.5715)/4 ≈ 0.3195.
            gamma = (0.5 + alpha - beta) / 4;

            // The rounded values are passed in the order gamma, alpha, beta, while SetFilterLP
            // names its parameters alpha, beta, gamma. Both this method and
            // DeviceConfig.SetFilters use this same order.
            fa = (int)Math.Round(gamma * abs_fscale);
            // Scaled by 512 and rounded, the 40 Hz example sends 164, 106 and -293 to SetFilterLP.
            fb = (int)Math.Round(alpha * abs_fscale);
            fg = (int)Math.Round(beta * abs_fscale);

            //Set the filter parameters
            SetFilterLP(fa, fb, fg);

            //High Pass Filter

            //Calculate the filter
            wc = 2 * Math.PI * fc_hp / abs_fsamp;
            // With fc_hp = 0.5, wc ≈ 0.0314 and alpha ≈ 0.4783. Small cutoffs push alpha close to
            // 0.5.
            alpha = 0.5 * ((1 - 0.5 * sqrt2 * Math.Sin(wc)) / (1 + 0.5 * sqrt2 * Math.Sin(wc)));
            beta = (0.5 + alpha) * Math.Cos(wc);
            // The sign of beta in gamma is the only term that differs from the low-pass branch.
            gamma = (0.5 + alpha + beta) / 4;

            fa = (int)Math.Round(gamma * abs_fscale);
            fb = (int)Math.Round(alpha * abs_fscale);
            // For 0.5 Hz this gives 250, 245 and 501, which are sent to SetFilterHP.
            fg = (int)Math.Round(beta * abs_fscale);

            //Set the filter parameters
            SetFilterHP(fa, fb, fg);
        }

        /// <summary>
        /// Sends a zero sample to filter 0 with the reset flag set, which the device takes to
        /// clear its filter state.
        /// </summary>
        public int FilterSample_Reset() {
            // The result of the reset call is returned like any other filter sample.
            return FilterSample(0, 0, true);
        }

        /// <summary>
        /// Filter selector 0, with the reset flag clear.
        /// </summary>
        public int FilterSample_HP(Int16 sample) {
            return FilterSample(sample, 0, false);
        }

        /// <summary>
        /// Filter selector 1, with the reset flag clear.
        /// </summary>
        public int FilterSample_LP(Int16 sample) {
            return FilterSample(sample, 1, false);
        }

        /// <summary>
        /// Command bytes: reset flag, filter selector (0 is HP, 1 is LP in the helpers above), then
        /// the signed sample in big-endian order. The device replies with a signed 16-bit result.
        /// </summary>
        public int FilterSample(Int16 sample, int filter, bool reset) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[4];

            if (!connected) throw new ttrbase.TTR_Exception("FilterSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = (byte)(reset ? 0x01 : 0x00);
            // Only the low byte of filter is sent, so 256 is sent as 0.
            cmd[1] = (byte)(filter & 0xFF);
            cmd[2] = (byte)((sample >> 8) & 0xFF);
            cmd[3] = (byte)(sample & 0xFF);

            ExecuteFunction(CMD_FILTERDATA, cmd, ref resp);

            hexprint(2, "FilterSample", resp);

            //Check the response
            if (resp.Length != 2) throw new ttrbase.TTR_Exception("FilterSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // The reply is read as signed, so 0xFF, 0xFE returns -2.
            return ttrbase.ExtractS16(resp, 0);
        }

        /// <summary>
        /// Sends sub-code 0 under the flash-erase command. Unlike Flash_EraseAll, it does not
        /// change write protection around the erase.
        /// </summary>
        public void Flash_Erase() {
            byte[] resp = new byte[0];
            byte[] cmd;
            cmd = new byte[] { 0 };

            if (!connected) throw new ttrbase.TTR_Exception("Flash_Erase: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_FLASH_ERASE, cmd, ref resp);

            hexprint(2, "Flash_Erase", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("Flash_Erase: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Write protection is lifted only around the erase-all command. The length check comes
        /// after protection is restored, so a bad reply still leaves the flash protected, as does
        /// an exception thrown by the erase itself.
        /// </summary>
        public void Flash_EraseAll() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[] { 1 };

            if (!connected) throw new ttrbase.TTR_Exception("Flash_EraseAll: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // If Flash_Protect throws, for example on a bad reply, the erase command is never
            // sent.
            Flash_Protect(false);
            try {
                ExecuteFunction(CMD_FLASH_ERASE, cmd, ref resp);
            }
            finally {
                Flash_Protect(true);
            }

            hexprint(2, "Flash_EraseAll", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("Flash_EraseAll: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Checks one flash page. Page numbers above 65535 keep only their low 16 bits in the
        /// command.
        /// </summary>
        public bool Flash_IsPageBlank(int page) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[2];

            if (!connected) throw new ttrbase.TTR_Exception("Flash_IsPageBlank: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Load the command array
            cmd[0] = (byte)((page >> 8) & 0xFF);
            cmd[1] = (byte)(page & 0xFF);

            //Execute the Command
            ExecuteFunction(CMD_FLASH_PBLANK, cmd, ref resp);

            hexprint(2, "Flash_PageBlank", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("Flash_PageBlank: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // Any nonzero reply byte means the page is blank.
            return resp[0] == 0 ? false : true;
        }

        /// <summary>
        /// The command is the page number as two big-endian bytes followed by the raw data. A reply
        /// byte other than 1 is treated as a verify failure.
        /// </summary>
        public void Flash_Write(int page, byte[] data) {

            byte[] resp = new byte[0];
            // The command is two bytes longer than the data, to make room for the page number in
            // front.
            byte[] cmd = new byte[data.Length + 2];

            if (!connected) throw new ttrbase.TTR_Exception("Flash_Write: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = (byte)((page >> 8) & 0xFF);
            cmd[1] = (byte)((page >> 0) & 0xFF);

            // Data starts right after the page bytes; with a 264-byte page, the command is 266
            // bytes.
            Array.Copy(data, 0, cmd, 2, data.Length);

            //Execute the Command
            ExecuteFunction(CMD_FLASH_WRITE, cmd, ref resp);

            hexprint(2, "Flash_Write", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("Flash_Write: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
            // The length is checked before the status byte is read, so resp[0] always exists at
            // this point.
            if (resp[0] != 1) throw new ttrbase.TTR_Exception("Flash_Write: Write Verify Failed", ttrbase.TTR_EXCEPTION_TYPE.WRITE_VERIFY_FAILED);
        }

        /// <summary>
        /// Address and count are each limited to 16 bits. The device reply is written straight into
        /// data, and its length must equal count.
        /// </summary>
        public void Memory_Read(int address, int count, ref byte[] data) {
            byte[] cmd = new byte[4];

            if (!connected) throw new ttrbase.TTR_Exception("Memory_Read: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Only the low 16 bits of address reach the device. An address of 0x12345 is sent as
            // 0x23, 0x45.
            cmd[0] = (byte)((address & 0xFF00) >> 8);
            cmd[1] = (byte)((address & 0x00FF) >> 0);
            cmd[2] = (byte)((count & 0xFF00) >> 8);
            cmd[3] = (byte)((count & 0x00FF) >> 0);

            ExecuteFunction(CMD_MEMORY_READ, cmd, ref data);

            hexprint(2, "Memory_Read", data);

            // Only the count is checked. The caller gets whatever array the transport returned, as
            // long as its length matches.
            if (data.Length != count) throw new ttrbase.TTR_Exception("Memory_Read: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Takes a 32-bit flash byte address but only a 16-bit count.
        /// </summary>
        public void Flash_Read_Address(int address, int count, ref byte[] data) {
            byte[] cmd = new byte[6];

            if (!connected) throw new ttrbase.TTR_Exception("Flash_Read_Address: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // A 32-bit address in big-endian order. Page 3 starts at 792 (0x318), which is sent as
            // 0x00, 0x00, 0x03, 0x18.
            cmd[0] = (byte)((address >> 24) & 0xFF);
            cmd[1] = (byte)((address >> 16) & 0xFF);
            cmd[2] = (byte)((address >> 8) & 0xFF);
            cmd[3] = (byte)((address >> 0) & 0xFF);
            cmd[4] = (byte)((count & 0xFF00) >> 8);
            cmd[5] = (byte)((count & 0x00FF) >> 0);

            ExecuteFunction(CMD_FLASH_READ, cmd, ref data);

            hexprint(2, "Flash_Read", data);

            if (data.Length != count) throw new ttrbase.TTR_Exception("Flash_Read: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Always reads a whole 264-byte page, so data holds exactly 264 bytes on return.
        /// </summary>
        public void Flash_Read(int page, ref byte[] data) {
            // Converts a page number to a byte address using 264-byte pages, e.g. page 3 starts at
            // 792.
            Flash_Read_Address(page * 264, 264, ref data);
        }

        /// <summary>
        /// Sends 1 to protect and 0 to unprotect. The reply must be empty, so the protection state
        /// is never read back here.
        /// </summary>
        public void Flash_Protect(bool protect) {
            byte[] cmd = new byte[1];
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("Flash_Protect: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = protect ? (byte)1 : (byte)0;

            ExecuteFunction(CMD_FLASHWP, cmd, ref resp);

            hexprint(2, "Flash_Protect", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("Flash_Protect: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Sends the software-start command with no payload and expects an empty acknowledgement.
        /// </summary>
        public void SoftwareTrigger() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];

			if (!connected) throw new ttrbase.TTR_Exception("SoftwareTrigger: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_SWSTART, cmd, ref resp);

            hexprint(2, "SoftwareTrigger", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("SoftwareTrigger: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Sends sub-code 0 under the FRAM erase command. Fram_EraseAll is the same call with
        /// sub-code 1.
        /// </summary>
        public void Fram_Erase() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[1];

            if (!connected) throw new ttrbase.TTR_Exception("Fram_Erase: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = 0;

            ExecuteFunction(CMD_FRAM_ERASE, cmd, ref resp);

            hexprint(2, "Fram_Erase", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("Fram_Erase: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Same command as Fram_Erase, but with sub-code 1.
        /// </summary>
        public void Fram_EraseAll() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[1];

            if (!connected) throw new ttrbase.TTR_Exception("Fram_EraseAll: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = 1;

            ExecuteFunction(CMD_FRAM_ERASE, cmd, ref resp);

            hexprint(2, "Fram_EraseAll", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("Fram_EraseAll: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Uses the switch command, so the name passed to hexprint and used in errors is GetSwitch.
        /// </summary>
        public bool GetButtonPressed() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetButtonPressed: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_SWITCH, cmd, ref resp);

            hexprint(2, "GetSwitch", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("GetSwitch: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // Reply value 1 means not pressed; any other value counts as pressed.
            return resp[0] == 1 ? false : true;
        }

        /// <summary>
        /// Only the low byte of grange is sent. GetAccelRange returns that byte later.
        /// </summary>
        public void SetAccelRange(int grange) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[1];

            if (!connected) throw new ttrbase.TTR_Exception("SetAccelRange: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = (byte)(grange & 0xFF);

            //Execute the Command
            ExecuteFunction(CMD_ACCELGRANGE, cmd, ref resp);

            hexprint(2, "SetAccelRange", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("SetAccelRange: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
            // A reply other than 1 is reported as a calibration CRC failure, so changing the range
            // depends on valid calibration data on the device.
            if (resp[0] != 1) throw new ttrbase.TTR_Exception("SetAccelRange: Calibration CRC Fail", ttrbase.TTR_EXCEPTION_TYPE.INVALID_CALIBRATION);
        }

        /// <summary>
        /// Returns the raw range byte. DeviceCaps.AccelRange and AccelRangeMaxValue map 0 to 3 onto
        /// the accelerometer's G limits.
        /// </summary>
        public int GetAccelRange() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetAccelRange: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Execute the Command
            ExecuteFunction(CMD_GETACCELGRANGE, cmd, ref resp);

            hexprint(2, "GetAccelRange", resp);

            //Check the response
            if (resp.Length != 1) throw new ttrbase.TTR_Exception("GetAccelRange: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            return resp[0];
        }

        /// <summary>
        /// Sends 0 seconds till epoch with the chosen enable flag.
        /// </summary>
        public void TrackingEnable(bool en) {
            TrackingEnable(en, 0);
        }

        public void TrackingEnable(bool en, double ste) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[3];

            // Seconds till epoch are sent in hundredths as a 16-bit value. Rounding 1.234 gives
            // 123. Values above 655.35 s wrap when cast to ushort.
            ushort tste = (ushort)Math.Round(ste * 100);

            if (!connected) throw new ttrbase.TTR_Exception("TrackingEnable: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Byte 0 is the enable flag, and bytes 1 and 2 hold the hundredths value big-endian.
            // For example, 2.5 s gives 250, sent as 0x00, 0xFA.
            cmd[0] = en ? (byte)1 : (byte)0;
            cmd[1] = (byte)((tste >>8)&0xFF);
            cmd[2] = (byte)((tste >>0)&0xFF);

            ExecuteFunction(CMD_TRACKING, cmd, ref resp);

            hexprint(2, "TrackingEnable", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("TrackingEnable: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
            // Nonzero status codes, checked in this order: 4 not erased, 3 bad device info, 2 bad
            // configuration, and any other nonzero value means bad calibration.
            if (resp[0] == 4) throw new ttrbase.TTR_Exception("TrackingEnable: Device not erased", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_ERASED);
            if (resp[0] == 3) throw new ttrbase.TTR_Exception("TrackingEnable: Invalid Device Info", ttrbase.TTR_EXCEPTION_TYPE.INVALID_INFO);
            if (resp[0] == 2) throw new ttrbase.TTR_Exception("TrackingEnable: Invalid Configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_CONFIGURATION);
            if (resp[0] != 0) throw new ttrbase.TTR_Exception("TrackingEnable: Invalid Calibration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_CALIBRATION);
        }

        /// <summary>
        /// Sends the accelerometer-purge command with an empty payload and expects an empty
        /// acknowledgement.
        /// </summary>
        public void AccelPurge() {
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("AccelPurge: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_ACCELPURGE, new byte[0], ref resp);

            hexprint(2, "AccelPurge", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("AccelPurge: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Reads in chunks of up to 264 bytes, each sent with a 16-bit address and count, then
        /// joins the chunks. For example, 600 bytes are read as 264, 264 and 72. The do-while sends
        /// one request even when count is 0.
        /// </summary>
        public void Fram_Read(int address, int count, ref byte[] data) {
            byte[] cmd = new byte[4];

            List<byte[]> buffer = new List<byte[]>();

            int pos = address;
            int rem = count;
            int num;

            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("Fram_Read: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Reset before the first request, so if a chunk throws, the caller is left holding
            // this empty array instead of stale data.
            data = new byte[0];

            do {
                // The last chunk carries the remainder. For 600 bytes from address 0x0100, the
                // requests are 264 bytes at 0x0100, 264 at 0x0208 and 72 at 0x0310.
                num = Math.Min(rem, 264);
                cmd[0] = (byte)((pos >> 8) & 0xFF);
                cmd[1] = (byte)((pos >> 0) & 0xFF);
                cmd[2] = (byte)((num >> 8) & 0xFF);
                cmd[3] = (byte)((num >> 0) & 0xFF);

                // Each pass gets a new array reference before the call, and buffer.Add stores that
                // reference.
                resp = new byte[0];

                ExecuteFunction(CMD_FRAM_READ, cmd, ref resp);

                hexprint(2, "Fram_Read", resp);

                // With a count of 0, the single request asks for 0 bytes and must come back empty.
                if (resp.Length != num) throw new ttrbase.TTR_Exception("Fram_Read: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

                buffer.Add(resp);

                pos += num;
                rem -= num;
            }
            while (rem > 0);

            // The chunk lengths were each checked, so together they fill exactly count bytes and
            // the copy cannot overrun.
            data = new byte[count];
            num = 0;
            foreach (byte[] d in buffer) {
                Array.Copy(d, 0, data, num, d.Length);
                num += d.Length;
            }
        }

        /// <summary>
        /// Writes in chunks of up to 264 bytes, each prefixed with a big-endian 16-bit address.
        /// Every chunk must be acknowledged with 1, or the write stops with part of the data
        /// already written. An empty array still sends one address-only command.
        /// </summary>
        public void Fram_Write(int address, byte[] data) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];

            int pos = address;
            int rem = data.Length;
            int num;

            if (!connected) throw new ttrbase.TTR_Exception("Fram_Write: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            do {
                num = Math.Min(rem, 264);
                // Resized every pass so the shorter last chunk is sent without leftover bytes from
                // the previous one.
                Array.Resize(ref cmd, num + 2);
                cmd[0] = (byte)((pos >> 8) & 0xFF);
                cmd[1] = (byte)((pos >> 0) & 0xFF);

                // data.Length - rem is the index of the next unsent byte. With 600 bytes, the
                // third chunk starts at 528.
                Array.Copy(data, data.Length - rem, cmd, 2, num);

                ExecuteFunction(CMD_FRAM_WRITE, cmd, ref resp);

                hexprint(2, "Fram_Write", resp);

                if (resp.Length != 1) throw new ttrbase.TTR_Exception("Fram_Write: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
                // Chunks already acknowledged stay written when a later one fails.
                if (resp[0] != 1) throw new ttrbase.TTR_Exception("Fram_Write: Write Verify Failed", ttrbase.TTR_EXCEPTION_TYPE.WRITE_VERIFY_FAILED);

                // The address advances by the same amount as the data, so each chunk lands right
                // after the previous one.
                pos += num;
                rem -= num;
            }
            while (rem > 0);
        }

        /// <summary>
        /// Returns the FRAM status register byte as the device reports it. Fram_Protect reads it
        /// back after writing to it.
        /// </summary>
        public byte Fram_Read_SR() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("Fram_Read_SR: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_FRAM_READSR, cmd, ref resp);

            hexprint(2, "Fram_Read_SR", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("Fram_Read_SR: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            return resp[0];
        }

        /// <summary>
        /// Writes a single byte to the FRAM status register and expects an empty acknowledgement.
        /// Fram_Protect uses this before reading the value back.
        /// </summary>
        public void Fram_Write_SR(byte data) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[1];

            if (!connected) throw new ttrbase.TTR_Exception("Fram_Write_SR: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = data;

            ExecuteFunction(CMD_FRAM_WRITESR, cmd, ref resp);

            hexprint(2, "Fram_Write_SR", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("Fram_Write_SR: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// In-memory form of the 19-byte password record at FRAM_PASSWORD_BASE. The valid flag is
        /// true only after a CRC match.
        /// </summary>
        public class DevicePassword {
            public bool valid;	//Indicates if data is valid
            public bool enabled;	//Indicates if password is enabled
            public string password;	//The password

            /// <summary>
            /// Defaults stand for an invalid record, and ParseDevicePassword overwrites them only
            /// when the CRC matches.
            /// </summary>
            public DevicePassword() {
                valid = false;
                enabled = false;
                password = "";
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("valid    = {0}\n", valid);
                ret += String.Format("enabled  = {0}\n", enabled);
                ret += String.Format("password = {0}\n", password);

                return ret;
            }

            public void ParseDevicePassword(byte[] data) {
                ParseDevicePassword(data, 0);
            }

            /// <summary>
            /// Record layout, 19 bytes: CRC over the next 17 bytes, enabled flag, then a 16-byte
            /// password. On a CRC mismatch the fields keep their defaults and valid stays false.
            /// </summary>
            public void ParseDevicePassword(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if (data.Length - idx - 19 < 0) throw new ttrbase.TTR_Exception("ParseDevicePassword: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 17);
                // The stored CRC is read from the first two bytes of the record, in the same order
                // that cmdmaker.ToArrayCRC writes them.
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    enabled = data[idx + 2] == 0 ? false : true;
                    password = ttrbase.ExtractString(data, idx + 3, 16);
                    valid = true;
                }
            }
        }

        /// <summary>
        /// Reads straight from FRAM without the cache. A CRC mismatch produces valid false, not an
        /// exception.
        /// </summary>
        public DevicePassword GetDevicePassword() {
            DevicePassword passwd = new DevicePassword();
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetDevicePassword: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            Fram_Read(FRAM_PASSWORD_BASE, 19, ref resp);

            // Fram_Read has already ensured 19 bytes, so the parser's length check passes.
            passwd.ParseDevicePassword(resp);

            return passwd;
        }

        /// <summary>
        /// Record is the enable byte plus the password zero-padded or truncated to 16 bytes, with a
        /// CRC added in front. This gives the 19 bytes that ParseDevicePassword expects.
        /// </summary>
        public void SetDevicePassword(DevicePassword passwd) {
            cmdmaker cmdmake = new cmdmaker();

            if (!connected) throw new ttrbase.TTR_Exception("SetDevicePassword: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // The enable byte comes first and the 16 password bytes follow, which are offsets 2
            // and 3 once the CRC is added in front.
            cmdmake.add_bool_u8(passwd.enabled);
            cmdmake.add_string(passwd.password, 16);

            byte[] buffer = cmdmake.ToArrayCRC();
            // No password command is sent here; only the stored record in FRAM is rewritten.
            Fram_Write(FRAM_PASSWORD_BASE, buffer);
        }

        /// <summary>
        /// In-memory form of the 8-byte timestamp record at FRAM_TIMESTAMP_BASE. The Download
        /// methods check its valid flag before stamping records.
        /// </summary>
        public class TimeStamp {
            public bool valid;	//set indicating time stamp is valid
            public UInt32 SecondsFromInit; //The seconds since initialize time were recorded
            public double SecondsTillEpoch; //The seconds until the next epoch time

            public TimeStamp() {
                valid = false;
                SecondsFromInit = 0;
                SecondsTillEpoch = 0;
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("valid            = {0}\n", valid);
                ret += String.Format("SecondsFromInit  = {0}\n", SecondsFromInit);
                ret += String.Format("SecondsTillEpoch = {0:0.00}\n", SecondsTillEpoch);

                return ret;
            }

            public void ParseTimeStamp(byte[] data) {
                ParseTimeStamp(data, 0);
            }

            /// <summary>
            /// Record layout, 8 bytes: CRC over the next 6 bytes, seconds since init (4), then
            /// seconds till the next epoch in hundredths (2).
            /// </summary>
            public void ParseTimeStamp(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if (data.Length - idx - 8 < 0) throw new ttrbase.TTR_Exception("ParseTimeStamp: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 6);
                // The CRC covers bytes 2 to 7, which hold both value fields.
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    SecondsFromInit = ttrbase.ExtractU32(data, idx + 2);
                    // A stored 150 becomes 1.50 s.
                    SecondsTillEpoch = ttrbase.ExtractU16(data, idx + 6) / 100.0;

                    valid = true;
                }
            }
        }

        /// <summary>
        /// Not cached; each call reads FRAM again.
        /// </summary>
        public TimeStamp GetTimeStamp() {
            TimeStamp tstamp = new TimeStamp();
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetTimeStamp: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Grab it from the device
            Fram_Read(FRAM_TIMESTAMP_BASE, 8, ref data);

            //Parse the data
            tstamp.ParseTimeStamp(data);

            return tstamp;
        }

        /// <summary>
        /// In-memory form of the 67-byte record at FRAM_DEVINFO_BASE. The cache keeps one of these
        /// per connection.
        /// </summary>
        [Serializable]
        public class DeviceInfo {
            public bool valid;	//Indicates if data is valid
            public string SerialNumber;	//Device Serial Number
            public string DateOfManufacture;	//Date of Manufacture
            public byte DeviceRev;	//Device revision

            /// <summary>
            /// Empty strings and revision 0 stand for a record that has not been parsed.
            /// </summary>
            public DeviceInfo() {
                valid = false;
                SerialNumber = "";
                DateOfManufacture = "";
                DeviceRev = 0x00;
            }

            public override string ToString() {
                string ret = "";

                ret += string.Format("valid             = {0}\n", valid);
                ret += string.Format("SerialNumber      = {0}\n", SerialNumber);
                ret += string.Format("DateOfManufacture = {0}\n", DateOfManufacture);
                ret += string.Format("DeviceRev         = {0}\n", DeviceRev);

                return ret;
            }

            public void ParseDeviceInfo(byte[] data) {
                ParseDeviceInfo(data, 0);
            }

            /// <summary>
            /// Record layout, 67 bytes: CRC over 65 bytes, 32-byte serial number, 32-byte date
            /// string, revision byte.
            /// </summary>
            public void ParseDeviceInfo(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if (data.Length - idx - 67 < 0) throw new ttrbase.TTR_Exception("ParseDeviceInfo: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 65);
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    SerialNumber = ttrbase.ExtractString(data, idx + 2, 32);
                    DateOfManufacture = ttrbase.ExtractString(data, idx + 34, 32);
                    DeviceRev = data[idx + 66];

                    valid = true;
                }
            }
        }

        /// <summary>
        /// Whatever is read is cached even when its CRC failed. Later calls then keep returning
        /// that copy with valid false until the cache is flushed.
        /// </summary>
        public DeviceInfo GetDeviceInfo() {
            DeviceInfo dinfo = new DeviceInfo();
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetDeviceInfo: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // A cached copy is returned as the same object, so a caller that modifies it also
            // changes the cache.
            if (DeviceCache.info_ok) return DeviceCache.info;

            //Grab it from the device
            Fram_Read(FRAM_DEVINFO_BASE, 67, ref data);

            //Parse the data
            dinfo.ParseDeviceInfo(data);

            //Store it in cache
            DeviceCache.info = dinfo;

            return dinfo;
        }

        public void SetDeviceInfo(DeviceInfo info) {
            cmdmaker cmdmake = new cmdmaker();

            if (!connected) throw new ttrbase.TTR_Exception("SetDeviceInfo: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Writes a 32-byte serial number, a 32-byte date and the revision byte. With the CRC
            // in front, these land at the offsets ParseDeviceInfo reads: 2, 34 and 66.
            cmdmake.add_string(info.SerialNumber, 32);
            cmdmake.add_string(info.DateOfManufacture, 32);
            cmdmake.add_u8(info.DeviceRev);

            //Flush the cache
            DeviceCache.info_flush();

            //Write out the device info
            byte[] buffer = cmdmake.ToArrayCRC();
            // If the write throws, the cache stays flushed, so the next GetDeviceInfo reads FRAM
            // again instead of returning the unwritten value.
            Fram_Write(FRAM_DEVINFO_BASE, buffer);

            //Place the info into the cache
            DeviceCache.info = info;
        }

        /// <summary>
        /// Serves the identity from the cache when it is marked ok; otherwise it asks the base
        /// class and stores the result.
        /// </summary>
        public override DeviceIdentify Identify() {
            if (!connected) throw new ttrbase.TTR_Exception("Identify: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Grab it from the cache or the device if cache invalid
            if (DeviceCache.id_ok) return DeviceCache.id;

            DeviceIdentify id_info = base.Identify();

            // Stored whatever it contains. Connect flushes the cache before calling this, so the
            // stored identity belongs to the current device.
            DeviceCache.id = id_info;

            return id_info;
        }

        /// <summary>
        /// In-memory form of the 4-byte record at FRAM_DEVCAPS_BASE. It names the accelerometer and
        /// flash parts with the constants below.
        /// </summary>
        [Serializable]
        public class DeviceCaps {
            /// <summary>
            /// Type codes 0 and 1 map to the low-G and high-G tables in AccelRanges and
            /// AccelRangeMaxValue.
            /// </summary>
            public const int ACCELEROMETER_MMA7260 = 0x0;
            public const int ACCELEROMETER_MMA7261 = 0x1;

            public const int FLASH_AT45DB081B = 0x0;

            public bool valid;	//Valid data
            public byte Accelerometer; //Device has an accelerometer and what type
            public byte FlashDevice;	//Device has flash and what kind

            /// <summary>
            /// Accelerometer 0 equals ACCELEROMETER_MMA7260, so even an unparsed DeviceCaps lists
            /// the low-G ranges.
            /// </summary>
            public DeviceCaps() {
                valid = false;
                Accelerometer = 0;
                FlashDevice = 0;
            }

            public override string ToString() {
                string ret = "";
                List<string> ranges;

                ret += string.Format("valid         = {0}\n", valid);
                // No newline is written here, so the ranges can follow on the same line.
                ret += string.Format("Accelerometer = {0} - {1}", Accelerometer, AccelToString());
                ranges = AccelRanges();
                if (ranges.Count > 0) {
                    // The ranges argument has no placeholder in the format string, so only the
                    // literal text is appended; the loop below lists the values.
                    ret += string.Format(" - Ranges = ", ranges);
                    foreach (string s in ranges) {
                        ret += string.Format("{0} ", s);
                    }
                }
                ret += string.Format("\nFlashDevice   = {0} - {1}\n", FlashDevice, FlashToString());

                return ret;
            }

            /// <summary>
            /// Valid ranges are 0 to 3. An unknown accelerometer type gives an empty list, and the
            /// indexing below then throws.
            /// </summary>
            public string AccelRange(int range) {
                if (range < 0 || range > 3) return "Invalid Range";

                // For a high-G part, range 2 gives "6.7".
                return AccelRanges()[range];
            }

            /// <summary>
            /// The G limits are picked by range index and accelerometer type. Any other type
            /// returns 0.
            /// </summary>
            public double AccelRangeMaxValue(int range) {
                // These tables are indexed by range in the same order as the strings in
                // AccelRanges. For example, range 3 is 6.0 for low-G and 10.0 for high-G.
                double[] Low_Accel_G = new double[] { 1.5, 2.0, 4.0, 6.0 };
                double[] High_Accel_G = new double[] { 2.5, 3.3, 6.7, 10.0 };

                if (range < 0 || range > 3) return 0.0;

                switch (Accelerometer) {
                    case ACCELEROMETER_MMA7260:
                        return Low_Accel_G[range];
                    case ACCELEROMETER_MMA7261:
                        return High_Accel_G[range];
                }

                return 0.0;
            }

            /// <summary>
            /// Returns four strings for a known accelerometer type and none for an unknown one. The
            /// list index is the range index.
            /// </summary>
            public List<string> AccelRanges() {
                List<string> ranges = new List<string>();

                switch (Accelerometer) {
                    case ACCELEROMETER_MMA7260:
                        ranges.Add("1.5");
                        ranges.Add("2");
                        ranges.Add("4");
                        ranges.Add("6");
                        break;
                    case ACCELEROMETER_MMA7261:
                        ranges.Add("2.5");
                        ranges.Add("3.3");
                        ranges.Add("6.7");
                        ranges.Add("10");
                        break;
                }

                return ranges;
            }

            /// <summary>
            /// Name of the accelerometer type, or "Unknown" for a code other than 0 or 1.
            /// </summary>
            private string AccelToString() {
                switch (Accelerometer) {
                    case ACCELEROMETER_MMA7260:
                        return "MMA7260 - Low G";
                    case ACCELEROMETER_MMA7261:
                        return "MMA7261 - High G";
                }

                return "Unknown";
            }

            /// <summary>
            /// Only code 0 has a name; every other flash code prints as "Unknown".
            /// </summary>
            private string FlashToString() {
                switch (FlashDevice) {
                    case FLASH_AT45DB081B:
                        return "AT45DB081B - 1MB";
                }

                return "Unknown";
            }

            public void ParseDeviceCaps(byte[] data) {
                ParseDeviceCaps(data, 0);
            }

            /// <summary>
            /// Record layout, 4 bytes: CRC over 2 bytes, accelerometer type, flash type.
            /// </summary>
            public void ParseDeviceCaps(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if (data.Length - idx - 4 < 0) throw new ttrbase.TTR_Exception("ParseDeviceCaps: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 2);
                // The CRC covers the two type bytes only.
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    Accelerometer = data[idx + 2];
                    FlashDevice = data[idx + 3];

                    valid = true;
                }
            }
        }

        /// <summary>
        /// Like GetDeviceInfo, a record whose CRC fails is still cached with valid false.
        /// </summary>
        public DeviceCaps GetDeviceCaps() {
            DeviceCaps dcaps = new DeviceCaps();
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetDeviceCaps: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            if (DeviceCache.caps_ok) return DeviceCache.caps;

            //Grab it from the device
            Fram_Read(FRAM_DEVCAPS_BASE, 0x04, ref data);

            //Parse the data
            dcaps.ParseDeviceCaps(data);

            //Store it in cache
            DeviceCache.caps = dcaps;

            return dcaps;
        }

        public void SetDeviceCaps(DeviceCaps caps) {
            cmdmaker cmdmake = new cmdmaker();

            if (!connected) throw new ttrbase.TTR_Exception("SetDeviceCaps: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // One byte for the accelerometer type and one for the flash type. With the CRC, that
            // makes the 4 bytes GetDeviceCaps reads.
            cmdmake.add_u8(caps.Accelerometer);
            cmdmake.add_u8(caps.FlashDevice);

            //Flush the cache
            DeviceCache.caps_flush();

            //Write out the device caps
            byte[] buffer = cmdmake.ToArrayCRC();
            // If this throws, the cache stays flushed and the next GetDeviceCaps reads FRAM again.
            Fram_Write(FRAM_DEVCAPS_BASE, buffer);

            //Place the caps into the cache
            DeviceCache.caps = caps;
        }

        public bool Fram_Protect(bool protect) {

            if (!connected) throw new ttrbase.TTR_Exception("Fram_Protect: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // 0x84 is written to the FRAM status register to protect and 0x00 to unprotect. The
            // register is read back to confirm, and a mismatch returns false instead of throwing.
            if (protect) {
                Fram_Write_SR(0x84);
                if (Fram_Read_SR() != 0x84) {
                    return false;
                }
            }
            else {
                Fram_Write_SR(0x00);
                if (Fram_Read_SR() != 0x00) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// In-memory form of the 348-byte config record at FRAM_CONFIG_BASE. ParseDeviceConfig and
        /// SetDeviceConfig both follow its field order.
        /// </summary>
        [Serializable]
        public class DeviceConfig {
            public bool valid;	//Indicates if data is valid

            /// <summary>
            /// The Download methods each require one of these modes: raw, epoch, average or tilt.
            /// MODE_NONE is the default.
            /// </summary>
            public const Byte MODE_NONE = 0x0;
            public const Byte MODE_RAW = 0x1;
            public const Byte MODE_EPOCH = 0x2;
            public const Byte MODE_AVERAGE = 0x3;
            public const Byte MODE_TILT = 0x4;

            /// <summary>
            /// Sent as a single byte at offset 320 of the record.
            /// </summary>
            public byte Mode; //Device Mode
            public byte AccelRange; //Device Acceleration Range

            /// <summary>
            /// DownloadDataPages starts reading flash from this page.
            /// </summary>
            public UInt16 StartPage; //The page to start recording at 

            /// <summary>
            /// The Download methods stamp records relative to this time.
            /// </summary>
            public DateTime InitTime; //Time to be use as start time 
            public string Notes; //Notes of all types 
            public AlertFlags AlertEnable; //Alert register with max and mins 
            public double X_Max, X_Min, X_Mean; //X axis Max Min and Average 
            public double Y_Max, Y_Min, Y_Mean; //Y axis Max Min and Average 
            public double Z_Max, Z_Min, Z_Mean; //Z axis Max Min and Average 
            public double VM_Max, VM_Mean; //Vector Max and Average 
            public double Temp_Low, Temp_High; //Temperature Thresholds 

            /// <summary>
            /// Fixed-point filter words stored as signed 16-bit values. SetFilters fills them from
            /// cutoff frequencies.
            /// </summary>
            public int FilterHPAlpha, FilterHPBeta, FilterHPGamma; //HP Parameters 

            public Orientation Ort;	//Orientation to trigger at 
            /// <summary>
            /// Seconds between records. Stored in hundredths, so only 0 to 655.35 s fits.
            /// </summary>
            public double Epoch; //Epoch time - time between each record 

            public bool RemoteStart; //Flag to wait for RST? or SWSTART? before start 
            public uint DelayStart; //Delay after RST? or SWSTART? before start 

            public int FilterLPAlpha, FilterLPBeta, FilterLPGamma; //LP Parameters 
            public bool StoreEnable, FilterLPEnable, ABSEnable; //Store, LowPassFilter and ABS enable 
            /// <summary>
            /// Default is all three axes. SetDeviceConfig refuses a mask with no axes.
            /// </summary>
            public AxisEnable AxisMask;	//Which axes to sample

            public DeviceConfig() {
                valid = false;

                X_Max = 0.0;
                X_Min = 0.0;
                X_Mean = 0.0;
                Y_Max = 0.0;
                Y_Min = 0.0;
                Y_Mean = 0.0;
                Z_Max = 0.0;
                Z_Min = 0.0;
                Z_Mean = 0.0;
                VM_Max = 0.0;
                VM_Mean = 0.0;
                Temp_Low = 0.0;
                Temp_High = 0.0;
                Notes = "";
                AlertEnable = new AlertFlags();
                // Written later as text to the second, so any fraction of a second here is lost by
                // the round trip.
                InitTime = DateTime.UtcNow;
                Mode = MODE_NONE;
                StartPage = 0;
                // One record per second unless the caller changes it.
                Epoch = 1.0;
                RemoteStart = false;
                DelayStart = 0;
                AccelRange = 0x00;
                FilterLPAlpha = 0x0000;
                FilterLPBeta = 0x0000;
                FilterLPGamma = 0x0000;
                FilterHPAlpha = 0x0000;
                FilterHPBeta = 0x0000;
                FilterHPGamma = 0x0000;
                // Storing is on by default, while the low-pass filter and ABS start off.
                StoreEnable = true;
                FilterLPEnable = false;
                ABSEnable = false;
                AxisMask = new AxisEnable();
                Ort = new Orientation();

                // Every new config starts with coefficients for a 0.5 Hz high-pass and a 40 Hz
                // low-pass.
                SetFilters(0.5, 40.0);
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("valid          = {0}\n", valid);
                ret += String.Format("X_Max          = {0:0.00}\n", X_Max);
                ret += String.Format("X_Min          = {0:0.00}\n", X_Min);
                ret += String.Format("X_Mean         = {0:0.00}\n", X_Mean);
                ret += String.Format("Y_Max          = {0:0.00}\n", Y_Max);
                ret += String.Format("Y_Min          = {0:0.00}\n", Y_Min);
                ret += String.Format("Y_Mean         = {0:0.00}\n", Y_Mean);
                ret += String.Format("Z_Max          = {0:0.00}\n", Z_Max);
                ret += String.Format("Z_Min          = {0:0.00}\n", Z_Min);
                ret += String.Format("Z_Mean         = {0:0.00}\n", Z_Mean);
                ret += String.Format("VM_Max         = {0:0.00}\n", VM_Max);
                ret += String.Format("VM_Mean        = {0:0.00}\n", VM_Mean);
                ret += String.Format("Temp_Low       = {0:0.00}\n", Temp_Low);
                ret += String.Format("Temp_High      = {0:0.00}\n", Temp_High);
                ret += String.Format("Notes          = {0}\n", Notes);
                ret += AlertEnable.ToString();
                // Uses the same "MM/dd/yyyy HH:mm:ss" pattern that cmdmaker.add_datetime writes.
                ret += String.Format("InitTime       = {0}\n", InitTime.ToString("MM/dd/yyyy HH:mm:ss"));
                ret += String.Format("Mode           = {0} - {1}\n", Mode, ModeString());
                ret += String.Format("StartPage      = {0}\n", StartPage);
                ret += String.Format("Epoch          = {0:0.00}\n", Epoch);
                ret += String.Format("RemoteStart    = {0}\n", RemoteStart);
                ret += String.Format("DelayStart     = {0}\n", DelayStart);
                ret += String.Format("AccelRange     = {0}\n", AccelRange);
                ret += String.Format("FilterLPAlpha  = {0}\n", FilterLPAlpha);
                ret += String.Format("FilterLPBeta   = {0}\n", FilterLPBeta);
                ret += String.Format("FilterLPGamma  = {0}\n", FilterLPGamma);
                ret += String.Format("FilterHPAlpha  = {0}\n", FilterHPAlpha);
                ret += String.Format("FilterHPBeta   = {0}\n", FilterHPBeta);
                ret += String.Format("FilterHPGamma  = {0}\n", FilterHPGamma);
                ret += String.Format("StoreEnable    = {0}\n", StoreEnable);
                ret += String.Format("FilterLPEnable = {0}\n", FilterLPEnable);
                ret += String.Format("ABSEnable      = {0}\n", ABSEnable);
                ret += AxisMask.ToString();
                ret += Ort.ToString();

                return ret;
            }

            /// <summary>
            /// Text for the mode byte; unknown codes print as "Invalid".
            /// </summary>
            private string ModeString() {
                switch (Mode) {
                    case MODE_NONE:
                        return "None";
                    case MODE_RAW:
                        return "Raw Samples";
                    case MODE_EPOCH:
                        return "Epoch";
                    case MODE_AVERAGE:
                        return "Average";
                    case MODE_TILT:
                        return "Tilt";
                    default:
                        return "Invalid";
                }
            }

            /// <summary>
            /// Must produce exactly the same numbers as SensorDevice.SetFilters, except that it
            /// stores them in this object instead of sending them to the device.
            /// </summary>
            public void SetFilters(double fc_hp, double fc_lp) {
                const double abs_fscale = 512.0;
                const double abs_fsamp = 100;
                double sqrt2 = Math.Sqrt(2);

                double wc = 0.0;
                double alpha = 0.0;
                double beta = 0.0;
                double gamma = 0.0;
                int fa = 0;
                int fb = 0;
                int fg = 0;

                //Low Pass Filter

                //Calculate the filter
                wc = 2 * Math.PI * fc_lp / abs_fsamp;
                alpha = 0.5 * ((1 - 0.5 * sqrt2 * Math.Sin(wc)) / (1 + 0.5 * sqrt2 * Math.Sin(wc)));
                beta = (0.5 + alpha) * Math.Cos(wc);
                gamma = (0.5 + alpha - beta) / 4;

                // With the defaults (0.5, 40), this produces 164, 106 and -293 for the low-pass
                // filter.
                fa = (int)Math.Round(gamma * abs_fscale);
                fb = (int)Math.Round(alpha * abs_fscale);
                fg = (int)Math.Round(beta * abs_fscale);

                //Set the filter parameters
                FilterLPAlpha = fa;
                // The rounded gamma is stored in the Alpha field, in the same order that
                // SensorDevice.SetFilters passes to SetFilterLP.
                FilterLPBeta = fb;
                FilterLPGamma = fg;

                //High Pass Filter

                //Calculate the filter
                wc = 2 * Math.PI * fc_hp / abs_fsamp;
                alpha = 0.5 * ((1 - 0.5 * sqrt2 * Math.Sin(wc)) / (1 + 0.5 * sqrt2 * Math.Sin(wc)));
                beta = (0.5 + alpha) * Math.Cos(wc);
                gamma = (0.5 + alpha + beta) / 4;

                fa = (int)Math.Round(gamma * abs_fscale);
                fb = (int)Math.Round(alpha * abs_fscale);
                fg = (int)Math.Round(beta * abs_fscale);

                //Set the filter parameters
                FilterHPAlpha = fa;
                // For a 0.5 Hz high-pass, the fields hold 250, 245 and 501.
                FilterHPBeta = fb;
                FilterHPGamma = fg;
            }

            public void ParseDeviceConfig(byte[] data) {
                ParseDeviceConfig(data, 0);
            }

            /// <summary>
            /// Record layout, 348 bytes: CRC over 346 bytes; eleven axis thresholds in hundredths
            /// from offset 2; temperatures in 1/128 degree units at 24 and 26; alerts at 28;
            /// 256-byte notes at 32; 32-byte init time at 288; the mode block from 320; axis mask
            /// at 346 and orientation at 347. SetDeviceConfig must write the fields in this exact
            /// order.
            /// </summary>
            public void ParseDeviceConfig(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if (data.Length - idx - 348 < 0) throw new ttrbase.TTR_Exception("ParseDeviceConfig: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 346);
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    X_Max = ttrbase.ExtractU16(data, idx + 2) / 100.0;
                    // Thresholds are unsigned hundredths, so a stored 150 becomes 1.50 and
                    // negative values cannot come from this field.
                    X_Min = ttrbase.ExtractU16(data, idx + 4) / 100.0;
                    X_Mean = ttrbase.ExtractU16(data, idx + 6) / 100.0;
                    Y_Max = ttrbase.ExtractU16(data, idx + 8) / 100.0;
                    Y_Min = ttrbase.ExtractU16(data, idx + 10) / 100.0;
                    Y_Mean = ttrbase.ExtractU16(data, idx + 12) / 100.0;
                    Z_Max = ttrbase.ExtractU16(data, idx + 14) / 100.0;
                    Z_Min = ttrbase.ExtractU16(data, idx + 16) / 100.0;
                    Z_Mean = ttrbase.ExtractU16(data, idx + 18) / 100.0;
                    VM_Max = ttrbase.ExtractU16(data, idx + 20) / 100.0;
                    VM_Mean = ttrbase.ExtractU16(data, idx + 22) / 100.0;
                    // ConvertTemperature divides by 128, so a stored -640 gives -5.0 degrees.
                    Temp_Low = ConvertTemperature(ttrbase.ExtractS16(data, idx + 24));
                    Temp_High = ConvertTemperature(ttrbase.ExtractS16(data, idx + 26));
                    // Alert enable bits use the AlertFlags layout.
                    AlertEnable.Alerts = ttrbase.ExtractU32(data, idx + 28);
                    // Notes fill a fixed 256-byte field that ends where the date begins, at 288.
                    Notes = ttrbase.ExtractString(data, idx + 32, 256);
                    // If the date string cannot be parsed, the whole config is treated as invalid
                    // even though its CRC matched. Fields assigned before this point stay
                    // overwritten.
                    if (!ttrbase.ExtractDateTime(data, idx + 288, 32, out InitTime)) {
                        valid = false;
                        return;
                    }
                    // The mode block begins here and is 26 bytes long, ending at 346.
                    Mode = data[idx + 320];
                    // Field offsets within the mode block: start page at +1, epoch at +3, remote
                    // start at +5, delay at +6, range at +10, six filter words from +11, and three
                    // enables at +23 to +25.
                    StartPage = ttrbase.ExtractU16(data, idx + (320 + 1));
                    // Stored in hundredths, so 100 becomes 1.00 s.
                    Epoch = ttrbase.ExtractU16(data, idx + (320 + 3)) / 100.0;
                    RemoteStart = data[idx + (320 + 5)] == 0 ? false : true;
                    DelayStart = ttrbase.ExtractU32(data, idx + (320 + 6));
                    AccelRange = data[idx + (320 + 10)];
                    // Read as signed, so the negative coefficients produced by SetFilters come
                    // back negative.
                    FilterLPAlpha = ttrbase.ExtractS16(data, idx + (320 + 11));
                    FilterLPBeta = ttrbase.ExtractS16(data, idx + (320 + 13));
                    FilterLPGamma = ttrbase.ExtractS16(data, idx + (320 + 15));
                    FilterHPAlpha = ttrbase.ExtractS16(data, idx + (320 + 17));
                    FilterHPBeta = ttrbase.ExtractS16(data, idx + (320 + 19));
                    FilterHPGamma = ttrbase.ExtractS16(data, idx + (320 + 21));
                    // Each enable byte is true for any nonzero value.
                    StoreEnable = data[idx + (320 + 23)] == 0 ? false : true;
                    FilterLPEnable = data[idx + (320 + 24)] == 0 ? false : true;
                    ABSEnable = data[idx + (320 + 25)] == 0 ? false : true;
                    // The axis mask is the second-to-last byte and the orientation is the last,
                    // both outside the mode block.
                    AxisMask.Axis = data[idx + 346];
                    Ort.Ort = data[idx + 347];

                    valid = true;
                }
            }
        }

        /// <summary>
        /// 0x015C is 348 bytes, which Fram_Read fetches as a 264-byte chunk and an 84-byte chunk. A
        /// record whose CRC fails is still cached.
        /// </summary>
        public DeviceConfig GetDeviceConfig() {
            DeviceConfig config = new DeviceConfig();
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetDeviceConfig: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Returns the cached object itself, so changes a caller makes show up in later calls.
            if (DeviceCache.config_ok) return DeviceCache.config;

            //Grab it from the device
            Fram_Read(FRAM_CONFIG_BASE, 0x015C, ref data);

            //Parse the data
            config.ParseDeviceConfig(data);

            //Store it in cache
            DeviceCache.config = config;

            // valid is false here when either the CRC or the date failed.
            return config;
        }

        /// <summary>
        /// Writes fields in the order of ParseDeviceConfig's offsets. The 346 payload bytes plus
        /// the CRC make the 348 bytes GetDeviceConfig reads.
        /// </summary>
        public void SetDeviceConfig(DeviceConfig config) {
            cmdmaker cmdmake = new cmdmaker();
            byte[] buffer;

            if (!connected) throw new ttrbase.TTR_Exception("SetConfig: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // A mask with no axes is refused. Tilt parsing divides page space by the axis count,
            // and the per-page count lookup has no entry for zero axes.
            if (config.AxisMask.AxisCount < 1) throw new ttrbase.TTR_Exception("SetConfig: invalid axis count", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

            // Values are stored as UInt16 hundredths. A value above 655.35 or below zero does not
            // fit, and the cast result is not checked.
            cmdmake.add_u16((UInt16)Math.Round((config.X_Max * 100.0)));
            // For example, 1.5 G is stored as 150.
            cmdmake.add_u16((UInt16)Math.Round((config.X_Min * 100.0)));
            cmdmake.add_u16((UInt16)Math.Round((config.X_Mean * 100.0)));

            cmdmake.add_u16((UInt16)Math.Round((config.Y_Max * 100.0)));
            cmdmake.add_u16((UInt16)Math.Round((config.Y_Min * 100.0)));
            cmdmake.add_u16((UInt16)Math.Round((config.Y_Mean * 100.0)));

            cmdmake.add_u16((UInt16)Math.Round((config.Z_Max * 100.0)));
            cmdmake.add_u16((UInt16)Math.Round((config.Z_Min * 100.0)));
            cmdmake.add_u16((UInt16)Math.Round((config.Z_Mean * 100.0)));

            cmdmake.add_u16((UInt16)Math.Round((config.VM_Max * 100.0)));
            cmdmake.add_u16((UInt16)Math.Round((config.VM_Mean * 100.0)));

            // Clamped to -55 to 150 and scaled by 128, the inverse of ConvertTemperature. For
            // example, 25.0 is stored as 3200.
            cmdmake.add_s16(ConvertTemperatureS16(config.Temp_Low));
            cmdmake.add_s16(ConvertTemperatureS16(config.Temp_High));

            // All 32 alert bits are written, including any outside the defined alerts.
            cmdmake.add_u32(config.AlertEnable.Alerts);

            // Exactly 256 bytes, ASCII, zero-padded or cut, so the offset of the date stays fixed.
            cmdmake.add_string(config.Notes, 256);

            // 19 characters of date text padded to 32 bytes.
            cmdmake.add_datetime(config.InitTime, 32);

            cmdmake.add_u8(config.Mode);

            // StartPage is already 16 bits, so no cast is needed here.
            cmdmake.add_u16(config.StartPage);

            // An epoch of 2.5 s is stored as 250.
            cmdmake.add_u16((UInt16)Math.Round((config.Epoch * 100.0)));

            cmdmake.add_u8(config.RemoteStart ? (byte)1 : (byte)0);
            cmdmake.add_u32(config.DelayStart);

            // The range byte is stored without checking it against 0 to 3.
            cmdmake.add_u8(config.AccelRange);

            // Each cast keeps the low 16 bits of the coefficient.
            cmdmake.add_s16((Int16)config.FilterLPAlpha);
            cmdmake.add_s16((Int16)config.FilterLPBeta);
            cmdmake.add_s16((Int16)config.FilterLPGamma);
            cmdmake.add_s16((Int16)config.FilterHPAlpha);
            cmdmake.add_s16((Int16)config.FilterHPBeta);
            cmdmake.add_s16((Int16)config.FilterHPGamma);
            // Flags become 1 or 0. The parser treats any nonzero byte as true.
            cmdmake.add_u8(config.StoreEnable ? (byte)1 : (byte)0);
            cmdmake.add_u8(config.FilterLPEnable ? (byte)1 : (byte)0);
            cmdmake.add_u8(config.ABSEnable ? (byte)1 : (byte)0);

            cmdmake.add_u8(config.AxisMask.Axis);
            cmdmake.add_u8(config.Ort.Ort);

            //Flush the cache
            DeviceCache.config_flush();

            //Write out the config
            buffer = cmdmake.ToArrayCRC();
            Fram_Write(FRAM_CONFIG_BASE, buffer);

            //Clear out the time stamp
            buffer = new byte[6];
            // Six zero bytes cover the CRC and the seconds-from-init field of the timestamp
            // record, leaving the last two bytes as they were.
            Fram_Write(FRAM_TIMESTAMP_BASE, buffer);

            //Place the config into the cache
            DeviceCache.config = config;
        }

        /// <summary>
        /// When GetScratchPad fails its CRC check, this passes an empty array and a length of 0.
        /// </summary>
        public string GetScratchPadString() {
            byte[] data = GetScratchPad();

            return ttrbase.ExtractString(data, 0, data.Length);
        }

        /// <summary>
        /// The 1024 bytes arrive in chunks of 264, 264, 264 and 232.
        /// </summary>
        public byte[] GetScratchPad() {
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetScratchPad: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Grab it from the device
            Fram_Read(FRAM_SCRATCH_BASE, 1024, ref data);

            // Layout: a 2-byte CRC followed by 1022 bytes of payload. If the CRC fails, an empty
            // array is returned.
            if (ttrbase.ExtractU16(data, 0) == computecrc16(data, 2)) {
                //Move the data out of the way of the CRC		
                Array.Copy(data, 2, data, 0, 1022);
                // Array.Copy handles the overlap within one array, so the two-byte shift left
                // happens in place. The resize then drops the last two bytes.
                Array.Resize<byte>(ref data, 1022);

                return data;
            }

            // A failed CRC gives an empty array, not an exception.
            return new byte[0];
        }

        /// <summary>
        /// Long strings are cut to 1022 bytes by the byte overload. Shorter ones are padded with
        /// zeros before the CRC is computed.
        /// </summary>
        public void SetScratchPad(string data) {
            cmdmaker cmdmake = new cmdmaker();

            // The string is encoded as ASCII at its own length, so characters outside ASCII are
            // replaced by the encoder. SetScratchPad then truncates the result to 1022 bytes.
            cmdmake.add_string(data, data.Length);

            // ToArray adds no CRC; the byte overload adds its own in front.
            SetScratchPad(cmdmake.ToArray());
        }

        public void SetScratchPad(byte[] data) {
            // Always writes the full 1024 bytes, whatever the payload length.
            byte[] buffer = new byte[1024];
            UInt16 crc;

            if (!connected) throw new ttrbase.TTR_Exception("SetScratchPad: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Clear out the Scratch Pad Buffer
            Array.Clear(buffer, 0, 1024);

            //Store the data in the buffer with padding between CRC and data
            Array.Copy(data, 0, buffer, 2, Math.Min(data.Length, 1022));

            //Compute CRC
            crc = computecrc16(buffer, 2);

            //Add in the CRC
            buffer[0] = (byte)((crc >> 8) & 0xFF);
            // Stored high byte first, the same order that cmdmaker.ToArrayCRC uses.
            buffer[1] = (byte)((crc >> 0) & 0xFF);

            //Write it out
            Fram_Write(FRAM_SCRATCH_BASE, buffer);
        }

        /// <summary>
        /// Writes 1022 zero bytes with a matching CRC, so GetScratchPad afterwards returns 1022
        /// zeros rather than an empty array.
        /// </summary>
        public void EraseScratchPad() {
            byte[] data = new byte[1022];

            Array.Clear(data, 0, 1022);

            SetScratchPad(data);
        }

        //Functions
        public static UInt16 computecrc16(byte[] data, int start) {
            // A start equal to data.Length gives a count of 0, and the loop does not run.
            return computecrc16(data, start, (data.Length - start));
        }

        /// <summary>
        /// A table-driven CRC-16 that processes each byte one nibble at a time, low nibble first,
        /// starting from 0. Both the device and cmdmaker.ToArrayCRC must use this exact algorithm
        /// for records to verify.
        /// </summary>
        public static UInt16 computecrc16(byte[] data, int start, int count) {
            UInt16 ret_crc = 0;
            int table;
            int i;

            //Compute CRC
            for (i = start; i < (start + count); i++) {
                // Low nibble step: look up the entry for the CRC's low nibble, shift right by 4,
                // then XOR in that entry and the entry for the data byte's low nibble.
                table = crc16_table[(ret_crc & 0xF)];
                ret_crc >>= 4;
                ret_crc ^= (UInt16)(table ^ crc16_table[(data[i] & 0xF)]);

                // Same step for the high nibble of the data byte.
                table = crc16_table[(ret_crc & 0xF)];
                ret_crc >>= 4;
                ret_crc ^= (UInt16)(table ^ crc16_table[((data[i] >> 4) & 0xF)]);
            }

            // The result is not inverted or XORed afterwards, so the initial 0 and the table alone
            // decide the value.
            return ret_crc;
        }

        /// <summary>
        /// The device reports temperature in 1/128 degree units. For example, a raw value of 3200
        /// is 25.0 degrees.
        /// </summary>
        internal static double ConvertTemperature(Int16 temp) {
            return temp / 128.0;
        }

        /// <summary>
        /// Clamped to the range -55 to 150 degrees before scaling by 128. 150 × 128 = 19200, which
        /// fits in a short.
        /// </summary>
        internal static short ConvertTemperatureS16(double temp) {
            //Clip the temperature
            if (temp > 150.0) temp = 150.0;
            // For example, 25.3 scales to 3238.4, which rounds to 3238.
            if (temp < -55.0) temp = -55.0;

            return (short)Math.Round(temp * 128.0);
        }

        /// <summary>
        /// Discards the raw reading and returns degrees only.
        /// </summary>
        public double GetTemperature() {
            Int16 temp = 0;
            return GetTemperature(ref temp);
        }

        public double GetTemperature(ref Int16 RawTemp) {
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetTemperature: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_TEMP, new byte[0], ref resp);

            hexprint(2, "Get_Temperature", resp);

            if (resp.Length != 2) throw new ttrbase.TTR_Exception("Get_Temperature: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // The raw value is handed back through the ref argument before conversion, so callers
            // can log the exact device value.
            RawTemp = ttrbase.ExtractS16(resp, 0);

            return ConvertTemperature(RawTemp);
        }

        /// <summary>
        /// Sends 1 to sleep and 0 to wake. It returns true for any nonzero reply byte.
        /// </summary>
        public bool SetAccelSleep(bool Sleep) {
            byte[] cmd = new byte[1];
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("SetAccelSleep: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = Sleep ? (byte)1 : (byte)0;

            ExecuteFunction(CMD_ACCELSLEEP, cmd, ref resp);

            hexprint(2, "SetAccelSleep", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("SetAccelSleep: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            return resp[0] == 0 ? false : true;
        }

        /// <summary>
        /// Holds the per-record CRC flags from the check-CRC command: calibration, info, caps,
        /// config, timestamp, both track records and the password.
        /// </summary>
        public class DeviceCRC {
            public bool cal_crc;
            public bool devinfo_crc;
            public bool devcaps_crc;
            public bool config_crc;
            public bool timestamp_crc;
            public bool trackinfo1_crc;
            public bool trackinfo2_crc;
            public bool password_crc;

            /// <summary>
            /// All false until a reply is parsed.
            /// </summary>
            public DeviceCRC() {
                cal_crc = false;
                devinfo_crc = false;
                devcaps_crc = false;
                config_crc = false;
                timestamp_crc = false;
                trackinfo1_crc = false;
                trackinfo2_crc = false;
                password_crc = false;
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("cal_crc        = {0}\n", cal_crc);
                ret += String.Format("devinfo_crc    = {0}\n", devinfo_crc);
                ret += String.Format("devcaps_crc    = {0}\n", devcaps_crc);
                ret += String.Format("config_crc     = {0}\n", config_crc);
                ret += String.Format("timestamp_crc  = {0}\n", timestamp_crc);
                ret += String.Format("trackinfo1_crc = {0}\n", trackinfo1_crc);
                ret += String.Format("trackinfo2_crc = {0}\n", trackinfo2_crc);
                ret += String.Format("password_crc   = {0}\n", password_crc);

                return ret;
            }

            public void ParseDeviceCRC(byte[] data) {
                ParseDeviceCRC(data, 0);
            }

            /// <summary>
            /// Reads eight flag bytes; the reply must have at least eight from idx.
            /// </summary>
            public void ParseDeviceCRC(byte[] data, int idx) {
                //Verify length
                if (data.Length - idx - 8 < 0) throw new ttrbase.TTR_Exception("ParseDeviceStatus: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                // Byte order on the wire is cal, devinfo, config, timestamp, trackinfo1,
                // trackinfo2, password, devcaps. This differs from the field declaration order
                // above.
                cal_crc = ttrbase.ExtractBoolU8(data, idx + 0);
                devinfo_crc = ttrbase.ExtractBoolU8(data, idx + 1);
                config_crc = ttrbase.ExtractBoolU8(data, idx + 2);
                timestamp_crc = ttrbase.ExtractBoolU8(data, idx + 3);
                trackinfo1_crc = ttrbase.ExtractBoolU8(data, idx + 4);
                trackinfo2_crc = ttrbase.ExtractBoolU8(data, idx + 5);
                password_crc = ttrbase.ExtractBoolU8(data, idx + 6);
                devcaps_crc = ttrbase.ExtractBoolU8(data, idx + 7);
            }
        }

        /// <summary>
        /// The exact 8-byte check guarantees ParseDeviceCRC's length check passes.
        /// </summary>
        public DeviceCRC CheckCRC() {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            DeviceCRC devcrc = new DeviceCRC();

            if (!connected) throw new ttrbase.TTR_Exception("CheckCRC: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_CHECKCRC, cmd, ref resp);

            hexprint(2, "CheckCRC", resp);

            if (resp.Length != 8) throw new ttrbase.TTR_Exception("CheckCRC: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            devcrc.ParseDeviceCRC(resp);

            return devcrc;
        }

        public int GetADC(ref int X, ref int Y, ref int Z, ref int B, ref int miss,
          ref int count, ref int head, ref int tail) {
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetADC: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_ADC, new byte[0], ref resp);

            hexprint(2, "GetADC", resp);

            if (resp.Length != 17) throw new ttrbase.TTR_Exception("GetADC: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // A leading 1 means a reading is present. Otherwise 0 is returned and the ref
            // arguments are left unchanged.
            if (resp[0] == 1) {
                // Eight 16-bit fields follow the flag at offsets 1, 3 and so on up to 15, filling
                // the 17-byte reply.
                X = ttrbase.ExtractU16(resp, 1);
                Y = ttrbase.ExtractU16(resp, 3);
                Z = ttrbase.ExtractU16(resp, 5);
                B = ttrbase.ExtractU16(resp, 7);
                miss = ttrbase.ExtractU16(resp, 9);
                count = ttrbase.ExtractU16(resp, 11);
                head = ttrbase.ExtractU16(resp, 13);
                tail = ttrbase.ExtractU16(resp, 15);
                return 1;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Passes throwaway VM and orientation holders to the full overload.
        /// </summary>
        public int GetSamples(ref int[] X, ref int[] Y, ref int[] Z) {
			byte Ort = 0;
			int[] VM = new int[0];
			return GetSamples(ref X, ref Y, ref Z, ref VM, ref Ort);
		}

        /// <summary>
        /// Passes a throwaway orientation holder.
        /// </summary>
        public int GetSamples(ref int[] X, ref int[] Y, ref int[] Z, 
			ref int[] VM) {
			byte Ort = 0;
			return GetSamples(ref X, ref Y, ref Z, ref VM, ref Ort);
		}

        public int GetSamples(ref int[] X, ref int[] Y, ref int[] Z, 
			ref int[] VM, ref byte Ort) {
            // Sends all three flags as 0.
            return GetSamples(0, 0, 0, ref X, ref Y, ref Z, ref VM, ref Ort);
        }

        public int GetSamples(int lp, int hp, int g, ref int[] X, ref int[] Y, ref int[] Z, 
			ref int[] VM, ref byte Ort) {
            byte[] data = new byte[3];
            byte[] resp = new byte[0];
            int num = 0;

            if (!connected) throw new ttrbase.TTR_Exception("GetSamples: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Any nonzero argument becomes flag 1, so 5 and 1 send the same byte.
            data[0] = (byte)(lp == 0 ? 0x00 : 0x01);
            data[1] = (byte)(hp == 0 ? 0x00 : 0x01);
            data[2] = (byte)(g == 0 ? 0x00 : 0x01);

            ExecuteFunction(CMD_SAMPLES, data, ref resp);

            hexprint(2, "GetSamples", resp);

            if (resp.Length < 3) throw new ttrbase.TTR_Exception("GetSamples: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // One byte, so at most 255 samples, or a 2043-byte reply.
            num = resp[0];
			Ort = resp[1];

            // Each sample takes 8 bytes after a 3-byte header. The count comes from byte 0 and the
            // orientation from byte 1. X, Y and Z are shifted by the offset 16348, while VM is
            // used as is.
            if (resp.Length != ((num * 8) + 3)) throw new ttrbase.TTR_Exception("GetSamples: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // When num is 0, the caller's arrays are left unchanged and 0 is returned.
            if (num > 0) {
                X = new int[num];
                Y = new int[num];
                Z = new int[num];
                VM = new int[num];
                for (int i = 0; i < num; i++) {
                    // A raw 17348 gives 1000, and a raw 16348 gives 0.
                    X[i] = ttrbase.ExtractU16(resp, (i * 8) + 3) - 16348;
                    Y[i] = ttrbase.ExtractU16(resp, (i * 8) + 5) - 16348;
                    Z[i] = ttrbase.ExtractU16(resp, (i * 8) + 7) - 16348;
                    // VM is taken as the raw unsigned value, with no offset.
                    VM[i] = ttrbase.ExtractU16(resp, (i * 8) + 9);
                }
                return 1;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Same reply layout as GetSamples, but all four values per sample have the 16348 offset
        /// removed.
        /// </summary>
        public int FilterTest(ref int[] NF, ref int[] HP, ref int[] LP, ref int[] HLP) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            int num = 0;

            if (!connected) throw new ttrbase.TTR_Exception("FilterTest: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_FILTERTEST, cmd, ref resp);

            hexprint(2, "FilterTest", resp);

            if (resp.Length < 3) throw new ttrbase.TTR_Exception("FilterTest: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            num = resp[0];

            // A reply of num·8 + 3 bytes; for example, 10 samples need 83 bytes.
            if (resp.Length != ((num * 8) + 3)) throw new ttrbase.TTR_Exception("FilterTest: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            if (num > 0) {
                NF = new int[num];
                HP = new int[num];
                LP = new int[num];
                HLP = new int[num];
                for (int i = 0; i < num; i++) {
                    NF[i] = ttrbase.ExtractU16(resp, (i * 8) + 3) - 16348;
                    HP[i] = ttrbase.ExtractU16(resp, (i * 8) + 5) - 16348;
                    LP[i] = ttrbase.ExtractU16(resp, (i * 8) + 7) - 16348;
                    HLP[i] = ttrbase.ExtractU16(resp, (i * 8) + 9) - 16348;
                }
                return 1;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Calibration record: 24 tables of 100 signed values, Offset and Slope for each axis in
        /// four range sets. Table index i stands for temperature i−20.
        /// </summary>
        [Serializable]
        public class DeviceCal {
            /// <summary>
            /// Two calibration types; CalTypeString shows any other code as "Invalid".
            /// </summary>
            public const byte CALTYPE_ROOMTEMP = 0x0;
            public const byte CALTYPE_TEMPCOMP = 0x1;

            public bool valid;	//bool to determine data is valid
            public Int16 Temperature;
            /// <summary>
            /// Carried as an unsigned 16-bit value in the record.
            /// </summary>
            public UInt16 LowBatThreshold; //Low battery threshold 
            public Int16[] OffsetX1; //Low range X axis calibration coefficients 
            public Int16[] SlopeX1; //Low range X axis calibration coefficients 
            public Int16[] OffsetY1; //Low range Y axis calibration coefficients 
            public Int16[] SlopeY1; //Low range Y axis calibration coefficients 
            public Int16[] OffsetZ1; //Low range Z axis calibration coefficients 
            public Int16[] SlopeZ1; //Low range Z axis calibration coefficients 
            public Int16[] OffsetX2; //Medium range X axis calibration coefficients 
            public Int16[] SlopeX2; //Medium range X axis calibration coefficients 
            public Int16[] OffsetY2; //Medium range Y axis calibration coefficients 
            public Int16[] SlopeY2; //Medium range Y axis calibration coefficients 
            public Int16[] OffsetZ2; //Medium range Z axis calibration coefficients 
            public Int16[] SlopeZ2; //Medium range Z axis calibration coefficients 
            public Int16[] OffsetX3; //Medium Hi range X axis calibration coefficients 
            public Int16[] SlopeX3; //Medium Hi range X axis calibration coefficients 
            public Int16[] OffsetY3; //Medium Hi range Y axis calibration coefficients 
            public Int16[] SlopeY3; //Medium Hi range Y axis calibration coefficients 
            public Int16[] OffsetZ3; //Medium Hi range Z axis calibration coefficients 
            public Int16[] SlopeZ3; //Medium Hi range Z axis calibration coefficients 
            public Int16[] OffsetX4; //High range X axis calibration coefficients 
            public Int16[] SlopeX4; //High range X axis calibration coefficients 
            public Int16[] OffsetY4; //High range Y axis calibration coefficients 
            public Int16[] SlopeY4; //High range Y axis calibration coefficients 
            public Int16[] OffsetZ4; //High range Z axis calibration coefficients 
            public Int16[] SlopeZ4; //High range Z axis calibration coefficients 

            public DateTime CalDate; //Calibration date 
            public byte CalType; //Type of calibration 

            /// <summary>
            /// Every table gets exactly 100 entries. CalibrateData clamps its index to the length
            /// of OffsetX1.
            /// </summary>
            public DeviceCal() {
                valid = false;
                Temperature = 0;
                LowBatThreshold = 0;
                OffsetX1 = new Int16[100];
                SlopeX1 = new Int16[100];
                OffsetY1 = new Int16[100];
                SlopeY1 = new Int16[100];
                OffsetZ1 = new Int16[100];
                SlopeZ1 = new Int16[100];
                OffsetX2 = new Int16[100];
                SlopeX2 = new Int16[100];
                OffsetY2 = new Int16[100];
                SlopeY2 = new Int16[100];
                OffsetZ2 = new Int16[100];
                SlopeZ2 = new Int16[100];
                OffsetX3 = new Int16[100];
                SlopeX3 = new Int16[100];
                OffsetY3 = new Int16[100];
                SlopeY3 = new Int16[100];
                OffsetZ3 = new Int16[100];
                SlopeZ3 = new Int16[100];
                OffsetX4 = new Int16[100];
                SlopeX4 = new Int16[100];
                OffsetY4 = new Int16[100];
                SlopeY4 = new Int16[100];
                OffsetZ4 = new Int16[100];
                SlopeZ4 = new Int16[100];
                // CalDate is written to the record as text to the second, like InitTime.
                CalDate = DateTime.UtcNow;
                CalType = CALTYPE_ROOMTEMP;
                // Arrays of a value type already start at zero, so this loop only restates the
                // default.
                for (int i = 0; i < 100; i++) {
                    OffsetX1[i] = 0;
                    SlopeX1[i] = 0;
                    OffsetY1[i] = 0;
                    SlopeY1[i] = 0;
                    OffsetZ1[i] = 0;
                    SlopeZ1[i] = 0;
                    OffsetX2[i] = 0;
                    SlopeX2[i] = 0;
                    OffsetY2[i] = 0;
                    SlopeY2[i] = 0;
                    OffsetZ2[i] = 0;
                    SlopeZ2[i] = 0;
                    OffsetX3[i] = 0;
                    SlopeX3[i] = 0;
                    OffsetY3[i] = 0;
                    SlopeY3[i] = 0;
                    OffsetZ3[i] = 0;
                    SlopeZ3[i] = 0;
                    OffsetX4[i] = 0;
                    SlopeX4[i] = 0;
                    OffsetY4[i] = 0;
                    SlopeY4[i] = 0;
                    OffsetZ4[i] = 0;
                    SlopeZ4[i] = 0;
                }
            }

            /// <summary>
            /// Text for the calibration type, used by ToString.
            /// </summary>
            private string CalTypeString() {
                switch (CalType) {
                    case CALTYPE_ROOMTEMP:
                        return "Room Temperature Only";
                    case CALTYPE_TEMPCOMP:
                        return "Full Tempurature Compensation";
                    default:
                        return "Invalid";
                }
            }

            /// <summary>
            /// Each table is printed as temperature:value, so index 0 prints as -20 and index 99 as
            /// 79.
            /// </summary>
            public override string ToString() {
                string ret = "";

                ret += String.Format("valid           = {0}\n", valid);
                ret += String.Format("Temperature     = {0}\n", Temperature);
                ret += String.Format("LowBatThreshold = {0}\n", LowBatThreshold);
                ret += String.Format("CalDate         = {0}\n", CalDate.ToString("MM/dd/yyyy HH:mm:ss"));
                ret += String.Format("CalType         = {0} - {1}\n", CalType, CalTypeString());
                ret += String.Format("OffsetX1:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetX1[i]);
                ret += String.Format("\nSlopeX1:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeX1[i]);
                ret += String.Format("\nOffsetY1:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetY1[i]);
                ret += String.Format("\nSlopeY1:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeY1[i]);
                ret += String.Format("\nOffsetZ1:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetZ1[i]);
                ret += String.Format("\nSlopeZ1:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeZ1[i]);
                ret += String.Format("\nOffsetX2:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetX2[i]);
                ret += String.Format("\nSlopeX2:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeX2[i]);
                ret += String.Format("\nOffsetY2:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetY2[i]);
                ret += String.Format("\nSlopeY2:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeY2[i]);
                ret += String.Format("\nOffsetZ2:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetZ2[i]);
                ret += String.Format("\nSlopeZ2:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeZ2[i]);
                ret += String.Format("\nOffsetX3:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetX3[i]);
                ret += String.Format("\nSlopeX3:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeX3[i]);
                ret += String.Format("\nOffsetY3:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetY3[i]);
                ret += String.Format("\nSlopeY3:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeY3[i]);
                ret += String.Format("\nOffsetZ3:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetZ3[i]);
                ret += String.Format("\nSlopeZ3:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeZ3[i]);
                ret += String.Format("\nOffsetX4:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetX4[i]);
                ret += String.Format("\nSlopeX4:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeX4[i]);
                ret += String.Format("\nOffsetY4:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetY4[i]);
                ret += String.Format("\nSlopeY4:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeY4[i]);
                ret += String.Format("\nOffsetZ4:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, OffsetZ4[i]);
                ret += String.Format("\nSlopeZ4:\n");
                for (int i = 0; i < 100; i++) ret += String.Format("{0}:{1} ", i - 20, SlopeZ4[i]);
                ret += String.Format("\n");

                return ret;
            }

            public void ParseDeviceCal(byte[] data) {
                ParseDeviceCal(data, 0);
            }

            /// <summary>
            /// Record layout, 4839 bytes: CRC over 4837 bytes, temperature, low-battery threshold,
            /// then 24 tables of 100 signed 16-bit values, each 200 bytes apart from offset 6, a
            /// 32-byte date at 4806 and the cal type at 4838. Index i stands for temperature i−20
            /// degrees, as ToString and CalibrateData both assume.
            /// </summary>
            public void ParseDeviceCal(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if ((data.Length - idx - 4839) < 0) throw new ttrbase.TTR_Exception("ParseDeviceCal: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 4837);
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC

                    Temperature = ttrbase.ExtractS16(data, idx + 2);
                    // The threshold is unsigned, unlike the tables that follow it.
                    LowBatThreshold = ttrbase.ExtractU16(data, idx + 4);

                    for (int i = 0; i < 100; i++) {
                        // Table k starts at 6 + 200·k. For example, SlopeY2 is table 9 and starts
                        // at 1806.
                        OffsetX1[i] = ttrbase.ExtractS16(data, idx + (6 + (i * 2)));
                        SlopeX1[i] = ttrbase.ExtractS16(data, idx + (206 + (i * 2)));
                        OffsetY1[i] = ttrbase.ExtractS16(data, idx + (406 + (i * 2)));
                        SlopeY1[i] = ttrbase.ExtractS16(data, idx + (606 + (i * 2)));
                        OffsetZ1[i] = ttrbase.ExtractS16(data, idx + (806 + (i * 2)));
                        SlopeZ1[i] = ttrbase.ExtractS16(data, idx + (1006 + (i * 2)));
                        OffsetX2[i] = ttrbase.ExtractS16(data, idx + (1206 + (i * 2)));
                        SlopeX2[i] = ttrbase.ExtractS16(data, idx + (1406 + (i * 2)));
                        OffsetY2[i] = ttrbase.ExtractS16(data, idx + (1606 + (i * 2)));
                        SlopeY2[i] = ttrbase.ExtractS16(data, idx + (1806 + (i * 2)));
                        OffsetZ2[i] = ttrbase.ExtractS16(data, idx + (2006 + (i * 2)));
                        SlopeZ2[i] = ttrbase.ExtractS16(data, idx + (2206 + (i * 2)));
                        OffsetX3[i] = ttrbase.ExtractS16(data, idx + (2406 + (i * 2)));
                        SlopeX3[i] = ttrbase.ExtractS16(data, idx + (2606 + (i * 2)));
                        OffsetY3[i] = ttrbase.ExtractS16(data, idx + (2806 + (i * 2)));
                        SlopeY3[i] = ttrbase.ExtractS16(data, idx + (3006 + (i * 2)));
                        OffsetZ3[i] = ttrbase.ExtractS16(data, idx + (3206 + (i * 2)));
                        SlopeZ3[i] = ttrbase.ExtractS16(data, idx + (3406 + (i * 2)));
                        OffsetX4[i] = ttrbase.ExtractS16(data, idx + (3606 + (i * 2)));
                        SlopeX4[i] = ttrbase.ExtractS16(data, idx + (3806 + (i * 2)));
                        OffsetY4[i] = ttrbase.ExtractS16(data, idx + (4006 + (i * 2)));
                        SlopeY4[i] = ttrbase.ExtractS16(data, idx + (4206 + (i * 2)));
                        OffsetZ4[i] = ttrbase.ExtractS16(data, idx + (4406 + (i * 2)));
                        SlopeZ4[i] = ttrbase.ExtractS16(data, idx + (4606 + (i * 2)));
                    }
                    // A date that fails to parse marks the whole record invalid, even with a
                    // matching CRC.
                    if (!ttrbase.ExtractDateTime(data, idx + 4806, 32, out CalDate)) {
                        valid = false;
                        return;
                    }
                    // The last byte of the 4839-byte record.
                    CalType = data[idx + 4838];

                    valid = true;
                }
            }
        }

        /// <summary>
        /// The record is read from flash, not FRAM. A record whose CRC fails is still cached, with
        /// valid false.
        /// </summary>
        public DeviceCal GetDeviceCal() {
            DeviceCal cal = new DeviceCal();
            byte[] data = new byte[0];
            // 19 × 264 = 5016 bytes, which covers the 4839-byte calibration record stored in flash
            // pages 0 to 18.
            byte[] lbuffer = new byte[5016]; //19 pages in buffer
            int bidx = 0;

            if (!connected) throw new ttrbase.TTR_Exception("GetDeviceCal: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            if (DeviceCache.cal_ok) return DeviceCache.cal;

            //Read in calibration info from Flash
            for (int i = 0; i < 19; i++) {
                // Flash_Read replaces data with each page, and the copy places page i at offset
                // 264·i.
                Flash_Read(i, ref data);
                Array.Copy(data, 0, lbuffer, bidx, 264);
                bidx += 264;
            }

            //Parse it out of the data
            cal.ParseDeviceCal(lbuffer);

            //Store it in cache
            DeviceCache.cal = cal;

            // The cached object is the one returned, so changes a caller makes to it persist.
            return cal;
        }

        public void SetDeviceCal(DeviceCal cal) {
            cmdmaker cmdmake = new cmdmaker();

            if (!connected) throw new ttrbase.TTR_Exception("SetDeviceCal: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Temperature and threshold first, then all 24 tables in the same order ParseDeviceCal
            // reads them.
            cmdmake.add_s16(cal.Temperature);
            cmdmake.add_u16(cal.LowBatThreshold);

            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetX1[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeX1[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetY1[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeY1[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetZ1[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeZ1[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetX2[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeX2[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetY2[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeY2[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetZ2[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeZ2[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetX3[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeX3[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetY3[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeY3[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetZ3[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeZ3[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetX4[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeX4[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetY4[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeY4[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.OffsetZ4[i]);
            for (int i = 0; i < 100; i++) cmdmake.add_s16(cal.SlopeZ4[i]);

            // 32-byte date text at 4806 once the CRC is in front.
            cmdmake.add_datetime(cal.CalDate, 32);

            // Last payload byte. The payload is 4837 bytes, so the record is 4839 with the CRC.
            cmdmake.add_u8(cal.CalType);

            //Flush the cache
            DeviceCache.cal_flush();

            //Store the calibration info in Flash
            byte[] buffer = cmdmake.ToArrayCRC();
            // One 264-byte buffer is reused for all pages. The last page carries over stale bytes
            // past the end of the record, which lie outside the range the CRC covers.
            byte[] data = new byte[264];
            // Read position in the record buffer.
            int dataidx = 0;
            int count = 0;

            //Devices have FLASH write protection so unlock them
            Flash_Protect(false);

            // If Flash_Protect(false) throws, nothing has been written yet, because it runs before
            // the try.
            try {
                for (int i = 0; i < 19; i++) {
                    // For 4839 bytes this gives 18 full pages and 87 bytes on page 18.
                    count = buffer.Length - dataidx > 264 ? 264 : buffer.Length - dataidx;
                    Array.Copy(buffer, dataidx, data, 0, count);
                    // Each page is written as a full 264 bytes, since data is never resized.
                    Flash_Write(i, data);
                    dataidx += count;
                }
            }
            finally {
                //Enable Flash write protection
                Flash_Protect(true);
            }

            //Store it in cache
            DeviceCache.cal = cal;
        }

        /// <summary>
        /// One of the two 12-byte track records at FRAM_TRACKINFO_BASE. GetTrackInfo picks
        /// whichever is newer.
        /// </summary>
        public class TrackInfo {
            public bool valid;	//Data is valid
            public int InfoCount;	//Iteration of track info
            public bool TrackActive; //Device is tracking
            public AlertFlags Alert;	//Alerts
            public int FlashCount;	//# of pages stored in flash
            public int SampleCount;	//# of samples gathered

            /// <summary>
            /// Defaults stand for an invalid record.
            /// </summary>
            public TrackInfo() {
                valid = false;
                InfoCount = 0;
                TrackActive = false;
                Alert = new AlertFlags();
                FlashCount = 0;
                SampleCount = 0;
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("valid       = {0}\n", valid);
                ret += String.Format("InfoCount   = {0}\n", InfoCount);
                ret += String.Format("TrackActive = {0}\n", TrackActive);
                // Alert bits are printed as eight hex digits, and their names are added only when
                // at least one bit is set.
                ret += String.Format("Alert       = {0:X8}", Alert.Alerts);
                if (Alert.Alerts != 0x00) ret += String.Format(" - {0}", Alert.AlertString());
                ret += String.Format("\n");
                ret += String.Format("FlashCount  = {0}\n", FlashCount);
                ret += String.Format("SampleCount = {0}\n", SampleCount);

                return ret;
            }

            public void ParseTrackInfo(byte[] data) {
                ParseTrackInfo(data, 0);
            }

            /// <summary>
            /// Record layout, 12 bytes: CRC over 10 bytes, info count, active flag, alerts (4),
            /// flash page count (2), sample count (2).
            /// </summary>
            public void ParseTrackInfo(byte[] data, int idx) {
                UInt16 data_crc = 0;
                UInt16 stored_crc = 0;

                //Verify length
                if (data.Length - idx - 12 < 0) throw new ttrbase.TTR_Exception("ParseTrackInfo: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Compute crc on data
                data_crc = computecrc16(data, idx + 2, 10);
                stored_crc = ttrbase.ExtractU16(data, idx);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    InfoCount = data[idx + 2];
                    // Any nonzero byte means tracking is active.
                    TrackActive = data[idx + 3] == 0 ? false : true;
                    // The alert bits use the AlertFlags layout.
                    Alert.Alerts = ttrbase.ExtractU32(data, idx + 4);
                    FlashCount = ttrbase.ExtractU16(data, idx + 8);
                    SampleCount = ttrbase.ExtractU16(data, idx + 10);

                    valid = true;
                }
            }
        }

        /// <summary>
        /// Reads both copies and returns the newer valid one. When neither is valid, it returns a
        /// new, invalid record.
        /// </summary>
        public TrackInfo GetTrackInfo() {
            TrackInfo track = new TrackInfo();
            TrackInfo track2 = new TrackInfo();
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetTrackInfo: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Grab it from the device
            Fram_Read(FRAM_TRACKINFO_BASE, 2 * 12, ref data);

            //Parse the data into the 2 structures
            track.ParseTrackInfo(data, 0);
            // The second copy starts right after the first, at offset 12.
            track2.ParseTrackInfo(data, 12);

            if (track.valid && track2.valid) {
                // InfoCount is one byte and wraps from 255 to 0. Counts 0 and 255 pick the first
                // record, and counts 255 and 0 pick the second.
                if (track.InfoCount == 0 && track2.InfoCount == 0xFF) {
                    return track;
                }
                else if (track.InfoCount == 0xFF && track2.InfoCount == 0x00) {
                    return track2;
                }
                else {
                    // Otherwise the higher count wins. Equal counts pick the second record.
                    if (track.InfoCount > track2.InfoCount) {
                        return track;
                    }
                    else {
                        return track2;
                    }
                }
            }
            else if (track.valid) {
                // Only one copy passed its CRC, so it is returned whatever its count.
                return track;
            }
            else if (track2.valid) {
                return track2;
            }
            else {
                return new TrackInfo(); //Return invalid track info
            }
        }

        /// <summary>
        /// Base for the four page types. It holds the raw 264 bytes and the header fields shared by
        /// every page.
        /// </summary>
        public class DataPage
        {
            /// <summary>
            /// True only after the last ParseDataPage saw a matching CRC.
            /// </summary>
            public bool valid;
            public int PageNumber;
            public int Count;
            public byte[] Data;

            public DataPage() {
                valid = false;
                PageNumber = 0;
                Count = 0;
                // Always 264 bytes. ParseDataPage copies the page into it, and subclasses parse
                // their records from it.
                Data = new byte[264];
            }

            /// <summary>
            /// Byte-for-byte comparison of the two Data arrays; the header fields are not compared.
            /// </summary>
            static bool comparequal(DataPage P1, DataPage P2) {
                if (P1.Data.Length != P2.Data.Length) return false;
                for (int i = 0; i < P1.Data.Length; i++) {
                    if (P1.Data[i] != P2.Data[i]) return false;
                }
                return true;
            }

            /// <summary>
            /// Equality compares only the raw page bytes, while the ordering operators compare
            /// PageNumber and then Count. A null operand throws, and Equals casts without a type
            /// check.
            /// </summary>
            public static bool operator ==(DataPage P1, DataPage P2) {
                return comparequal(P1, P2);
            }

            public static bool operator !=(DataPage P1, DataPage P2) {
                return !comparequal(P1, P2);
            }

            /// <summary>
            /// Page number first, then count. For example, page 5 with 3 records is greater than
            /// page 5 with 2.
            /// </summary>
            public static bool operator >(DataPage P1, DataPage P2) {
                if (P1.PageNumber > P2.PageNumber) return true;

                if (P1.PageNumber == P2.PageNumber) {
                    if (P1.Count > P2.Count) return true;
                }

                return false;
            }

            /// <summary>
            /// The mirror of the greater-than operator.
            /// </summary>
            public static bool operator <(DataPage P1, DataPage P2) {
                if (P1.PageNumber < P2.PageNumber) return true;

                if (P1.PageNumber == P2.PageNumber) {
                    if (P1.Count < P2.Count) return true;
                }

                return false;
            }

            /// <summary>
            /// Combines the order comparison with the byte comparison.
            /// </summary>
            public static bool operator >=(DataPage P1, DataPage P2) {
                return (P1 > P2) || (P1 == P2);
            }

            public static bool operator <=(DataPage P1, DataPage P2) {
                return (P1 < P2) || (P1 == P2);
            }

            public override bool Equals(object obj) {
				return this == (DataPage)obj;
            }

            /// <summary>
            /// Comes from object, not from the page bytes.
            /// </summary>
            public override int GetHashCode() {
                return base.GetHashCode();
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("valid      = {0}\n", valid);
                ret += String.Format("PageNumber = {0}\n", PageNumber);
                ret += String.Format("Count      = {0}\n", Count);

                return ret;
            }

            /// <summary>
            /// Page layout: CRC over bytes 2 to 263, page number (2), record count (2). Subclasses
            /// read their fields only after this returns true.
            /// </summary>
            public virtual bool ParseDataPage(byte[] data, int idx) {
                ushort data_crc = 0;
                ushort stored_crc = 0;

                //Verify the length
                if ((data.Length - idx - 264) < 0) throw new ttrbase.TTR_Exception("DataPage: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Make a copy
                Array.Copy(data, idx, Data, 0, 264);

                //Compute crc on data
                data_crc = computecrc16(Data, 2, 262);
                // The CRC covers bytes 2 to 263, so it protects the page number, the count and
                // every record.
                stored_crc = ttrbase.ExtractU16(Data, 0);

                if (stored_crc == data_crc) {
                    //Valid CRC
                    PageNumber = ttrbase.ExtractU16(Data, 2);
                    // Header fields are read from the copy in Data, not from the caller's array.
                    // Subclasses then parse records from this.Data.
                    Count = ttrbase.ExtractU16(Data, 4);

                    valid = true;
                }
                else {
                    // Reset explicitly, so reusing an instance for a bad page clears an earlier
                    // true.
                    valid = false;
                }

                return valid;
            }
        }

        /// <summary>
        /// Base for the record types, holding the timestamp the Download methods assign and the
        /// record's own copy of its bytes.
        /// </summary>
        [Serializable]
        public class DataRecord {     
			public bool valid;	//the data is valid       
            public DateTime TimeStamp; //Timestamp for info 
            public byte[] Data; //Raw data 

            public DataRecord() {
                valid = false;
                // default(DateTime), which stays in place until a Download method stamps the
                // record.
                TimeStamp = new DateTime();
                Data = new byte[0];
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("valid     = {0}\n", valid);
                ret += String.Format("TimeStamp = {0}\n", TimeStamp.ToString("MM/dd/yyyy HH:mm:ss.ff"));

                return ret;
            }

            /// <summary>
            /// Does nothing in the base. Each record type overrides it with its own layout.
            /// </summary>
            public virtual void ParseDataRecord(byte[] data, int idx) {

            }

            /// <summary>
            /// Copies count bytes into a fresh array, so records never share the page buffer. A
            /// short source throws before anything is copied.
            /// </summary>
            public void StoreData(byte[] data, int idx, int count) {
                if (data.Length - idx - count < 0) throw new ttrbase.TTR_Exception("DataRecord: Invalid Parameter data length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_PARAMETER_LENGTH);

                //Create the data array
                Data = new byte[count];

                //Make a copy
                Array.Copy(data, idx, Data, 0, count);
            }
        }

        /// <summary>
        /// Raw-mode page: a 6-byte header, a 4-byte time offset at 6, a 2-byte temperature at 10,
        /// then 5-byte records from 12.
        /// </summary>
        public class RawDataPage : DataPage {
            public double Temperature; //The temperature for all samples 
            public UInt32 TimeOffset;	//Seconds since Epoch time every record is unique see count 
            public List<RawDataRecord> DataRecords; //The samples 

            public RawDataPage()
                : base() {

                Temperature = 0.0;
                TimeOffset = 0;
                DataRecords = new List<RawDataRecord>();
            }

            public override string ToString() {
                string ret = "";

                int i = 1;

                ret += base.ToString();
                ret += String.Format("Temperature = {0}\n", Temperature);
                ret += String.Format("TimeOffset  = {0}\n", TimeOffset);
                foreach (RawDataRecord r in DataRecords) {
                    ret += String.Format("Data Record({0}):\n", i++);
                    ret += r.ToString();
                }

                return ret;
            }

            /// <summary>
            /// A failed CRC returns false with DataRecords empty.
            /// </summary>
            public override bool ParseDataPage(byte[] data, int idx) {
                // Cleared first so a failed CRC leaves no records from an earlier parse.
                DataRecords.Clear();
                if (base.ParseDataPage(data, idx)) {
                    //CRC is good, so parse out the data
                    TimeOffset = ttrbase.ExtractU32(Data, 6);
                    // One temperature reading covers every record on the page.
                    Temperature = ConvertTemperature(ttrbase.ExtractS16(Data, 10));

                    if (Count > 50) throw new ttrbase.TTR_Exception("ParseDataPage: Invalid data page size", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

                    RawDataRecord rec;
                    for (int i = 0; i < Count; i++) {
                        rec = new RawDataRecord();
                        // Each record gets the page's time offset and temperature. DownloadRawData
                        // and CalibrateData rely on both.
                        rec.TimeOffset = TimeOffset;
                        rec.Temperature = Temperature;
                        // Record i starts at 12 + 5·i, so record 49 ends at byte 261.
                        rec.ParseDataRecord(this.Data, i * 5 + 12);
                        DataRecords.Add(rec);
                    }

                    valid = true;
                }

                return valid;
            }
        }

        /// <summary>
        /// One raw sample: three 12-bit ADC counts plus the page values copied into it.
        /// CalibrateData turns the counts into X, Y and Z.
        /// </summary>
        public class RawDataRecord : DataRecord {
            public double Temperature; //The temperature for all samples 
            public UInt32 TimeOffset;	//Seconds since Epoch time every record is unique see count 
            public int DataSet;	//Data set id
            public double X, Y, Z; //Calibrated Reading from Accelerometer 
            public ushort XCount, YCount, ZCount; //Raw ADC counts from Accelerometer 

            /// <summary>
            /// Counts and readings are zero until a record is parsed.
            /// </summary>
            public RawDataRecord()
                : base() {
                Temperature = 0.0;
                TimeOffset = 0;
                DataSet = 0;
                X = 0.0;
                Y = 0.0;
                Z = 0.0;
                XCount = 0;
                YCount = 0;
                ZCount = 0;
            }

            public override string ToString() {
                string ret = "";

                ret += base.ToString();
                ret += String.Format("Temperature = {0}\n", Temperature);
                ret += String.Format("TimeOffset  = {0}\n", TimeOffset);
                ret += String.Format("DataSet     = {0}\n", DataSet);
                ret += String.Format("X           = {0}\n", X);
                ret += String.Format("Y           = {0}\n", Y);
                ret += String.Format("Z           = {0}\n", Z);
                ret += String.Format("XCount      = {0}\n", XCount);
                ret += String.Format("YCount      = {0}\n", YCount);
                ret += String.Format("ZCount      = {0}\n", ZCount);

                return ret;
            }

            /// <summary>
            /// Five bytes hold three packed 12-bit counts: X in the top 12 bits of bytes 0 and 1, Y
            /// in the low nibble of byte 1 plus byte 2, and Z in byte 3 plus the high nibble of
            /// byte 4.
            /// </summary>
            public override void ParseDataRecord(byte[] data, int idx) {
                StoreData(data, idx, 5);

                //12-bit x values, 16-bit y value, and 12-bit z values. (OFFSET BINARY)
                XCount = (ushort)(((Data[0] & 0xFF) << 4) | ((Data[1] & 0xF0) >> 4));
                // With bytes 0xAB, 0xCD, 0xEF, X is 0xABC (2748) and Y is 0xDEF (3567). Bytes 0x12
                // and 0x3F give Z = 0x123 (291).
                YCount = (ushort)(((Data[1] & 0x0F) << 8) | (Data[2] & 0xFF));
                ZCount = (ushort)(((Data[3] & 0xFF) << 4) | ((Data[4] & 0xF0) >> 4));

                // Any 5 bytes are accepted; there is no CRC per record.
                valid = true;
            }

            /// <summary>
            /// The temperature picks one of 100 table slots: index = rounded temperature + 20,
            /// clamped to 0 to 99, so 25.4 degrees uses index 45. The range selects which table set
            /// is used, and an unknown range falls back to set 1. X and Y divide by the negated
            /// slope, Z by the slope itself, and a zero slope yields infinity or NaN.
            /// </summary>
            public void CalibrateData(DeviceCal cal, int AccelRange) {
                // Math.Round rounds halves to even, so 24.5 and 23.5 both give 24.
                int TempCompIdx = (int)Math.Round(Temperature);
                double OffsetX = 0.0;
                double SlopeX = 0.0;
                double OffsetY = 0.0;
                double SlopeY = 0.0;
                double OffsetZ = 0.0;
                double SlopeZ = 0.0;

                TempCompIdx += 20;
                // Below -20 degrees the index clamps to 0, and above 79 it clamps to 99.
                if (TempCompIdx < 0) TempCompIdx = 0;
                if (TempCompIdx > (cal.OffsetX1.Length - 1)) TempCompIdx = cal.OffsetX1.Length - 1;

                // Ranges 1 to 3 select table sets 2 to 4.
                switch (AccelRange) {
                    case 0x01:
                        SlopeX = cal.SlopeX2[TempCompIdx];
                        OffsetX = cal.OffsetX2[TempCompIdx];
                        SlopeY = cal.SlopeY2[TempCompIdx];
                        OffsetY = cal.OffsetY2[TempCompIdx];
                        SlopeZ = cal.SlopeZ2[TempCompIdx];
                        OffsetZ = cal.OffsetZ2[TempCompIdx];
                        break;
                    case 0x02:
                        SlopeX = cal.SlopeX3[TempCompIdx];
                        OffsetX = cal.OffsetX3[TempCompIdx];
                        SlopeY = cal.SlopeY3[TempCompIdx];
                        OffsetY = cal.OffsetY3[TempCompIdx];
                        SlopeZ = cal.SlopeZ3[TempCompIdx];
                        OffsetZ = cal.OffsetZ3[TempCompIdx];
                        break;
                    case 0x03:
                        SlopeX = cal.SlopeX4[TempCompIdx];
                        OffsetX = cal.OffsetX4[TempCompIdx];
                        SlopeY = cal.SlopeY4[TempCompIdx];
                        OffsetY = cal.OffsetY4[TempCompIdx];
                        SlopeZ = cal.SlopeZ4[TempCompIdx];
                        OffsetZ = cal.OffsetZ4[TempCompIdx];
                        break;
                    case 0x00:
                    default:
                        SlopeX = cal.SlopeX1[TempCompIdx];
                        OffsetX = cal.OffsetX1[TempCompIdx];
                        SlopeY = cal.SlopeY1[TempCompIdx];
                        OffsetY = cal.OffsetY1[TempCompIdx];
                        SlopeZ = cal.SlopeZ1[TempCompIdx];
                        OffsetZ = cal.OffsetZ1[TempCompIdx];
                        break;
                }

                //Convert the ADC counts to G 
                X = ((XCount - OffsetX) / (-SlopeX));
                // With YCount 2048, OffsetY 2000 and SlopeY -100, Y is 48/100 = 0.48.
                Y = ((YCount - OffsetY) / (-SlopeY));
                // Z uses the slope as stored, so a positive slope gives a positive reading.
                Z = ((ZCount - OffsetZ) / (SlopeZ));
            }
        }

        /// <summary>
        /// Epoch-mode record: axis maxima, minima and averages, vector magnitude, temperature,
        /// orientation and alerts, packed into 21 bytes.
        /// </summary>
        [Serializable]
        public class EpochDataRecord : DataRecord {
            public double X_Average, X_Max, X_Min; //Xaxis values 
            public double Y_Average, Y_Max, Y_Min; //Yaxis values 
            public double Z_Average, Z_Max, Z_Min; //Zaxis values 
            public double VM_Average, VM_Max;	//Vector values 
            public double Temperature;	//Temperature values 
            public Orientation Ort;	//Orientation flags 
            public AlertFlags Alerts;	//Alert flags 

            /// <summary>
            /// All values are zero until a record is parsed.
            /// </summary>
            public EpochDataRecord()
                : base() {
                X_Average = 0.0;
                X_Max = 0.0;
                X_Min = 0.0;
                Y_Average = 0.0;
                Y_Max = 0.0;
                Y_Min = 0.0;
                Z_Average = 0.0;
                Z_Max = 0.0;
                Z_Min = 0.0;
                VM_Average = 0.0;
                VM_Max = 0.0;
                Temperature = 0.0;
                Ort = new Orientation();
                Alerts = new AlertFlags();
				//Default the alert print flag for epoch mode
                Alerts.AlertMask = AlertFlags.ALERT_RECORD; //Don't print button alerts in epoch mode
                Alerts.FlagMask = AlertFlags.ALERT_BUTTON; //Print button
            }

            public override string ToString() {
                string ret = "";

                ret += base.ToString();
                ret += String.Format("X_Average   = {0}\n", X_Average);
                ret += String.Format("X_Max       = {0}\n", X_Max);
                ret += String.Format("X_Min       = {0}\n", X_Min);
                ret += String.Format("Y_Average   = {0}\n", Y_Average);
                ret += String.Format("Y_Max       = {0}\n", Y_Max);
                ret += String.Format("Y_Min       = {0}\n", Y_Min);
                ret += String.Format("Z_Average   = {0}\n", Z_Average);
                ret += String.Format("Z_Max       = {0}\n", Z_Max);
                ret += String.Format("Z_Min       = {0}\n", Z_Min);
                ret += String.Format("VM_Average  = {0}\n", VM_Average);
                ret += String.Format("VM_Max      = {0}\n", VM_Max);
                ret += String.Format("Temperature = {0}\n", Temperature);
                ret += Ort.ToString();
                ret += Alerts.ToString();

                return ret;
            }

            /// <summary>
            /// 21 bytes: eleven 12-bit values in hundredths, packed in pairs across 3 bytes. Min
            /// values are negated. The temperature is a 12-bit value shifted left 4 bits into a
            /// 16-bit 1/128-degree value, then 7 orientation bits and a 17-bit alert field.
            /// </summary>
            public override void ParseDataRecord(byte[] data, int idx) {
                StoreData(data, idx, 21);

                //Unpack the x, y, and z axis amd vector magnitude data
                X_Max = (((Data[0] & 0xFF) << 4) | ((Data[1] & 0xF0) >> 4)) / 100.0;
                // With Data[1] low nibble 0 and Data[2] = 0x64, the magnitude is 100, so X_Min is
                // -1.00.
                X_Min = (((Data[1] & 0x0F) << 8) | (Data[2] & 0xFF)) / -100.0;
                X_Average = (((Data[3] & 0xFF) << 4) | ((Data[4] & 0xF0) >> 4)) / 100.0;
                Y_Max = (((Data[4] & 0x0F) << 8) | (Data[5] & 0xFF)) / 100.0;
                Y_Min = (((Data[6] & 0xFF) << 4) | ((Data[7] & 0xF0) >> 4)) / -100.0;
                Y_Average = (((Data[7] & 0x0F) << 8) | (Data[8] & 0xFF)) / 100.0;
                Z_Max = (((Data[9] & 0xFF) << 4) | ((Data[10] & 0xF0) >> 4)) / 100.0;
                Z_Min = (((Data[10] & 0x0F) << 8) | (Data[11] & 0xFF)) / -100.0;
                Z_Average = (((Data[12] & 0xFF) << 4) | ((Data[13] & 0xF0) >> 4)) / 100.0;
                VM_Max = (((Data[13] & 0x0F) << 8) | (Data[14] & 0xFF)) / 100.0;
                VM_Average = (((Data[15] & 0xFF) << 4) | ((Data[16] & 0xF0) >> 4)) / 100.0;

                // The 12-bit value fills the top of a short. 0x190 becomes 0x1900 = 6400, or 50.0
                // degrees; a top nibble of 8 or more reads as negative.
                Temperature = ConvertTemperature((short)(((Data[16] & 0x0F) << 12) | ((Data[17] & 0xFF) << 4)));

                //Unpack the orientation and alert bits
                Ort.Ort = (byte)((Data[18] & 0xFE) >> 1);
                // Bit 16 comes from the low bit of byte 18 and is the same bit as ALERT_BUTTON.
                Alerts.Alerts = (((uint)(Data[18] & 0x01)) << 16) | (((uint)(Data[19] & 0xFF)) << 8) | ((uint)(Data[20] & 0xFF));

                // Every 21-byte record is accepted; there is no per-record check.
                valid = true;
            }
        }

        /// <summary>
        /// Epoch-mode page: 6-byte header, then up to 12 records of 21 bytes.
        /// </summary>
        public class EpochDataPage : DataPage {
            public List<EpochDataRecord> DataRecords; //Epoch Data Records 

            public EpochDataPage()
                : base() {
                DataRecords = new List<EpochDataRecord>();
            }

            public override string ToString() {
                string ret = "";

                int i = 1;

                ret += base.ToString();
                foreach (EpochDataRecord r in DataRecords) {
                    ret += String.Format("Data Record({0}):\n", i++);
                    ret += r.ToString();
                }

                return ret;
            }

            /// <summary>
            /// Up to 12 records, so the last one ends at 6 + 252 = 258, inside the 264-byte page.
            /// </summary>
            public override bool ParseDataPage(byte[] data, int idx) {
                DataRecords.Clear();
                if (base.ParseDataPage(data, idx)) {
                    //CRC is good, so parse out the data
                    if (Count > 12) throw new ttrbase.TTR_Exception("ParseDataPage: Invalid data page size", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

                    EpochDataRecord rec;
                    for (int i = 0; i < Count; i++) {
                        rec = new EpochDataRecord();
                        // Record i starts at 6 + 21·i.
                        rec.ParseDataRecord(this.Data, 6 + (i * 21)); //Skip over CRC and number of records
                        DataRecords.Add(rec);
                    }

                    valid = true;
                }

                return valid;
            }
        }

        /// <summary>
        /// Average-mode record: three axis values of 2 bytes each.
        /// </summary>
        public class AverageDataRecord : DataRecord {
            public double X, Y, Z;

            public AverageDataRecord()
                : base() {
                X = 0.0;
                Y = 0.0;
                Z = 0.0;
            }

            public override string ToString() {
                string ret = "";

                ret += base.ToString();
                ret += String.Format("X = {0,7:0.000}\n", X);
                ret += String.Format("Y = {0,7:0.000}\n", Y);
                ret += String.Format("Z = {0,7:0.000}\n", Z);

                return ret;
            }

            /// <summary>
            /// Three big-endian values with offset 16348, scaled to thousandths. For example, 17348
            /// gives 1.000.
            /// </summary>
            public override void ParseDataRecord(byte[] data, int idx) {
                // Only these 6 bytes are copied into the record.
                StoreData(data, idx, 6);

                //Extract average X, Y, Z
                X = (ttrbase.ExtractU16(Data, 0) - 16348.0) / 1000.0;
                // A raw 15348 gives -1.000.
                Y = (ttrbase.ExtractU16(Data, 2) - 16348.0) / 1000.0;
                Z = (ttrbase.ExtractU16(Data, 4) - 16348.0) / 1000.0;

                valid = true;
            }
        }

        /// <summary>
        /// Average-mode page: 6-byte header, then up to 43 records of 6 bytes.
        /// </summary>
        public class AverageDataPage : DataPage {
            public List<AverageDataRecord> DataRecords;

            public AverageDataPage()
                : base() {
                DataRecords = new List<AverageDataRecord>();
            }

            public override string ToString() {
                string ret = "";

                int i = 1;

                ret += base.ToString();
                foreach (AverageDataRecord r in DataRecords) {
                    ret += String.Format("Data Record({0}):\n", i++);
                    ret += r.ToString();
                }

                return ret;
            }

            /// <summary>
            /// 43 records of 6 bytes from offset 6 fill the page exactly to byte 264.
            /// </summary>
            public override bool ParseDataPage(byte[] data, int idx) {
                DataRecords.Clear();
                if (base.ParseDataPage(data, idx)) {
                    //CRC is good, so parse out the data
                    if (Count > 43) throw new ttrbase.TTR_Exception("ParseDataPage: Invalid data page size", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

                    // Record i starts at 6 + 6·i.
                    AverageDataRecord rec;
                    for (int i = 0; i < Count; i++) {
                        rec = new AverageDataRecord();
                        rec.ParseDataRecord(this.Data, 6 + (i * 6));
                        DataRecords.Add(rec);
                    }
                    valid = true;
                }

                return valid;
            }
        }

        /// <summary>
        /// Tilt-mode record: one signed byte per enabled axis. A disabled axis keeps 0.
        /// </summary>
        public class TiltDataRecord : DataRecord {
            public double X, Y, Z;
            public AxisEnable AxisMask;	//Active axes

            /// <summary>
            /// Defaults to all three axes, so the mask-free parse reads 3 bytes.
            /// </summary>
            public TiltDataRecord()
                : base() {
                X = 0.0;
                Y = 0.0;
                Z = 0.0;
                AxisMask = new AxisEnable();
            }

            public override string ToString() {
                string ret = "";

                ret += base.ToString();
                ret += AxisMask.ToString();
                // Only enabled axes are printed.
                if (AxisMask.X) ret += String.Format("X = {0}\n", X);
                if (AxisMask.Y) ret += String.Format("Y = {0}\n", Y);
                if (AxisMask.Z) ret += String.Format("Z = {0}\n", Z);

                return ret;
            }

            /// <summary>
            /// The no-mask overload uses the record's own AxisMask, which defaults to all three
            /// axes.
            /// </summary>
            public override void ParseDataRecord(byte[] data, int idx) {
                ParseDataRecord(data, AxisMask, idx);
            }

            public void ParseDataRecord(byte[] data, AxisEnable Mask, int idx) {
                int buf_idx = 0;

                // The caller's AxisEnable object itself is kept, so every record parsed with it
                // shares one mask.
                AxisMask = Mask;

                // Copies exactly one byte per enabled axis. A mask with no axes copies nothing and
                // reads no axis.
                StoreData(data, idx, AxisMask.AxisCount);

                if (AxisMask.X) {
                    // Each enabled axis takes one byte: the low 7 bits hold the magnitude and bit
                    // 7 the sign. Dividing by 0.1 and then by 10 leaves the magnitude unchanged,
                    // e.g. 0x85 gives −5.
                    X = (double)(Data[buf_idx] & 0x7F) / 0.1;
                    X = X / 10.0;
                    if ((Data[buf_idx] & 0x80) != 0) X = -X; //Negative sign
                    // Bytes are used in X, Y, Z order and disabled axes are skipped. With the Y
                    // and Z mask, Y is byte 0 and Z is byte 1.
                    buf_idx++;
                }
                if (AxisMask.Y) {
                    Y = (double)(Data[buf_idx] & 0x7F) / 0.1;
                    Y = Y / 10.0;
                    if ((Data[buf_idx] & 0x80) != 0) Y = -Y; //Negative sign
                    buf_idx++;
                }
                if (AxisMask.Z) {
                    Z = (double)(Data[buf_idx] & 0x7F) / 0.1;
                    Z = Z / 10.0;
                    if ((Data[buf_idx] & 0x80) != 0) Z = -Z; //Negative sign
                    buf_idx++;
                }

                valid = true;
            }
        }

        /// <summary>
        /// Tilt-mode page. Its record size depends on the configured axis mask, so the records are
        /// parsed only by the overload that takes one.
        /// </summary>
        public class TiltDataPage : DataPage {
            public AxisEnable AxisMask;	//Active axes
            public List<TiltDataRecord> DataRecords;

            /// <summary>
            /// Defaults to all three axes until a mask is given.
            /// </summary>
            public TiltDataPage()
                : base() {

                DataRecords = new List<TiltDataRecord>();
                AxisMask = new AxisEnable();
            }

            public override string ToString() {
                string ret = "";

                int i = 1;

                ret += base.ToString();
                ret += AxisMask.ToString();
                foreach (TiltDataRecord r in DataRecords) {
                    ret += String.Format("Data Record({0}):\n", i++);
                    ret += r.ToString();
                }

                return ret;
            }

            /// <summary>
            /// A page does not hold its axes, so without a mask only the header is read; the
            /// records are parsed by the overload that takes the configured mask.
            /// </summary>
            public override bool ParseDataPage(byte[] data, int idx) {
                return base.ParseDataPage(data, idx);
            }

            /// <summary>
            /// Parses the header, then Count records of AxisCount bytes each, from offset 6.
            /// </summary>
            public bool ParseDataPage(byte[] data, AxisEnable Mask, int idx) {
                DataRecords.Clear();
                // Stored before the CRC check, so the page keeps the mask even when the CRC fails.
                AxisMask = Mask;
                if (base.ParseDataPage(data, idx)) {
                    //CRC is good, so parse out the data

                    //Check the size of the data
                    if (((AxisMask.AxisCount == 1) && (Count > 258)) ||
                      ((AxisMask.AxisCount == 2) && (Count > 129)) ||
                      ((AxisMask.AxisCount == 3) && (Count > 86))) throw new ttrbase.TTR_Exception("ParseDataPage: Invalid data page size", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

                    TiltDataRecord rec;
                    for (int i = 0; i < Count; i++) {
                        rec = new TiltDataRecord();
                        // Record i starts at 6 + i·AxisCount. For example, with two axes, record
                        // 10 starts at 26.
                        rec.ParseDataRecord(this.Data, AxisMask, 6 + (i * AxisMask.AxisCount)); //Skip over CRC and number of records
                        DataRecords.Add(rec);
                    }
                    valid = true;
                }

                return valid;
            }
        }

        /// <summary>
        /// Page 0 of the data area is flash page 256, which starts at byte 256 × 264 = 67584.
        /// </summary>
        public T DownloadFlashDataPage<T>(int page) where T : DataPage, new() {
            byte[] data = new byte[0];
            T dpage = new T();

            if (!connected) throw new ttrbase.TTR_Exception("DownloadFlashDataPage: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Data pages start after the calibration area
            Flash_Read(page + 256, ref data);

            // The parse result is not checked here; callers read dpage.valid.
            dpage.ParseDataPage(data, 0);

            return dpage;
        }

        /// <summary>
        /// Page 1 begins at 0x0600 + 264 = 0x0708.
        /// </summary>
        public T DownloadBufferDataPage<T>(int page) where T : DataPage, new() {
            T dpage = new T();
            byte[] data = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("DownloadBufferDataPage: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // The FRAM page buffer holds 264-byte pages back to back starting at
            // FRAM_PAGEBUFFER_BASE.
            Fram_Read(FRAM_PAGEBUFFER_BASE + page * 264, 264, ref data);

            dpage.ParseDataPage(data, 0);

            return dpage;
        }

        /// <summary>
        /// Parses whatever the page-buffer command returns. GetPagebuffer has already ensured 264
        /// bytes.
        /// </summary>
        public T DownloadRamDataPage<T>() where T : DataPage, new() {
            T dpage = new T();

            if (!connected) throw new ttrbase.TTR_Exception("DownloadRamDataPage: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            byte[] data = GetPagebuffer();

            dpage.ParseDataPage(data, 0);

            return dpage;
        }

        public T DownloadNewestBufferDataPage<T>() where T : DataPage, new() {
            if (!connected) throw new ttrbase.TTR_Exception("DownloadNewestBufferDataPage: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Both buffer pages are read every time, before either is checked.
            T page0 = DownloadBufferDataPage<T>(0);
            T page1 = DownloadBufferDataPage<T>(1);

            // Neither page passed its CRC, so a new invalid T is returned.
            if (!page0.valid && !page1.valid) return new T();
            if (!page0.valid) return page1;
            if (!page1.valid) return page0;
            // When both buffer pages are valid, the newer one wins by page number, with the higher
            // count breaking a tie.
            if ((DataPage)page0 > (DataPage)page1) return page0;

            return page1;
        }

        /// <summary>
        /// Reads FlashCount pages starting at config.StartPage and wraps at 3840. Pages that fail
        /// their CRC are skipped here and later become invalid placeholders. The progress callback
        /// can cancel, and an empty list is then returned.
        /// </summary>
        public List<T> DownloadDataPages<T>(ttrbase.DownloadProgress prog, object ctx) where T : DataPage, new() {
            List<T> pages = new List<T>();
            List<T> ordered = new List<T>();
            TrackInfo track;
            DeviceConfig config;
            T page = new T();
            int i, flashpage, lastcount, expected;
            int downloaded = 0;
            // The first pass reports at most 0.95 of the total.
            double progscale = 0.95;

            if (!connected) throw new ttrbase.TTR_Exception("DownloadDataPages: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // The track record gives the page count that the first pass reads.
            track = GetTrackInfo();
            if (!track.valid) throw new ttrbase.TTR_Exception("DownloadDataPages: No tracking info", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            // 3840 is also the number of flash pages the read position cycles through before
            // wrapping to 0.
            if (track.FlashCount > 3840) throw new ttrbase.TTR_Exception("DownloadDataPages: Too many pages in flash", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            //Nothing recorded
            if (track.FlashCount == 0 && track.SampleCount == 0) return pages;

            // Read only after there is data to fetch, since an empty device returns before this.
            config = GetDeviceConfig();
            if (!config.valid) throw new ttrbase.TTR_Exception("DownloadDataPages: Invalid device configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            //Read the pages stored in flash, the flash wraps around
            flashpage = config.StartPage;
            // Reads exactly FlashCount pages from the start page, skipping the invalid ones.
            for (i = 0; i < track.FlashCount; i++) {
                page = DownloadFlashDataPage<T>(flashpage);
                if (page.valid) pages.Add(page);
                flashpage++;
                // Starting at 3838, four pages are read as 3838, 3839, 0 and 1.
                if (flashpage >= 3840) flashpage = 0;
                downloaded++;
                if (prog != null) {
                    // Progress is downloaded divided by FlashCount, times progscale. For example,
                    // 50 of 100 pages reports 0.475. A true return from the callback cancels.
                    if (prog(Math.Min((double)downloaded / (double)track.FlashCount * progscale, 1.0), ctx)) {
                        return new List<T>();
                    }
                }
            }

            // Read after each pass, so the last one held is the most recent.
            page = DownloadNewestBufferDataPage<T>();

            //Pick up any pages written to flash while downloading
            while (true) {
                lastcount = track.FlashCount;
                track = GetTrackInfo();
                if (!track.valid) throw new ttrbase.TTR_Exception("DownloadDataPages: No tracking info", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
                if (track.FlashCount > 3840) throw new ttrbase.TTR_Exception("DownloadDataPages: Too many pages in flash", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
                // The page count must never drop between queries.
                if (track.FlashCount < lastcount) throw new ttrbase.TTR_Exception("DownloadDataPages: Fewer flash pages than last query", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
                // The loop ends once a query shows no new pages.
                if (track.FlashCount == lastcount) break;

                // Each extra pass moves the progress ceiling 95% of the way toward 1.0, so
                // reported progress stays below completion.
                progscale += (1.0 - progscale) * 0.95;

                // Only the pages added since the last query are read, continuing from where
                // flashpage stopped.
                for (i = 0; i < track.FlashCount - lastcount; i++) {
                    page = DownloadFlashDataPage<T>(flashpage);
                    if (page.valid) pages.Add(page);
                    flashpage++;
                    if (flashpage >= 3840) flashpage = 0;
                    downloaded++;
                    if (prog != null) {
                        if (prog(Math.Min((double)downloaded / (double)track.FlashCount * progscale, 1.0), ctx)) {
                            return new List<T>();
                        }
                    }
                }

                page = DownloadNewestBufferDataPage<T>();
            }

            //Add the partially filled buffer page
            if (config.Mode != DeviceConfig.MODE_RAW) {
                if (page.valid) {
                    if (pages.Count > 0) {
                        // A buffer page that has the same page number as the last downloaded page
                        // is skipped.
                        if (page.PageNumber != pages[pages.Count - 1].PageNumber) pages.Add(page);
                    }
                    else {
                        pages.Add(page);
                    }
                }
            }

            //Order the pages and fill in missing ones with invalid pages
            expected = 0;
            // Page numbers are expected from 0 upward. For example, 0, 1 and 4 become 0, 1,
            // invalid, invalid, 4. A repeated or lower number throws.
            for (i = 0; i < pages.Count; i++) {
                if (pages[i].PageNumber == expected) {
                    ordered.Add(pages[i]);
                    expected++;
                }
                else if (pages[i].PageNumber > expected) {
                    while (expected < pages[i].PageNumber) {
                        ordered.Add(new T());
                        expected++;
                    }
                    ordered.Add(pages[i]);
                    expected++;
                }
                else {
                    throw new ttrbase.TTR_Exception("DownloadDataPages: Invalid page order", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
                }
            }

            // Gaps are filled with invalid pages, and pages after the last valid one are not
            // added.
            return ordered;
        }

        /// <summary>
        /// Consecutive pages with the same TimeOffset form one data set. Invalid pages inside a set
        /// become 50 blank records each, to keep the 100 Hz timeline aligned. Missing pages just
        /// before a new set are dropped.
        /// </summary>
        public List<RawDataRecord> DownloadRawData(out int NumDataSets, ttrbase.DownloadProgress prog, object ctx) {
            List<RawDataRecord> records = new List<RawDataRecord>();
            List<RawDataPage> pages;
            int dataset = 0;
            int missing = 0;
            UInt32 timeoffset = 0;
            bool first = true;
            DeviceConfig config;
            DateTime inittime;
            int sample = 0;

            if (!connected) throw new ttrbase.TTR_Exception("DownloadRawData: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // Served from the cache when available.
            config = GetDeviceConfig();
            if (!config.valid) throw new ttrbase.TTR_Exception("DownloadRawData: Invalid device configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            if (config.Mode != DeviceConfig.MODE_RAW) throw new ttrbase.TTR_Exception("DownloadEpochData: Device not configured for RAW mode", ttrbase.TTR_EXCEPTION_TYPE.INVALID_MODE);

            // Each record's timestamp is InitTime plus its page offset plus its sample position.
            inittime = config.InitTime;

            pages = DownloadDataPages<RawDataPage>(prog, ctx);

            // Set before the early return, so it is 0 when there are no pages.
            NumDataSets = 0;

            if (pages.Count == 0) return records;

            foreach (RawDataPage page in pages) {
                if (page.valid) {
                    // The first valid page starts data set 0, and invalid pages before it only
                    // count as missing.
                    if (first) {
                        first = false;
                        timeoffset = page.TimeOffset;
                        dataset = 0;
                    }

                    if (page.TimeOffset == timeoffset) {
                        //Fill in the samples of missing pages in this data set
                        if (missing > 0) {
                            // Two invalid pages inside a set add 100 blank records.
                            for (int i = 0; i < missing * 50; i++) {
                                RawDataRecord blank = new RawDataRecord();
                                blank.DataSet = dataset;
                                blank.TimeOffset = timeoffset;
                                records.Add(blank);
                            }
                            missing = 0;
                        }
                    }
                    else {
                        //A new data set was started
                        timeoffset = page.TimeOffset;
                        // A change in TimeOffset starts the next data set.
                        dataset++;
                        missing = 0;
                    }

                    // Records keep the page's time offset and temperature, and get the current set
                    // number.
                    foreach (RawDataRecord rec in page.DataRecords) {
                        rec.DataSet = dataset;
                        records.Add(rec);
                    }
                }
                else {
                    // Invalid pages are counted until the next valid page decides whether they are
                    // filled or dropped.
                    missing++;
                }
            }

            // With the last set numbered 2, this reports 3 sets.
            if (records.Count > 0) NumDataSets = dataset + 1;

            dataset = 0;
            sample = 0;

            if (records.Count > 0) {
                // The calibration is fetched only when there are records to calibrate.
                DeviceCal cal = GetDeviceCal();
                if (!cal.valid) throw new ttrbase.TTR_Exception("DownloadRawData: Invalid device calibration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

                //Calibrate and time stamp the samples, 100 samples per second
                foreach (RawDataRecord rec in records) {
                    // The sample counter restarts at each new data set.
                    if (rec.DataSet != dataset) {
                        dataset = rec.DataSet;
                        sample = 0;
                    }
                    // Blank records are calibrated too, using zero counts.
                    rec.CalibrateData(cal, config.AccelRange);
                    // Each sample is 0.01 s after the previous one, counted within its data set,
                    // added to the page's TimeOffset relative to InitTime.
                    rec.TimeStamp = inittime.AddSeconds(rec.TimeOffset + sample * 0.01);
                    // With TimeOffset 60 and sample 150, the stamp is InitTime plus 61.5 s.
                    sample++;
                }
            }

            return records;
        }

        /// <summary>
        /// Requires epoch mode and a valid timestamp record before any page is downloaded.
        /// </summary>
        public List<EpochDataRecord> DownloadEpochData(ttrbase.DownloadProgress prog, object ctx) {
            DeviceConfig config;
            List<EpochDataRecord> records = new List<EpochDataRecord>();
            int i, j;
            DateTime starttime;
            TimeStamp tstamp;
            double offset = 0.0;
            bool firstepoch = false;

            if (!connected) throw new ttrbase.TTR_Exception("DownloadEpochData: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            config = GetDeviceConfig();
            if (!config.valid) throw new ttrbase.TTR_Exception("DownloadEpochData: Invalid device configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            if (config.Mode != DeviceConfig.MODE_EPOCH) throw new ttrbase.TTR_Exception("DownloadEpochData: Device not configured for EPOCH mode", ttrbase.TTR_EXCEPTION_TYPE.INVALID_MODE);

            starttime = config.InitTime;

            // A timestamp whose CRC fails throws here, before any page is downloaded.
            tstamp = GetTimeStamp();
            if (!tstamp.valid) throw new ttrbase.TTR_Exception("DownloadEpochData: Invalid time stamp", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            // Invalid placeholder pages take up the positions of missing pages.
            List<EpochDataPage> pages = DownloadDataPages<EpochDataPage>(prog, ctx);

            if (pages.Count == 0) return records;

            for (i = 0; i < pages.Count; i++) {
                EpochDataPage page = pages[i];
                if (page.valid) {
                    foreach (EpochDataRecord rec in page.DataRecords) {
                        records.Add(rec);
                    }
                    //Pad out partial pages unless it is the last one
                    if (page.DataRecords.Count < 12 && i != pages.Count - 1) {
                        // A page with 9 records that is not the last gets 3 blank records.
                        for (j = 0; j < 12 - page.DataRecords.Count; j++) {
                            records.Add(new EpochDataRecord());
                        }
                    }
                }
                else {
                    // An invalid page adds 12 blank records, keeping the timeline aligned.
                    for (j = 0; j < 12; j++) {
                        records.Add(new EpochDataRecord());
                    }
                }
            }

            if (records.Count > 0) {
                // Re-reads InitTime from the config. This is the value used for stamping.
                starttime = config.InitTime;
                // The first record is stamped at InitTime plus SecondsFromInit. The next one
                // follows after SecondsTillEpoch when that is positive, and each after that
                // follows by config.Epoch.
                starttime = starttime.AddSeconds(tstamp.SecondsFromInit);
                // With SecondsTillEpoch 0, every step after the first record is config.Epoch.
                if (tstamp.SecondsTillEpoch > 0.0) firstepoch = true;
                foreach (EpochDataRecord rec in records) {
                    rec.TimeStamp = starttime.AddSeconds(offset);
                    if (firstepoch) {
                        // With SecondsFromInit 30, SecondsTillEpoch 0.5 and Epoch 60, the records
                        // are stamped at +30, +30.5, +90.5 and so on.
                        offset += tstamp.SecondsTillEpoch;
                        firstepoch = false;
                    }
                    else {
                        offset += config.Epoch;
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// Asks the device for the current record. An empty reply returns a default record with
        /// missed 0.
        /// </summary>
        public EpochDataRecord GetEpochDataRecordSample(out int missed) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            EpochDataRecord rec = new EpochDataRecord();

            if (!connected) throw new ttrbase.TTR_Exception("GetEpochDataRecordSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            missed = 0;

            ExecuteFunction(CMD_RECORDDATA, cmd, ref resp);

            hexprint(2, "GetEpochDataRecordSample", resp);

            // An empty reply means no sample is ready and a default record is returned. Otherwise
            // byte 0 is the missed count and the record starts at byte 1.
            if (resp.Length != 0) {
                // One missed-count byte plus the 21-byte record.
                if (resp.Length != 22) throw new ttrbase.TTR_Exception("GetEpochDataRecordSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

                missed = resp[0];
                rec.ParseDataRecord(resp, 1);
            }

            return rec;
        }

        /// <summary>
        /// Same flow as DownloadEpochData, but for average mode with 43 records per page.
        /// </summary>
        public List<AverageDataRecord> DownloadAverageData(ttrbase.DownloadProgress prog, object ctx) {
            DeviceConfig config;
            List<AverageDataRecord> records = new List<AverageDataRecord>();
            int i, j;
            DateTime starttime;
            TimeStamp tstamp;
            double offset = 0.0;
            bool firstepoch = false;

            if (!connected) throw new ttrbase.TTR_Exception("DownloadAverageData: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            config = GetDeviceConfig();
            if (!config.valid) throw new ttrbase.TTR_Exception("DownloadAverageData: Invalid device configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            if (config.Mode != DeviceConfig.MODE_AVERAGE) throw new ttrbase.TTR_Exception("DownloadAverageData: Device not configured for AVERAGE mode", ttrbase.TTR_EXCEPTION_TYPE.INVALID_MODE);

            starttime = config.InitTime;

            tstamp = GetTimeStamp();
            if (!tstamp.valid) throw new ttrbase.TTR_Exception("DownloadAverageData: Invalid time stamp", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            // Invalid pages come back as placeholders, which are padded below.
            List<AverageDataPage> pages = DownloadDataPages<AverageDataPage>(prog, ctx);

            if (pages.Count == 0) return records;

            for (i = 0; i < pages.Count; i++) {
                AverageDataPage page = pages[i];
                if (page.valid) {
                    foreach (AverageDataRecord rec in page.DataRecords) {
                        records.Add(rec);
                    }
                    //Pad out partial pages unless it is the last one
                    if (page.DataRecords.Count < 43 && i != pages.Count - 1) {
                        // A page with 40 records that is not the last gets 3 blank records.
                        for (j = 0; j < 43 - page.DataRecords.Count; j++) {
                            records.Add(new AverageDataRecord());
                        }
                    }
                }
                else {
                    // An invalid page adds a full page of 43 blank records.
                    for (j = 0; j < 43; j++) {
                        records.Add(new AverageDataRecord());
                    }
                }
            }

            if (records.Count > 0) {
                starttime = config.InitTime;
                starttime = starttime.AddSeconds(tstamp.SecondsFromInit);
                // The first step uses SecondsTillEpoch and later steps use config.Epoch, as in
                // DownloadEpochData.
                if (tstamp.SecondsTillEpoch > 0.0) firstepoch = true;
                foreach (AverageDataRecord rec in records) {
                    rec.TimeStamp = starttime.AddSeconds(offset);
                    if (firstepoch) {
                        offset += tstamp.SecondsTillEpoch;
                        firstepoch = false;
                    }
                    else {
                        offset += config.Epoch;
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// Same 22-byte reply as the epoch sample.
        /// </summary>
        public AverageDataRecord GetAverageDataRecordSample(out int missed) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            AverageDataRecord rec = new AverageDataRecord();

            if (!connected) throw new ttrbase.TTR_Exception("GetAverageDataRecordSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            missed = 0;

            ExecuteFunction(CMD_RECORDDATA, cmd, ref resp);

            hexprint(2, "GetAverageDataRecordSample", resp);

            if (resp.Length != 0) {
                if (resp.Length != 22) throw new ttrbase.TTR_Exception("GetAverageDataRecordSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

                missed = resp[0];
                // Only the first 6 bytes after the missed count are decoded.
                rec.ParseDataRecord(resp, 1);
            }

            return rec;
        }

        /// <summary>
        /// Same flow as DownloadEpochData, but the records per page follow the configured axis
        /// count.
        /// </summary>
        public List<TiltDataRecord> DownloadTiltData(ttrbase.DownloadProgress prog, object ctx) {
            DeviceConfig config;
            List<TiltDataRecord> records = new List<TiltDataRecord>();
            int i, j;
            DateTime starttime;
            TimeStamp tstamp;
            double offset = 0.0;
            List<TiltDataPage> pages;
            int perpage = 0;
            bool firstepoch = false;

            if (!connected) throw new ttrbase.TTR_Exception("DownloadTiltData: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            config = GetDeviceConfig();
            if (!config.valid) throw new ttrbase.TTR_Exception("DownloadTiltData: Invalid device configuration", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);
            if (config.Mode != DeviceConfig.MODE_TILT) throw new ttrbase.TTR_Exception("DownloadTiltData: Device not configured for TILT mode", ttrbase.TTR_EXCEPTION_TYPE.INVALID_MODE);

            starttime = config.InitTime;

            tstamp = GetTimeStamp();
            if (!tstamp.valid) throw new ttrbase.TTR_Exception("DownloadTiltData: Invalid time stamp", ttrbase.TTR_EXCEPTION_TYPE.INVALID_DATA);

            // Tilt pages come back with the header parsed but no records yet.
            pages = DownloadDataPages<TiltDataPage>(prog, ctx);

            if (pages.Count == 0) return records;

            //Parse the pages again with the configured axes
            foreach (TiltDataPage page in pages) {
                // Pages were first read by their header only. Their records are parsed here from
                // the stored bytes using the configured mask, which sets the record count and
                // layout.
                page.ParseDataPage(page.Data, config.AxisMask, 0);
            }

            // One byte per axis, so 258, 129 and 86 records each fill the 258 bytes after the
            // header.
            if (config.AxisMask.AxisCount == 1) perpage = 258;
            else if (config.AxisMask.AxisCount == 2) perpage = 129;
            else if (config.AxisMask.AxisCount == 3) perpage = 86;

            for (i = 0; i < pages.Count; i++) {
                TiltDataPage page = pages[i];
                if (page.valid) {
                    foreach (TiltDataRecord rec in page.DataRecords) {
                        records.Add(rec);
                    }
                    //Pad out partial pages unless it is the last one
                    if (page.DataRecords.Count < perpage && i != pages.Count - 1) {
                        // A page that is not the last is padded up to perpage records.
                        for (j = 0; j < perpage - page.DataRecords.Count; j++) {
                            records.Add(new TiltDataRecord());
                        }
                    }
                }
                else {
                    // With no axes in the mask, perpage stays 0 and invalid pages add no
                    // placeholders.
                    for (j = 0; j < perpage; j++) {
                        records.Add(new TiltDataRecord());
                    }
                }
            }

            if (records.Count > 0) {
                starttime = config.InitTime;
                starttime = starttime.AddSeconds(tstamp.SecondsFromInit);
                if (tstamp.SecondsTillEpoch > 0.0) firstepoch = true;
                foreach (TiltDataRecord rec in records) {
                    rec.TimeStamp = starttime.AddSeconds(offset);
                    if (firstepoch) {
                        offset += tstamp.SecondsTillEpoch;
                        firstepoch = false;
                    }
                    else {
                        offset += config.Epoch;
                    }
                }
            }

            return records;
        }

        /// <summary>
        /// The reply is always 22 bytes, but only AxisCount bytes after the missed count are
        /// decoded.
        /// </summary>
        public TiltDataRecord GetTiltDataRecordSample(out int missed, AxisEnable axismask) {
            byte[] resp = new byte[0];
            byte[] cmd = new byte[0];
            TiltDataRecord rec = new TiltDataRecord();

            if (!connected) throw new ttrbase.TTR_Exception("GetTiltDataRecordSample: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            missed = 0;

            ExecuteFunction(CMD_RECORDDATA, cmd, ref resp);

            hexprint(2, "GetTiltDataRecordSample", resp);

            if (resp.Length != 0) {
                if (resp.Length != 22) throw new ttrbase.TTR_Exception("GetTiltDataRecordSample: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

                missed = resp[0];
                // The caller's mask decides how many bytes are read and which axes they belong to.
                rec.ParseDataRecord(resp, axismask, 1);
            }

            return rec;
        }

        /// <summary>
        /// Fetches the calibration first, from the cache when available, then decodes the samples
        /// with it.
        /// </summary>
        public List<RawDataRecord> GetSamples(out int missed) {
            if (!connected) throw new ttrbase.TTR_Exception("GetSamples: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            DeviceCal cal = GetDeviceCal();

            return GetSamples(cal, out missed);
        }

        public List<RawDataRecord> GetSamples(DeviceCal cal, out int missed) {
            byte[] cmd = new byte[0];
            byte[] resp = new byte[0];
            int num = 0;
            List<RawDataRecord> records = new List<RawDataRecord>();
            double temperature = 0.0;
            int range = 0;

            if (!connected) throw new ttrbase.TTR_Exception("GetSamples: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_RAWSAMPLES, cmd, ref resp);

            hexprint(2, "GetSamples", resp);

            if (resp.Length < 3) throw new ttrbase.TTR_Exception("GetSamples: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // One byte, so at most 255 samples per reply.
            num = resp[0];
            missed = ttrbase.ExtractU16(resp, 1);
            temperature = ConvertTemperature(ttrbase.ExtractS16(resp, 3));
            range = resp[5];

            // The header is 6 bytes: count, missed (2), temperature (2), range. Then come 5-byte
            // records. A reply of 3 to 5 bytes passes the first check, but the header reads would
            // fail.
            if (resp.Length != num * 5 + 6) throw new ttrbase.TTR_Exception("GetSamples: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            if (num > 0) {
                for (int i = 0; i < num; i++) {
                    RawDataRecord rec = new RawDataRecord();
                    rec.ParseDataRecord(resp, i * 5 + 6);
                    // Set before calibrating, because CalibrateData picks its table index from the
                    // temperature.
                    rec.Temperature = temperature;
                    // The range byte from the reply selects the table set. An unknown value falls
                    // back to set 1.
                    rec.CalibrateData(cal, range);
                    records.Add(rec);
                }
            }

            return records;
        }

        /// <summary>
        /// Same offset and scale as AverageDataRecord: 16348 is zero and 1000 counts make 1 unit. A
        /// raw 15348 gives -1.000.
        /// </summary>
        public void GetSamples(out double X, out double Y, out double Z) {
            byte[] cmd = new byte[0];
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetSamples: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_RTSAMPLES, cmd, ref resp);

            hexprint(2, "GetSamples", resp);

            if (resp.Length != 6) throw new ttrbase.TTR_Exception("GetSamples: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            X = (ttrbase.ExtractU16(resp, 0) - 16348.0) / 1000.0;
            Y = (ttrbase.ExtractU16(resp, 2) - 16348.0) / 1000.0;
            Z = (ttrbase.ExtractU16(resp, 4) - 16348.0) / 1000.0;
        }

        /// <summary>
        /// The same four 16-bit values that GetADC returns after the axis readings, in the same
        /// order.
        /// </summary>
        public void GetSampleBufferStats(ref int miss, ref int count, ref int head, ref int tail) {
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetSampleBufferStats: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_SAMPBUF, new byte[0], ref resp);

            hexprint(2, "GetSampleBufferStats", resp);

            if (resp.Length != 8) throw new ttrbase.TTR_Exception("GetSampleBufferStats: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // miss, count, head and tail are at offsets 0, 2, 4 and 6.
            miss = ttrbase.ExtractU16(resp, 0);
            count = ttrbase.ExtractU16(resp, 2);
            head = ttrbase.ExtractU16(resp, 4);
            tail = ttrbase.ExtractU16(resp, 6);
        }

        public double GetPercentBat() {
            double vbat = GetVBat();
            // Maps 1.8 V to 0 and 3.0 V to 1: the slope is 1/1.2 and the offset is 1 − 3·slope.
            // For example, 2.4 V gives 0.5.
            double slope = 1.0 / 1.2;
            double offset = 1.0 - slope * 3.0;

            //Scale 1.8V to 3.0V onto 0 to 1
            if (vbat < 1.8) vbat = 1.8;
            // With the clamp, 1.5 V gives 0 and 3.3 V gives 1.
            if (vbat > 3.0) vbat = 3.0;

            return vbat * slope + offset;
        }

        /// <summary>
        /// Reads the battery voltage in volts from the VBAT command.
        /// </summary>
        public double GetVBat() {
            byte[] resp = new byte[0];
            int raw = 0;

            if (!connected) throw new ttrbase.TTR_Exception("GetVBat: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_VBAT, new byte[0], ref resp);

            hexprint(2, "GetVBat", resp);

            if (resp.Length != 2) throw new ttrbase.TTR_Exception("GetVBat: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            raw = ttrbase.ExtractU16(resp, 0);

            // A 12-bit ADC reading scaled to a 3.0 V full scale, e.g. 2048 is about 1.50 V.
            return raw / 4095.0 * 3.0;
        }

        /// <summary>
        /// Sends set = 0, so the device state is only read.
        /// </summary>
        public bool GetButton() {
            return GetButton(false, false);
        }

        /// <summary>
        /// Sends set = 1 with the new value. The return value is the device's reply byte.
        /// </summary>
        public bool SetButton(bool value) {
            return GetButton(true, value);
        }

        public bool GetButton(bool set, bool value) {
            byte[] cmd = new byte[2];
            byte[] resp = new byte[0];

            // The command is built before the connection check. It is only sent after that check
            // passes.
            cmd[0] = set ? (byte)1 : (byte)0;
            cmd[1] = value ? (byte)1 : (byte)0;

            if (!connected) throw new ttrbase.TTR_Exception("GetButton: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_BUTTON, cmd, ref resp);

            hexprint(2, "GetButton", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("GetButton: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // Any nonzero reply byte counts as true.
            return resp[0] == 0 ? false : true;
        }

        /// <summary>
        /// The returned AlertFlags keeps its default masks: 0x0000FFFF for alerts and the button
        /// bit for flags.
        /// </summary>
        public AlertFlags GetAlerts() {
            byte[] cmd = new byte[0];
            byte[] resp = new byte[0];
            AlertFlags alerts = new AlertFlags();

            if (!connected) throw new ttrbase.TTR_Exception("GetAlerts: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_ALERT, cmd, ref resp);

            hexprint(2, "GetAlerts", resp);

            if (resp.Length != 4) throw new ttrbase.TTR_Exception("GetAlerts: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            alerts.Alerts = ttrbase.ExtractU32(resp, 0);

            return alerts;
        }

        /// <summary>
        /// Password command with sub-command 0 (status), 2 (lock transition) or 1 (unlock), each
        /// sent as 17 bytes. A status of 0 means unlocked.
        /// </summary>
        public bool GetLockStatus() {
            byte[] cmd = new byte[17];
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("GetLockStatus: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            cmd[0] = 0;

            ExecuteFunction(CMD_PASSWORD, cmd, ref resp);

            hexprint(2, "GetLockStatus", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("GetLockStatus: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            return resp[0] == 0 ? false : true;
        }

        /// <summary>
        /// Sub-command 2 is the transition that Connect and the temporary-device helpers send
        /// before a status or unlock.
        /// </summary>
        public bool LockDevice() {
            byte[] cmd = new byte[17];
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("LockDevice: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            // The remaining 16 bytes stay zero.
            cmd[0] = 2;

            ExecuteFunction(CMD_PASSWORD, cmd, ref resp);

            hexprint(2, "LockDevice", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("LockDevice: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // A nonzero reply is the locked state that Connect tests before sending the password.
            return resp[0] == 0 ? false : true;
        }

        /// <summary>
        /// Sub-command 1 followed by up to 16 password bytes.
        /// </summary>
        public bool UnlockDevice(string password) {
            byte[] cmd = new byte[17];
            byte[] resp = new byte[0];
            ASCIIEncoding encode = new ASCIIEncoding();
            // Only the first 16 characters of the password are sent, ASCII-encoded, with zeros
            // filling the rest. A reply of 0 means the unlock succeeded.
            int bytecount = 16 > password.Length ? password.Length : 16;

            if (!connected) throw new ttrbase.TTR_Exception("UnlockDevice: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            //Default all bytes too zero
            for (int i = 0; i < 17; i++) cmd[i] = 0;

            cmd[0] = 1;
            // A 16-character password fills bytes 1 to 16 with no zero after it.
            encode.GetBytes(password, 0, bytecount, cmd, 1);

            ExecuteFunction(CMD_PASSWORD, cmd, ref resp);

            hexprint(2, "UnlockDevice", resp);

            if (resp.Length != 1) throw new ttrbase.TTR_Exception("UnlockDevice: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);

            // The opposite of the other status replies: 0 means the unlock succeeded.
            return resp[0] == 0 ? true : false;
        }

        /// <summary>
        /// Sends the erase-data command with no payload and expects an empty acknowledgement.
        /// </summary>
        public void EraseData() {
            byte[] cmd = new byte[0];
            byte[] resp = new byte[0];

            if (!connected) throw new ttrbase.TTR_Exception("EraseData: Device not connected", ttrbase.TTR_EXCEPTION_TYPE.DEVICE_NOT_CONNECTED);

            ExecuteFunction(CMD_ERASEDATA, cmd, ref resp);

            hexprint(2, "EraseData", resp);

            if (resp.Length != 0) throw new ttrbase.TTR_Exception("EraseData: Invalid response length", ttrbase.TTR_EXCEPTION_TYPE.INVALID_RESPONSE_LENGTH);
        }

        /// <summary>
        /// Collects bytes in call order. A record is built by a sequence of add_ calls that must
        /// follow the field offsets of the matching Parse method.
        /// </summary>
        public class cmdmaker {
            List<byte> cmd = new List<byte>();

            public cmdmaker() {

            }

            /// <summary>
            /// Empties the buffer so one cmdmaker can build another record.
            /// </summary>
            public void Clear() {
                cmd.Clear();
            }

            public void add_datetime(DateTime date, int length) {
                // The format gives 19 characters. The '/' in a .NET custom format is the current
                // culture's date separator.
                add_string(date.ToString("MM/dd/yyyy HH:mm:ss"), length);
            }

            /// <summary>
            /// Writes exactly length bytes, ASCII, zero-padded or truncated, so record offsets stay
            /// fixed no matter what text is given.
            /// </summary>
            public void add_string(string data, int length) {
                byte[] buffer = new byte[length];
                ASCIIEncoding encode = new ASCIIEncoding();
                // A 5-character string with length 8 gives 5 text bytes and 3 zeros; a
                // 10-character one gives its first 8.
                int bytecount = length > data.Length ? data.Length : length;

                //Default all bytes too zero
                for (int i = 0; i < length; i++) buffer[i] = 0x00;

                encode.GetBytes(data, 0, bytecount, buffer, 0);
                add_array(buffer);
            }

            public void add_u8(byte data) {
                cmd.Add(data);
            }

            public void add_bool_u8(bool data) {
                cmd.Add(data ? (byte)1 : (byte)0);
            }

            /// <summary>
            /// 0x1234 becomes 0x12, 0x34.
            /// </summary>
            public void add_u16(UInt16 data) {
                cmd.Add((byte)((data >> 8) & 0xFF));
                cmd.Add((byte)((data >> 0) & 0xFF));
            }

            /// <summary>
            /// -2 becomes 0xFF, 0xFE.
            /// </summary>
            public void add_s16(Int16 data) {
                cmd.Add((byte)((data >> 8) & 0xFF));
                cmd.Add((byte)((data >> 0) & 0xFF));
            }

            /// <summary>
            /// 0x00010000 becomes 0x00, 0x01, 0x00, 0x00.
            /// </summary>
            public void add_u32(UInt32 data) {
                cmd.Add((byte)((data >> 24) & 0xFF));
                cmd.Add((byte)((data >> 16) & 0xFF));
                cmd.Add((byte)((data >> 8) & 0xFF));
                cmd.Add((byte)((data >> 0) & 0xFF));
            }

            public void add_array(byte[] data) {
                for (int i = 0; i < data.Length; i++) {
                    cmd.Add(data[i]);
                }
            }

            /// <summary>
            /// Adds at most count bytes and stops early if data is shorter.
            /// </summary>
            public void add_array(byte[] data, int count) {
                for (int i = 0; i < Math.Min(data.Length, count); i++) {
                    cmd.Add(data[i]);
                }
            }

            /// <summary>
            /// Adds count copies of pad. A count of 0 or less adds nothing.
            /// </summary>
            public void add_pad(byte pad, int count) {
                for (int i = 0; i < count; i++) {
                    cmd.Add(pad);
                }
            }

            /// <summary>
            /// Returns the bytes without a CRC, which SetScratchPad(string) relies on.
            /// </summary>
            public byte[] ToArray() {
                return cmd.ToArray();
            }

            /// <summary>
            /// Puts the big-endian CRC16 of the payload in front, matching the layout every parser
            /// here reads.
            /// </summary>
            public byte[] ToArrayCRC() {
                byte[] temp = cmd.ToArray();
                byte[] buffer = new byte[temp.Length + 2];

                // The CRC covers every byte collected so far, from index 0.
                ushort crc = computecrc16(temp, 0);

                buffer[0] = (byte)((crc >> 8) & 0xFF);
                buffer[1] = (byte)((crc & 0xFF));
                Array.Copy(temp, 0, buffer, 0 + 2, temp.Length);

                return buffer;
            }
        }

        /// <summary>
        /// Bit mask of the enabled accelerometer axes: X = 1, Y = 2, Z = 4. It is stored in the
        /// config and sets the layout of tilt records.
        /// </summary>
        [Serializable]
        public class AxisEnable {
            public const byte AXIS_X = 0x01;
            public const byte AXIS_Y = 0x02;
            public const byte AXIS_Z = 0x04;

            /// <summary>
            /// Starts with all three axes set.
            /// </summary>
            private byte AxisBits;

            public void SetAll(bool onoff) {
                if (onoff) {
                    AxisBits = (byte)(AXIS_X | AXIS_Y | AXIS_Z);
                }
                else {
                    AxisBits = 0;
                }
            }

            /// <summary>
            /// The setter accepts any byte. AxisCount and the axis properties look only at the
            /// three low bits.
            /// </summary>
            public byte Axis {
                get { return AxisBits; }
                set { AxisBits = value; }
            }

            /// <summary>
            /// Counts only the three axis bits. For example, 0x0B counts X and Y, giving 2.
            /// </summary>
            public int AxisCount {
                get {
                    int ret = 0;
                    if (X) ret++;
                    if (Y) ret++;
                    if (Z) ret++;
                    return ret;
                }
            }

            /// <summary>
            /// The setter ORs the bit in or masks it out with the complement of AXIS_X. unchecked
            /// keeps that complement in byte form, 0xFE.
            /// </summary>
            public bool X {
                get { return (AxisBits & AXIS_X) != 0 ? true : false; }
                set {
                    if (value)
                        AxisBits |= AXIS_X;
                    else
                        AxisBits &= unchecked((byte)~AXIS_X);
                }
            }

            public bool Y {
                get { return (AxisBits & AXIS_Y) != 0 ? true : false; }
                set {
                    if (value)
                        AxisBits |= AXIS_Y;
                    else
                        AxisBits &= unchecked((byte)~AXIS_Y);
                }
            }

            public bool Z {
                get { return (AxisBits & AXIS_Z) != 0 ? true : false; }
                set {
                    if (value)
                        AxisBits |= AXIS_Z;
                    else
                        AxisBits &= unchecked((byte)~AXIS_Z);
                }
            }

            public AxisEnable() {
                AxisBits = (byte)(AXIS_X | AXIS_Y | AXIS_Z);
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("AxisBits = {0:X2}\n", AxisBits);
                ret += String.Format("X        = {0}\n", X);
                ret += String.Format("Y        = {0}\n", Y);
                ret += String.Format("Z        = {0}\n", Z);
                return ret;
            }

            /// <summary>
            /// Lists enabled axes with a trailing space. For example, 0x05 gives "X Z ".
            /// </summary>
            public string AxisString() {
                string ret = "";

                // Only a mask of exactly 0 prints "None". Bits outside the three axes give an
                // empty string.
                if (AxisBits == 0) return "None";

                if (X) ret += "X ";
                if (Y) ret += "Y ";
                if (Z) ret += "Z ";

                return ret;
            }
        }

        /// <summary>
        /// Orientation bits: positive directions in the low nibble (1, 2, 4) and negative ones in
        /// the high nibble (0x10, 0x20, 0x40).
        /// </summary>
        [Serializable]
        public class Orientation {
            public const byte ORTAXIS_X_POS = 0x01;
            public const byte ORTAXIS_X_NEG = 0x10;
            public const byte ORTAXIS_Y_POS = 0x02;
            public const byte ORTAXIS_Y_NEG = 0x20;
            public const byte ORTAXIS_Z_POS = 0x04;
            public const byte ORTAXIS_Z_NEG = 0x40;


            /// <summary>
            /// Seven bits are enough for all six directions, which matches the 7-bit field
            /// EpochDataRecord unpacks.
            /// </summary>
            private byte OrtBits;

            /// <summary>
            /// Counts the six direction bits. For example, 0x11 counts X+ and X-, giving 2.
            /// </summary>
            public int OrtCount {
                get {
                    int ret = 0;
                    if (XPositive) ret++;
                    if (XNegative) ret++;
                    if (YPositive) ret++;
                    if (YNegative) ret++;
                    if (ZPositive) ret++;
                    if (ZNegative) ret++;
                    return ret;
                }
            }

            /// <summary>
            /// Any byte is accepted; bits 0x08 and 0x80 are kept but have no named property.
            /// </summary>
            public byte Ort {
                get { return OrtBits; }
                set { OrtBits = value; }
            }

            /// <summary>
            /// Same set-or-clear pattern as AxisEnable, applied to OrtBits.
            /// </summary>
            public bool XPositive {
                get { return (OrtBits & ORTAXIS_X_POS) != 0 ? true : false; }
                set {
                    if (value)
                        OrtBits |= ORTAXIS_X_POS;
                    else
                        OrtBits &= unchecked((byte)~ORTAXIS_X_POS);
                }
            }

            public bool XNegative {
                get { return (OrtBits & ORTAXIS_X_NEG) != 0 ? true : false; }
                set {
                    if (value)
                        OrtBits |= ORTAXIS_X_NEG;
                    else
                        OrtBits &= unchecked((byte)~ORTAXIS_X_NEG);
                }
            }

            public bool YPositive {
                get { return (OrtBits & ORTAXIS_Y_POS) != 0 ? true : false; }
                set {
                    if (value)
                        OrtBits |= ORTAXIS_Y_POS;
                    else
                        OrtBits &= unchecked((byte)~ORTAXIS_Y_POS);
                }
            }

            public bool YNegative {
                get { return (OrtBits & ORTAXIS_Y_NEG) != 0 ? true : false; }
                set {
                    if (value)
                        OrtBits |= ORTAXIS_Y_NEG;
                    else
                        OrtBits &= unchecked((byte)~ORTAXIS_Y_NEG);
                }
            }

            public bool ZPositive {
                get { return (OrtBits & ORTAXIS_Z_POS) != 0 ? true : false; }
                set {
                    if (value)
                        OrtBits |= ORTAXIS_Z_POS;
                    else
                        OrtBits &= unchecked((byte)~ORTAXIS_Z_POS);
                }
            }

            public bool ZNegative {
                get { return (OrtBits & ORTAXIS_Z_NEG) != 0 ? true : false; }
                set {
                    if (value)
                        OrtBits |= ORTAXIS_Z_NEG;
                    else
                        OrtBits &= unchecked((byte)~ORTAXIS_Z_NEG);
                }
            }

            /// <summary>
            /// No orientation is set by default.
            /// </summary>
            public Orientation() {
                OrtBits = 0;
            }

            public override string ToString() {
                string ret = "";

                ret += String.Format("OrtBits   = {0:X2}\n", OrtBits);
                ret += String.Format("XPositive = {0}\n", XPositive);
                ret += String.Format("XNegative = {0}\n", XNegative);
                ret += String.Format("YPositive = {0}\n", YPositive);
                ret += String.Format("YNegative = {0}\n", YNegative);
                ret += String.Format("ZPositive = {0}\n", ZPositive);
                ret += String.Format("ZNegative = {0}\n", ZNegative);
                return ret;
            }

            /// <summary>
            /// Lists set directions with a trailing space. Only a value of 0 prints "None".
            /// </summary>
            public string OrtString() {
                string ret = "";

                if (OrtBits == 0) return "None";

                if (XPositive) ret += "X+ ";
                if (XNegative) ret += "X- ";
                if (YPositive) ret += "Y+ ";
                if (YNegative) ret += "Y- ";
                if (ZPositive) ret += "Z+ ";
                if (ZNegative) ret += "Z- ";

                return ret;
            }
        }

        /// <summary>
        /// The 17 alert bits, 0 to 16, plus two masks that decide which set bits count as alerts
        /// and which count as flags.
        /// </summary>
        [Serializable]
        public class AlertFlags {
            /// <summary>
            /// Max, min and mean take three bits per axis. X uses bits 0 to 2, Y bits 3 to 5 and Z
            /// bits 6 to 8.
            /// </summary>
            public const UInt32 ALERT_XMAX = 0x00000001;
            public const UInt32 ALERT_XMIN = 0x00000002;
            public const UInt32 ALERT_XMEAN = 0x00000004;

            public const UInt32 ALERT_YMAX = 0x00000008;
            public const UInt32 ALERT_YMIN = 0x00000010;
            public const UInt32 ALERT_YMEAN = 0x00000020;

            public const UInt32 ALERT_ZMAX = 0x00000040;
            public const UInt32 ALERT_ZMIN = 0x00000080;
            public const UInt32 ALERT_ZMEAN = 0x00000100;

            public const UInt32 ALERT_VMMAX = 0x00000200;
            public const UInt32 ALERT_VMMEAN = 0x00000400;

            public const UInt32 ALERT_TEMPLOW = 0x00000800;
            public const UInt32 ALERT_TEMPHIGH = 0x00001000;

            /// <summary>
            /// Bit 13 is the last bit inside ALERT_RECORD.
            /// </summary>
            public const UInt32 ALERT_ORT = 0x00002000;

            public const UInt32 ALERT_FULL = 0x00004000;

            public const UInt32 ALERT_POWER = 0x00008000;

            /// <summary>
            /// Bit 16 sits outside the default alert mask and is the only default flag.
            /// </summary>
            public const UInt32 ALERT_BUTTON = 0x00010000;

            /// <summary>
            /// GLOBAL groups Full and Power. RECORD covers the 14 threshold and orientation bits.
            /// </summary>
            public const UInt32 ALERT_GLOBAL = 0x0000C000;
            public const UInt32 ALERT_RECORD = 0x00003FFF;

            /// <summary>
            /// Raw bits as read from the device or a record.
            /// </summary>
            private UInt32 AlertBits;
            /// <summary>
            /// Selects which bits AlertsSet tests.
            /// </summary>
            private UInt32 AlertMaskBits;
            /// <summary>
            /// Selects which bits FlagsSet tests.
            /// </summary>
            private UInt32 FlagMaskBits;

            public UInt32 AlertMask {
                get {
                    return AlertMaskBits;
                }
                set {
                    AlertMaskBits = value;
                }
            }

            public UInt32 FlagMask {
                get {
                    return FlagMaskBits;
                }
                set {
                    FlagMaskBits = value;
                }
            }

            public UInt32 Alerts {
                get { return AlertBits; }
                set { AlertBits = value; }
            }

            /// <summary>
            /// Tests any mask the caller supplies, independent of the two stored masks.
            /// </summary>
            public bool AlertsSetMask(UInt32 mask) {
                return (AlertBits & mask) != 0 ? true : false;
            }

            /// <summary>
            /// True if any bit inside AlertMask is set. With the default mask, a button-only value
            /// gives false.
            /// </summary>
            public bool AlertsSet {
                get {
                    return (AlertBits & AlertMaskBits) != 0 ? true : false;
                }
            }

            /// <summary>
            /// With the default mask, true only when the button bit is set.
            /// </summary>
            public bool FlagsSet {
                get {
                    return (AlertBits & FlagMaskBits) != 0 ? true : false;
                }
            }

            /// <summary>
            /// Each named property sets or clears its own bit and leaves the others alone.
            /// </summary>
            public bool XMin {
                get { return (AlertBits & ALERT_XMIN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_XMIN;
                    else
                        AlertBits &= (UInt32)~ALERT_XMIN;
                }
            }

            public bool XMax {
                get { return (AlertBits & ALERT_XMAX) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_XMAX;
                    else
                        AlertBits &= (UInt32)~ALERT_XMAX;
                }
            }

            public bool XMean {
                get { return (AlertBits & ALERT_XMEAN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_XMEAN;
                    else
                        AlertBits &= (UInt32)~ALERT_XMEAN;
                }
            }

            public bool YMin {
                get { return (AlertBits & ALERT_YMIN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_YMIN;
                    else
                        AlertBits &= (UInt32)~ALERT_YMIN;
                }
            }

            public bool YMax {
                get { return (AlertBits & ALERT_YMAX) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_YMAX;
                    else
                        AlertBits &= (UInt32)~ALERT_YMAX;
                }
            }

            public bool YMean {
                get { return (AlertBits & ALERT_YMEAN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_YMEAN;
                    else
                        AlertBits &= (UInt32)~ALERT_YMEAN;
                }
            }

            public bool ZMin {
                get { return (AlertBits & ALERT_ZMIN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_ZMIN;
                    else
                        AlertBits &= (UInt32)~ALERT_ZMIN;
                }
            }

            public bool ZMax {
                get { return (AlertBits & ALERT_ZMAX) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_ZMAX;
                    else
                        AlertBits &= (UInt32)~ALERT_ZMAX;
                }
            }

            public bool ZMean {
                get { return (AlertBits & ALERT_ZMEAN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_ZMEAN;
                    else
                        AlertBits &= (UInt32)~ALERT_ZMEAN;
                }
            }

            public bool VMMax {
                get { return (AlertBits & ALERT_VMMAX) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_VMMAX;
                    else
                        AlertBits &= (UInt32)~ALERT_VMMAX;
                }
            }

            public bool VMMean {
                get { return (AlertBits & ALERT_VMMEAN) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_VMMEAN;
                    else
                        AlertBits &= (UInt32)~ALERT_VMMEAN;
                }
            }

            public bool TempLow {
                get { return (AlertBits & ALERT_TEMPLOW) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_TEMPLOW;
                    else
                        AlertBits &= (UInt32)~ALERT_TEMPLOW;
                }
            }

            public bool TempHigh {
                get { return (AlertBits & ALERT_TEMPHIGH) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_TEMPHIGH;
                    else
                        AlertBits &= (UInt32)~ALERT_TEMPHIGH;
                }
            }

            public bool Orientation {
                get { return (AlertBits & ALERT_ORT) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_ORT;
                    else
                        AlertBits &= (UInt32)~ALERT_ORT;
                }
            }

            public bool Full {
                get { return (AlertBits & ALERT_FULL) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_FULL;
                    else
                        AlertBits &= (UInt32)~ALERT_FULL;
                }
            }

            public bool Power {
                get { return (AlertBits & ALERT_POWER) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_POWER;
                    else
                        AlertBits &= (UInt32)~ALERT_POWER;
                }
            }

            public bool Button {
                get { return (AlertBits & ALERT_BUTTON) != 0 ? true : false; }
                set {
                    if (value)
                        AlertBits |= ALERT_BUTTON;
                    else
                        AlertBits &= (UInt32)~ALERT_BUTTON;
                }
            }

            public AlertFlags() {
                AlertBits = 0x00000000;
                // By default the first 16 bits count as alerts and only the button bit as a flag.
                AlertMaskBits = 0x0000FFFF;
                // EpochDataRecord replaces both defaults after construction.
                FlagMaskBits = ALERT_BUTTON;
            }

            public override string ToString() {
                string ret = "";
                ret += String.Format("AlertBits     = {0:X8}\n", AlertBits);
                ret += String.Format("AlertMaskBits = {0:X8}\n", AlertMaskBits);
                ret += String.Format("FlagMaskBits  = {0:X8}\n", FlagMaskBits);
                ret += String.Format("AlertsSet     = {0}\n", AlertsSet);
                ret += String.Format("FlagsSet      = {0}\n", FlagsSet);
                ret += String.Format("XMax          = {0}\n", XMax);
                ret += String.Format("XMin          = {0}\n", XMin);
                ret += String.Format("XMean         = {0}\n", XMean);
                ret += String.Format("YMax          = {0}\n", YMax);
                ret += String.Format("YMin          = {0}\n", YMin);
                ret += String.Format("YMean         = {0}\n", YMean);
                ret += String.Format("ZMax          = {0}\n", ZMax);
                ret += String.Format("ZMin          = {0}\n", ZMin);
                ret += String.Format("ZMean         = {0}\n", ZMean);
                ret += String.Format("VMMax         = {0}\n", VMMax);
                ret += String.Format("VMMean        = {0}\n", VMMean);
                ret += String.Format("TempLow       = {0}\n", TempLow);
                ret += String.Format("TempHigh      = {0}\n", TempHigh);
                ret += String.Format("Orientation   = {0}\n", Orientation);
                ret += String.Format("Full          = {0}\n", Full);
                ret += String.Format("Power         = {0}\n", Power);
                ret += String.Format("Button        = {0}\n", Button);
                return ret;
            }

            /// <summary>
            /// Names are joined with " - ". For example, X Max and Button give "X Max - Button". No
            /// bits set gives an empty string.
            /// </summary>
            public string AlertString() {
                List<string> strings = new List<string>();
                string ret = "";

                if (XMax) strings.Add("X Max");
                if (XMin) strings.Add("X Min");
                if (XMean) strings.Add("X Mean");
                if (YMax) strings.Add("Y Max");
                if (YMin) strings.Add("Y Min");
                if (YMean) strings.Add("Y Mean");
                if (ZMax) strings.Add("Z Max");
                if (ZMin) strings.Add("Z Min");
                if (ZMean) strings.Add("Z Mean");
                if (VMMax) strings.Add("VM Max");
                if (VMMean) strings.Add("VM Mean");
                if (TempLow) strings.Add("Temp Low");
                if (TempHigh) strings.Add("Temp High");
                if (Orientation) strings.Add("Orientation");
                if (Full) strings.Add("Full");
                if (Power) strings.Add("Power");
                if (Button) strings.Add("Button");

                // The separator goes between names only, never after the last.
                for (int i = 0; i < strings.Count; i++) {
                    ret += strings[i];
                    if ((i + 1) < strings.Count) ret += " - ";
                }

                return ret;
            }
        }

        /// <summary>
        /// Each entry is used only when both the global enable and that entry's enable are true. A
        /// setter does nothing while its entry is disabled, and turning an entry off marks it
        /// stale.
        /// </summary>
        public class InfoCache {
            /// <summary>
            /// Each stored object is returned by reference, so a caller that changes it changes the
            /// cache.
            /// </summary>
            DeviceCal _cal;	//Device cal cache
            DeviceCaps _caps; //Device caps cache
            DeviceIdentify _id; //Device Identity
            DeviceConfig _config; //Device config cache
            DeviceInfo _info;	//Device info cache
            /// <summary>
            /// An entry is served only when its ok flag and the global switch are both true.
            /// </summary>
            bool _cal_ok;			//Cache state
            bool _cal_enable;	//cache enable
            bool _caps_ok;			//Cache state
            bool _caps_enable;	//cache enable
            bool _id_ok;			//Cache state
            bool _id_enable;	//cache enable
            bool _config_ok;		//Cache state
            bool _config_enable; //cache enable
            bool _info_ok;			//Cache state
            bool _info_enable;	//cache enable
            /// <summary>
            /// The per-entry ok getters all return false while this is off.
            /// </summary>
            bool _enable;				//Global Enable

            /// <summary>
            /// The stored value is replaced only while info caching is enabled; otherwise the
            /// assignment does nothing.
            /// </summary>
            public DeviceInfo info {
                get { return _info; }
                set {
                    if (_info_enable) {
                        _info = value;
                        _info_ok = true;
                    }
                }
            }

            /// <summary>
            /// Reports stale while the global switch is off, but does not clear _info_ok.
            /// </summary>
            public bool info_ok {
                get {
                    return _enable == true ? _info_ok : false;
                }
            }

            /// <summary>
            /// Turning this off marks the entry stale. Turning it on does not mark it valid.
            /// </summary>
            public bool info_enable {
                get { return _info_enable; }
                set {
                    _info_enable = value;
                    if (!value) _info_ok = false;
                }
            }

            /// <summary>
            /// Keeps the old object but marks it stale.
            /// </summary>
            public void info_flush() {
                _info_ok = false;
            }

            /// <summary>
            /// Same rules as info: stored only while config caching is enabled.
            /// </summary>
            public DeviceConfig config {
                get { return _config; }
                set {
                    if (_config_enable) {
                        _config = value;
                        _config_ok = true;
                    }
                }
            }

            public bool config_ok {
                get {
                    return _enable == true ? _config_ok : false;
                }
            }

            public bool config_enable {
                get { return _config_enable; }
                set {
                    _config_enable = value;
                    if (!value) _config_ok = false;
                }
            }

            public void config_flush() {
                _config_ok = false;
            }

            /// <summary>
            /// Same rules for the identity that SensorDevice.Identify stores.
            /// </summary>
            public DeviceIdentify id {
                get { return _id; }
                set {
                    if (_id_enable) {
                        _id = value;
                        _id_ok = true;
                    }
                }
            }

            public bool id_ok {
                get {
                    return _enable == true ? _id_ok : false;
                }
            }

            public bool id_enable {
                get { return _id_enable; }
                set {
                    _id_enable = value;
                    if (!value) _id_ok = false;
                }
            }

            public void id_flush() {
                _id_ok = false;
            }

            /// <summary>
            /// Same rules for the capabilities record.
            /// </summary>
            public DeviceCaps caps {
                get { return _caps; }
                set {
                    if (_caps_enable) {
                        _caps = value;
                        _caps_ok = true;
                    }
                }
            }

            public bool caps_ok {
                get {
                    return _enable == true ? _caps_ok : false;
                }
            }

            public bool caps_enable {
                get { return _caps_enable; }
                set {
                    _caps_enable = value;
                    if (!value) _caps_ok = false;
                }
            }

            public void caps_flush() {
                _caps_ok = false;
            }

            /// <summary>
            /// Same rules for the calibration record.
            /// </summary>
            public DeviceCal cal {
                get { return _cal; }
                set {
                    if (_cal_enable) {
                        _cal = value;
                        _cal_ok = true;
                    }
                }
            }

            public bool cal_ok {
                get {
                    return _enable == true ? _cal_ok : false;
                }
            }

            public bool cal_enable {
                get { return _cal_enable; }
                set {
                    _cal_enable = value;
                    if (!value) _cal_ok = false;
                }
            }

            public void cal_flush() {
                _cal_ok = false;
            }

            /// <summary>
            /// Marks all five entries stale without changing their enables.
            /// </summary>
            public void flush() {
                cal_flush();
                caps_flush();
                id_flush();
                config_flush();
                info_flush();
            }

            /// <summary>
            /// The global switch. It is checked only by the ok getters, not by the setters.
            /// </summary>
            public bool enable {
                get {
                    return _enable;
                }
                set {
                    _enable = value;
                }
            }

            /// <summary>
            /// Disabling goes through the property setters, so each entry is also marked stale.
            /// </summary>
            public void all_enable(bool en) {
                cal_enable = en;
                caps_enable = en;
                id_enable = en;
                config_enable = en;
                info_enable = en;
            }

            public InfoCache() {
                enable = false;
                // Placeholder objects mean the getters never return null before the first real
                // value is stored.
                _cal = new DeviceCal();
                _cal_enable = false;
                _cal_ok = false;
                _caps = new DeviceCaps();
                _caps_enable = false;
                _caps_ok = false;
                _id = new DeviceIdentify();
                _id_enable = false;
                _id_ok = false;
                _config = new DeviceConfig();
                _config_enable = false;
                _config_ok = false;
                _info = new DeviceInfo();
                _info_enable = false;
                _info_ok = false;
            }
        }
    }
}
