/*
 * Turns the device's fixed-size FRAM records into objects and back, and saves those objects to
 * .snr streams. MonitorInfo, InitTime and DeviceConfig parse CRC-checked records from a byte array
 * at an offset, and RecordOk treats an all-zero record as unwritten. DeviceConfig.ToRecord builds
 * the same 399-byte layout that ParseDeviceConfig reads. EpochDataRecord.Transfer describes the
 * bit-packed epoch record once and runs through BitField in three modes: counting bits, reading or
 * writing. A DeviceConfig's measurement and alert bits choose the layout. Every Serialize starts
 * with the version word from Writer and every Deserialize checks it through Reader, so objects
 * must be read back in the order they were written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Dormelia {
    public partial class ttr {
        /// <summary>
        /// The callers name the same states three ways; the aliases share a value, so each
        /// caller's switch has distinct labels. Downloader's Storage (0.5.2) is the streaming
        /// state, GPx's Armed the state between the trigger and recording.
        /// </summary>
        public enum MonitorState {
            Idle = 0,
            Wait_Trigger = 1,
            Wait_Preprocess = 2,
            Monitor_Record = 3,
            Live_Streaming = 4,

            /// <summary>
            /// Aliases have no value of their own, so casting an int or calling ToString on a value
            /// can give any of the names that share it; compare values, not names.
            /// </summary>
            IDLE = Idle,
            OneShot = Wait_Trigger,
            WAITING_ON_CONFIGURATION = Wait_Trigger,
            Armed = Wait_Preprocess,
            PREPROCESS = Wait_Preprocess,
            Triggered = Monitor_Record,
            MONITORING = Monitor_Record,
            Streaming = Live_Streaming,
            STREAMING = Live_Streaming,
            Storage = Live_Streaming,
        }

        /// <summary>
        /// A status snapshot: the monitor state and how many pages each recorder has written.
        /// </summary>
        public class DeviceStatus {
            public MonitorState State;
            public int Data_Flash_Count;	//Pages the data recorder has written
            public int Event_Flash_Count;	//Pages the event recorder has written
        }

        /// <summary>
        /// The counts stay at their previous values, and valid stays as it was, when the record
        /// does not check out.
        /// </summary>
        public class MonitorInfo {
            /// <summary>
            /// Size in bytes that RecordOk checks, with the 2-byte CRC counted.
            /// </summary>
            internal const int RECORD_SIZE = 16;

            public bool valid;	//A recording has been set up and not erased since
            public int Data_Flash_Count;
            public int Data_Sample_Count;	//Epoch records
            public int Event_Flash_Count;
            public int Event_Sample_Count;

            /// <summary>
            /// Record layout, 16 bytes: CRC over 14 bytes, the epoch monitoring was enabled with
            /// (2), data pages (2), data records (4), event pages (2), event samples (4). The
            /// device writes it when monitoring is enabled and clears it on erase.
            /// </summary>
            internal void ParseMonitorInfo(byte[] data, int idx) {
                // An unwritten or corrupt record returns here before any field changes.
                if (!RecordOk(data, idx, RECORD_SIZE)) return;

                // Offsets count from the record start: 0-1 is the CRC and 2-3 the epoch, which is
                // not kept. Data pages sit at 4, data records at 6, event pages at 10 and event
                // samples at 12, which fills all 16 bytes.
                Data_Flash_Count = ttrbase.ExtractU16(data, idx + 4);
                Data_Sample_Count = (int)ttrbase.ExtractU32(data, idx + 6);
                Event_Flash_Count = ttrbase.ExtractU16(data, idx + 10);
                Event_Sample_Count = (int)ttrbase.ExtractU32(data, idx + 12);
                valid = true;
            }
        }

        public class InitTime {
            /// <summary>
            /// 32 bytes of date text plus the 2-byte CRC.
            /// </summary>
            internal const int RECORD_SIZE = 34;

            public bool valid;
            public DateTime Time_Date;	//UTC time monitoring was enabled

            public override string ToString() {
                // Month first, 24-hour clock, one "name = value" line per field.
                return String.Format("valid     = {0}\nTime_Date = {1}\n", valid, Time_Date.ToString("MM/dd/yyyy HH:mm:ss"));
            }

            /// <summary>
            /// Record layout, 34 bytes: CRC over 32 bytes, then the time as SensorDevice writes
            /// dates ("MM/dd/yyyy HH:mm:ss", NUL padded).
            /// </summary>
            internal void ParseInitTime(byte[] data, int idx) {
                // The CRC is checked directly rather than through RecordOk, so after a match valid
                // depends only on whether ExtractDateTime succeeds. On a mismatch both valid and
                // Time_Date stay as they were.
                if (SensorDevice.computecrc16(data, idx + 2, 32) == ttrbase.ExtractU16(data, idx))
                    valid = ttrbase.ExtractDateTime(data, idx + 2, 32, out Time_Date);
            }

            public void Serialize(Stream stream) {
                BinaryWriter w = Writer(stream);
                w.Write(valid);
                // DateTime.ToBinary keeps the Kind along with the ticks, so FromBinary in
                // Deserialize gives back the same UTC value.
                w.Write(Time_Date.ToBinary());
                w.Flush();
            }

            public void Deserialize(Stream stream) {
                BinaryReader r = Reader(stream);
                valid = r.ReadBoolean();
                // Reads the same items in the same order as Serialize: version word, flag, then
                // the 64-bit time.
                Time_Date = DateTime.FromBinary(r.ReadInt64());
            }
        }

        public class DeviceConfig {
            /// <summary>
            /// Total of the layout ToRecord builds: 26 bytes of header, 117 of settings and 256 of
            /// notes. Deserialize reads exactly this many bytes, so a new field means changing this
            /// constant, ToRecord and ParseDeviceConfig together.
            /// </summary>
            internal const int RECORD_SIZE = 399;

            /// <summary>
            /// Each enum travels as one byte holding its underlying value (AC 0, DC 1, High 2, and
            /// likewise for the others), so reordering members changes what the device receives.
            /// </summary>
            public enum AxisCoupling { AC, DC, High }
            public enum PW_SortBy { DeltaV, Peak, Duration }
            public enum PW_Logic_OP { All, Any }
            public enum ER_Trigger_Start { Custom, Button, Immediate }
            public enum ER_Trigger_Stop { Record_Time, Button, Continuous }

            public bool valid;
            public string Notes;
            public double Epoch;	//Seconds per data record
            public bool Data_Enable, Event_Enable;
            public int Data_Flash_Max_Pages, Event_Flash_Max_Pages;
            public bool Remote_Start;
            public uint Delayed_Start;	//Seconds
            public byte Accel_Range;
            public DeviceMeasurements Measurement_Enable;
            public DeviceAlerts Alert_Enable;

            public AxisCoupling XAS_Set_Coupling, YAS_Set_Coupling, ZAS_Set_Coupling;
            public double XAS_Set_Rate, YAS_Set_Rate, ZAS_Set_Rate;
            public bool XAS_Set_Abs_Enable, YAS_Set_Abs_Enable, ZAS_Set_Abs_Enable;
            public double XAS_Set_TC_Max, XAS_Set_TC_Min, XAS_Set_TC_Duration;
            public double YAS_Set_TC_Max, YAS_Set_TC_Min, YAS_Set_TC_Duration;
            public double ZAS_Set_TC_Max, ZAS_Set_TC_Min, ZAS_Set_TC_Duration;
            public double XAS_Alert_Max, XAS_Alert_Min, XAS_Alert_Average_Min, XAS_Alert_Average_Max;
            public double YAS_Alert_Max, YAS_Alert_Min, YAS_Alert_Average_Min, YAS_Alert_Average_Max;
            public double ZAS_Alert_Max, ZAS_Alert_Min, ZAS_Alert_Average_Min, ZAS_Alert_Average_Max;
            public int XAS_Alert_TC_Count, YAS_Alert_TC_Count, ZAS_Alert_TC_Count;

            public double VM_Set_Baseline;
            public bool VM_Set_Abs_Enable;
            public double VM_Set_TC_Max, VM_Set_TC_Duration;
            public double VM_Alert_Max, VM_Alert_Average;
            public int VM_Alert_TC_Count;

            public double ORT_Set_Stable;
            public DeviceOrientation ORT_Alert_Correct;

            public double NZG_Set_Threshold, NZG_Set_Durration;
            public int NZG_Alert_Count;

            public double PW_Set_Baseline, PW_Set_Threshold;
            public PW_SortBy PW_Set_SortBy;
            public double PW_Set_NZG_Threshold, PW_Set_NZG_Durration, PW_Set_NZG_Time;
            public double PW_Alert_Peak, PW_Alert_Durration, PW_Alert_DeltaV;
            public PW_Logic_OP PW_Alert_Logic_OP;
            public bool PW_Alert_NZG;

            public double TEMP_Alert_Low, TEMP_Alert_High;

            public ER_Trigger_Start ER_Set_Trigger_Start;
            public ER_Trigger_Stop ER_Set_Trigger_Stop;
            public double ER_Set_Threshold, ER_Set_Durration, ER_Set_PreTrig_Time, ER_Set_Record_Time;

            /// <summary>
            /// valid starts false so a config counts as valid only after a record parses. The flag
            /// objects are created here because ParseDeviceConfig and Transfer write into them
            /// rather than replacing them.
            /// </summary>
            public DeviceConfig() {
                valid = false;
                Notes = "";
                // One second per record, which goes to the device as 100 hundredths.
                Epoch = 1.0;
                // The 3840 recorder pages from page 256 on, split evenly.
                Data_Flash_Max_Pages = 1920;
                Event_Flash_Max_Pages = 1920;
                Measurement_Enable = new DeviceMeasurements();
                Alert_Enable = new DeviceAlerts();
                ORT_Alert_Correct = new DeviceOrientation();
            }

            /// <summary>
            /// Counts the bits of one epoch record under this config by running Transfer on a
            /// BitField with no array, which moves Position without changing the throwaway record.
            /// With only XAxis_Max, XAxis_Min and Temperature measured and only the XAxis_Max alert
            /// enabled, this is 12 + 12 + 16 + 1 = 41.
            /// </summary>
            public int DataRecordBitSize() {
                BitField bits = new BitField(null, false);

                new EpochDataRecord().Transfer(bits, this);

                return bits.Position;
            }

            public override string ToString() {
                string ret = "";

                // Lists every public field by reflection, one "name = value" line each. Flag
                // objects become the names of their set flags, orientations their OrtString, and
                // other values use their own ToString.
                foreach (FieldInfo f in GetType().GetFields()) {
                    object v = f.GetValue(this);
                    if (v is DeviceMeasurements || v is DeviceAlerts) v = FlagList(v, " ");
                    if (v is DeviceOrientation) v = ((DeviceOrientation)v).OrtString();
                    ret += String.Format("{0} = {1}\n", f.Name, v);
                }

                return ret;
            }

            /// <summary>
            /// Record layout, 399 bytes, big-endian: CRC over the rest; remote start (1) at 2,
            /// delayed start in seconds (4) at 3; recorder enables (1+1), their page maxima (2+2),
            /// epoch in hundredths (4), range (1), measurement and alert bits (4+4); then the
            /// settings from 26 on: g, seconds and m/s values as signed hundredths (2),
            /// temperatures in 1/128 degree (2), counts (2), delta-V alert in hundredths (4),
            /// enums, flags and orientation (1); the 256-byte notes last.
            /// </summary>
            internal byte[] ToRecord() {
                // The calls below must stay in exactly the order ParseDeviceConfig reads them,
                // since no field carries a tag or length.
                SensorDevice.cmdmaker c = new SensorDevice.cmdmaker();

                c.add_bool_u8(Remote_Start);
                c.add_u32(Delayed_Start);
                c.add_bool_u8(Data_Enable);
                c.add_bool_u8(Event_Enable);
                c.add_u16((UInt16)Data_Flash_Max_Pages);
                c.add_u16((UInt16)Event_Flash_Max_Pages);
                // Epoch goes out in hundredths of a second, rounded: 0.25 s becomes 25 and 1.0 s
                // becomes 100, and anything finer is lost.
                c.add_u32((UInt32)Math.Round(Epoch * 100.0));
                c.add_u8(Accel_Range);
                // Both flag objects go out as their raw 32-bit words, so the bit positions are
                // those of DeviceMeasurements and DeviceAlerts.
                c.add_u32(Measurement_Enable.Bits);
                c.add_u32(Alert_Enable.Bits);

                // Each axis block is 20 bytes: coupling (1), rate (2), abs flag (1), three
                // threshold-count settings (6), four alert limits (8) and the count limit (2). X
                // starts at offset 26, Y at 46 and Z at 66.
                c.add_u8((byte)XAS_Set_Coupling); AddH(c, XAS_Set_Rate); c.add_bool_u8(XAS_Set_Abs_Enable);
                AddH(c, XAS_Set_TC_Max); AddH(c, XAS_Set_TC_Min); AddH(c, XAS_Set_TC_Duration);
                AddH(c, XAS_Alert_Max); AddH(c, XAS_Alert_Min); AddH(c, XAS_Alert_Average_Min); AddH(c, XAS_Alert_Average_Max);
                c.add_u16((UInt16)XAS_Alert_TC_Count);
                c.add_u8((byte)YAS_Set_Coupling); AddH(c, YAS_Set_Rate); c.add_bool_u8(YAS_Set_Abs_Enable);
                AddH(c, YAS_Set_TC_Max); AddH(c, YAS_Set_TC_Min); AddH(c, YAS_Set_TC_Duration);
                AddH(c, YAS_Alert_Max); AddH(c, YAS_Alert_Min); AddH(c, YAS_Alert_Average_Min); AddH(c, YAS_Alert_Average_Max);
                c.add_u16((UInt16)YAS_Alert_TC_Count);
                c.add_u8((byte)ZAS_Set_Coupling); AddH(c, ZAS_Set_Rate); c.add_bool_u8(ZAS_Set_Abs_Enable);
                AddH(c, ZAS_Set_TC_Max); AddH(c, ZAS_Set_TC_Min); AddH(c, ZAS_Set_TC_Duration);
                AddH(c, ZAS_Alert_Max); AddH(c, ZAS_Alert_Min); AddH(c, ZAS_Alert_Average_Min); AddH(c, ZAS_Alert_Average_Max);
                c.add_u16((UInt16)ZAS_Alert_TC_Count);

                // The vector-magnitude block is 13 bytes from offset 86; it has a max and an
                // average but no min.
                AddH(c, VM_Set_Baseline); c.add_bool_u8(VM_Set_Abs_Enable); AddH(c, VM_Set_TC_Max); AddH(c, VM_Set_TC_Duration);
                AddH(c, VM_Alert_Max); AddH(c, VM_Alert_Average); c.add_u16((UInt16)VM_Alert_TC_Count);

                // Orientation block at 99: the stable setting (2), then the alert orientation's
                // raw byte.
                AddH(c, ORT_Set_Stable); c.add_u8(ORT_Alert_Correct.Ort);

                // Near-zero-g block, 6 bytes from offset 102.
                AddH(c, NZG_Set_Threshold); AddH(c, NZG_Set_Durration); c.add_u16((UInt16)NZG_Alert_Count);

                // Peak-width block, 21 bytes from offset 108; the delta-V alert is the only
                // setting widened to 4 bytes.
                AddH(c, PW_Set_Baseline); AddH(c, PW_Set_Threshold); c.add_u8((byte)PW_Set_SortBy);
                AddH(c, PW_Set_NZG_Threshold); AddH(c, PW_Set_NZG_Durration); AddH(c, PW_Set_NZG_Time);
                // Delta-V in hundredths as an unsigned 32-bit value, so 12.34 becomes 1234, and it
                // is not held to AddH's 16-bit range.
                AddH(c, PW_Alert_Peak); AddH(c, PW_Alert_Durration); c.add_u32((UInt32)Math.Round(PW_Alert_DeltaV * 100.0));
                c.add_u8((byte)PW_Alert_Logic_OP); c.add_bool_u8(PW_Alert_NZG);

                // The two temperatures take 4 bytes at offset 129.
                c.add_s16(SensorDevice.ConvertTemperatureS16(TEMP_Alert_Low));
                c.add_s16(SensorDevice.ConvertTemperatureS16(TEMP_Alert_High));

                // Event-recorder block, 10 bytes from offset 133: the two trigger bytes, then four
                // hundredths values.
                c.add_u8((byte)ER_Set_Trigger_Start); c.add_u8((byte)ER_Set_Trigger_Stop);
                AddH(c, ER_Set_Threshold); AddH(c, ER_Set_Durration); AddH(c, ER_Set_PreTrig_Time); AddH(c, ER_Set_Record_Time);

                // Notes fill the last 256 bytes, offsets 143 to 398.
                c.add_string(Notes, 256);

                return c.ToArrayCRC();
            }

            /// <summary>
            /// Reads what ToRecord writes, in the same order. On a CRC mismatch, or blank FRAM,
            /// the fields keep their defaults and valid stays false.
            /// </summary>
            internal void ParseDeviceConfig(byte[] data, int idx) {
                // p starts past the 2-byte CRC, and every helper below moves it past what it
                // reads.
                int p = idx + 2;

                // A record that fails returns before any field changes, so earlier values survive.
                if (!RecordOk(data, idx, RECORD_SIZE)) return;

                Remote_Start = data[p++] != 0;
                Delayed_Start = U32(data, ref p);
                Data_Enable = data[p++] != 0;
                Event_Enable = data[p++] != 0;
                Data_Flash_Max_Pages = U16(data, ref p);
                Event_Flash_Max_Pages = U16(data, ref p);
                // Reverses the hundredths encoding: 25 reads back as 0.25.
                Epoch = U32(data, ref p) / 100.0;
                Accel_Range = data[p++];
                // Writes into the existing flag objects rather than replacing them, so references
                // that callers hold see the new bits.
                Measurement_Enable.Bits = U32(data, ref p);
                Alert_Enable.Bits = U32(data, ref p);

                // Enum bytes are cast without a range check, so a byte outside the enum's members
                // comes back as that bare number.
                XAS_Set_Coupling = (AxisCoupling)data[p++]; XAS_Set_Rate = H(data, ref p); XAS_Set_Abs_Enable = data[p++] != 0;
                XAS_Set_TC_Max = H(data, ref p); XAS_Set_TC_Min = H(data, ref p); XAS_Set_TC_Duration = H(data, ref p);
                XAS_Alert_Max = H(data, ref p); XAS_Alert_Min = H(data, ref p); XAS_Alert_Average_Min = H(data, ref p); XAS_Alert_Average_Max = H(data, ref p);
                XAS_Alert_TC_Count = U16(data, ref p);
                YAS_Set_Coupling = (AxisCoupling)data[p++]; YAS_Set_Rate = H(data, ref p); YAS_Set_Abs_Enable = data[p++] != 0;
                YAS_Set_TC_Max = H(data, ref p); YAS_Set_TC_Min = H(data, ref p); YAS_Set_TC_Duration = H(data, ref p);
                YAS_Alert_Max = H(data, ref p); YAS_Alert_Min = H(data, ref p); YAS_Alert_Average_Min = H(data, ref p); YAS_Alert_Average_Max = H(data, ref p);
                YAS_Alert_TC_Count = U16(data, ref p);
                ZAS_Set_Coupling = (AxisCoupling)data[p++]; ZAS_Set_Rate = H(data, ref p); ZAS_Set_Abs_Enable = data[p++] != 0;
                ZAS_Set_TC_Max = H(data, ref p); ZAS_Set_TC_Min = H(data, ref p); ZAS_Set_TC_Duration = H(data, ref p);
                ZAS_Alert_Max = H(data, ref p); ZAS_Alert_Min = H(data, ref p); ZAS_Alert_Average_Min = H(data, ref p); ZAS_Alert_Average_Max = H(data, ref p);
                ZAS_Alert_TC_Count = U16(data, ref p);

                VM_Set_Baseline = H(data, ref p); VM_Set_Abs_Enable = data[p++] != 0; VM_Set_TC_Max = H(data, ref p); VM_Set_TC_Duration = H(data, ref p);
                VM_Alert_Max = H(data, ref p); VM_Alert_Average = H(data, ref p); VM_Alert_TC_Count = U16(data, ref p);

                ORT_Set_Stable = H(data, ref p); ORT_Alert_Correct.Ort = data[p++];

                NZG_Set_Threshold = H(data, ref p); NZG_Set_Durration = H(data, ref p); NZG_Alert_Count = U16(data, ref p);

                PW_Set_Baseline = H(data, ref p); PW_Set_Threshold = H(data, ref p); PW_Set_SortBy = (PW_SortBy)data[p++];
                PW_Set_NZG_Threshold = H(data, ref p); PW_Set_NZG_Durration = H(data, ref p); PW_Set_NZG_Time = H(data, ref p);
                PW_Alert_Peak = H(data, ref p); PW_Alert_Durration = H(data, ref p); PW_Alert_DeltaV = U32(data, ref p) / 100.0;
                PW_Alert_Logic_OP = (PW_Logic_OP)data[p++]; PW_Alert_NZG = data[p++] != 0;

                // Both temperatures are read at fixed offsets from p, so p is moved past them by
                // hand just after.
                TEMP_Alert_Low = SensorDevice.ConvertTemperature(ttrbase.ExtractS16(data, p));
                TEMP_Alert_High = SensorDevice.ConvertTemperature(ttrbase.ExtractS16(data, p + 2));
                p += 4;

                ER_Set_Trigger_Start = (ER_Trigger_Start)data[p++]; ER_Set_Trigger_Stop = (ER_Trigger_Stop)data[p++];
                ER_Set_Threshold = H(data, ref p); ER_Set_Durration = H(data, ref p); ER_Set_PreTrig_Time = H(data, ref p); ER_Set_Record_Time = H(data, ref p);

                // Notes are read at offset 143, the last item, which ends the record at 399.
                Notes = ttrbase.ExtractString(data, p, 256);

                valid = true;
            }

            /// <summary>
            /// .snr form: the valid flag and the FRAM record.
            /// </summary>
            public void Serialize(Stream stream) {
                BinaryWriter w = Writer(stream);
                // The valid flag comes first, then the bytes ToRecord builds. Deserialize reads
                // RECORD_SIZE bytes back, so that output must be exactly that long for later
                // records to line up.
                w.Write(valid);
                w.Write(ToRecord());
                w.Flush();
            }

            public void Deserialize(Stream stream) {
                BinaryReader r = Reader(stream);
                // valid needs both the stored flag and a record that passes RecordOk, so a config
                // saved while invalid stays invalid even though its bytes parse.
                bool stored = r.ReadBoolean();
                // The bytes stand alone here, CRC first, so parsing starts at index 0.
                ParseDeviceConfig(r.ReadBytes(RECORD_SIZE), 0);
                valid = valid && stored;
            }

            /// <summary>
            /// Stores signed hundredths in 16 bits, rounded: 1.5 becomes 150 and -0.25 becomes -25,
            /// and values that fit lie between -327.68 and 327.67. Math.Round sends halves to the
            /// even neighbour, so 0.125 gives 12.
            /// </summary>
            static void AddH(SensorDevice.cmdmaker c, double value) {
                c.add_s16((Int16)Math.Round(value * 100.0));
            }

            /// <summary>
            /// Moves p past the field first, then reads at the old position; a raw 150 gives 1.5
            /// and a raw -25 gives -0.25.
            /// </summary>
            static double H(byte[] data, ref int p) {
                p += 2;
                return ttrbase.ExtractS16(data, p - 2) / 100.0;
            }

            /// <summary>
            /// Unsigned 16-bit read at p, with p moved on by 2.
            /// </summary>
            static int U16(byte[] data, ref int p) {
                p += 2;
                return ttrbase.ExtractU16(data, p - 2);
            }

            /// <summary>
            /// Unsigned 32-bit read at p, with p moved on by 4.
            /// </summary>
            static UInt32 U32(byte[] data, ref int p) {
                p += 4;
                return ttrbase.ExtractU32(data, p - 4);
            }
        }

        /// <summary>
        /// Which measurements each epoch record holds; bit n is the n-th property below.
        /// </summary>
        public class DeviceMeasurements {
            /// <summary>
            /// Bits 0 to 21 have names below; higher bits are never set by the properties, but the
            /// whole word goes to the device in ToRecord.
            /// </summary>
            internal UInt32 Bits;

            /// <summary>
            /// Setting XAxis_Max and YAxis_Average, bits 0 and 6, gives Bits 0x41.
            /// </summary>
            public bool XAxis_Max { get { return Get(0); } set { Set(0, value); } }
            public bool XAxis_Min { get { return Get(1); } set { Set(1, value); } }
            public bool XAxis_Average { get { return Get(2); } set { Set(2, value); } }
            public bool XAxis_ThresholdCount { get { return Get(3); } set { Set(3, value); } }
            public bool YAxis_Max { get { return Get(4); } set { Set(4, value); } }
            public bool YAxis_Min { get { return Get(5); } set { Set(5, value); } }
            public bool YAxis_Average { get { return Get(6); } set { Set(6, value); } }
            public bool YAxis_ThresholdCount { get { return Get(7); } set { Set(7, value); } }
            public bool ZAxis_Max { get { return Get(8); } set { Set(8, value); } }
            public bool ZAxis_Min { get { return Get(9); } set { Set(9, value); } }
            public bool ZAxis_Average { get { return Get(10); } set { Set(10, value); } }
            public bool ZAxis_ThresholdCount { get { return Get(11); } set { Set(11, value); } }
            public bool VM_Max { get { return Get(12); } set { Set(12, value); } }
            public bool VM_Average { get { return Get(13); } set { Set(13, value); } }
            public bool VM_ThresholdCount { get { return Get(14); } set { Set(14, value); } }
            public bool Orientation { get { return Get(15); } set { Set(15, value); } }
            public bool Temperature { get { return Get(16); } set { Set(16, value); } }
            public bool Near_ZeroG_Count { get { return Get(17); } set { Set(17, value); } }
            public bool Near_ZeroG_MaxDuration { get { return Get(18); } set { Set(18, value); } }
            public bool Peak_Width { get { return Get(19); } set { Set(19, value); } }
            public bool Button_Press { get { return Get(20); } set { Set(20, value); } }
            public bool Battery_Voltage { get { return Get(21); } set { Set(21, value); } }

            /// <summary>
            /// 1u keeps the shift unsigned, so bit 31 works too.
            /// </summary>
            bool Get(int n) { return (Bits & (1u << n)) != 0; }
            void Set(int n, bool value) { if (value) Bits |= 1u << n; else Bits &= ~(1u << n); }
        }

        /// <summary>
        /// Alert flags: the device's (GetAlerts), the enabled ones (DeviceConfig.Alert_Enable) and
        /// a record's (EpochDataRecord.Alerts); bit n is the n-th property below.
        /// </summary>
        public class DeviceAlerts {
            /// <summary>
            /// Bits 0 to 22 have names, but Transfer checks all 32, so any higher bit set in
            /// Alert_Enable still takes one bit in each record.
            /// </summary>
            internal UInt32 Bits;

            public bool XAxis_Max { get { return Get(0); } set { Set(0, value); } }
            public bool XAxis_Min { get { return Get(1); } set { Set(1, value); } }
            public bool XAxis_Average { get { return Get(2); } set { Set(2, value); } }
            public bool XAxis_ThresholdCount { get { return Get(3); } set { Set(3, value); } }
            public bool YAxis_Max { get { return Get(4); } set { Set(4, value); } }
            public bool YAxis_Min { get { return Get(5); } set { Set(5, value); } }
            public bool YAxis_Average { get { return Get(6); } set { Set(6, value); } }
            public bool YAxis_ThresholdCount { get { return Get(7); } set { Set(7, value); } }
            public bool ZAxis_Max { get { return Get(8); } set { Set(8, value); } }
            public bool ZAxis_Min { get { return Get(9); } set { Set(9, value); } }
            public bool ZAxis_Average { get { return Get(10); } set { Set(10, value); } }
            public bool ZAxis_ThresholdCount { get { return Get(11); } set { Set(11, value); } }
            public bool VM_Max { get { return Get(12); } set { Set(12, value); } }
            public bool VM_Average { get { return Get(13); } set { Set(13, value); } }
            public bool VM_ThresholdCount { get { return Get(14); } set { Set(14, value); } }
            public bool Orientation { get { return Get(15); } set { Set(15, value); } }
            public bool Temperature_Low { get { return Get(16); } set { Set(16, value); } }
            public bool Temperature_High { get { return Get(17); } set { Set(17, value); } }
            public bool Near_ZeroG { get { return Get(18); } set { Set(18, value); } }
            public bool Peak_Width { get { return Get(19); } set { Set(19, value); } }
            public bool Full_Data { get { return Get(20); } set { Set(20, value); } }
            public bool Full_Event { get { return Get(21); } set { Set(21, value); } }
            public bool Power_Cycle { get { return Get(22); } set { Set(22, value); } }

            /// <summary>
            /// Internal so Transfer can walk the bits by index instead of by name.
            /// </summary>
            internal bool Get(int n) { return (Bits & (1u << n)) != 0; }
            internal void Set(int n, bool value) { if (value) Bits |= 1u << n; else Bits &= ~(1u << n); }

            /// <summary>
            /// Names appear in the order reflection returns the properties, and no flags set gives
            /// an empty list.
            /// </summary>
            public string AlertString() {
                return FlagList(this, " - ");
            }

            public override string ToString() {
                // With Temperature_High and Power_Cycle set, bits 17 and 22, the word prints as
                // 00420000, followed by those two names.
                return String.Format("Alerts = {0:X8} - {1}\n", Bits, AlertString());
            }

            /// <summary>
            /// Only the version word and the raw 32-bit word are written; Deserialize reads them
            /// back the same way.
            /// </summary>
            public void Serialize(Stream stream) {
                BinaryWriter w = Writer(stream);
                w.Write(Bits);
                w.Flush();
            }

            public void Deserialize(Stream stream) {
                Bits = Reader(stream).ReadUInt32();
            }
        }

        /// <summary>
        /// Adds no members; Transfer and ParseDeviceConfig use its Ort byte.
        /// </summary>
        public class DeviceOrientation : SensorDevice.Orientation {
        }

        public class DevicePassword : SensorDevice.DevicePassword {
        }

        public class DeviceCaps : SensorDevice.DeviceCaps {
            /// <summary>
            /// Writes the version word, then valid, Accelerometer and FlashDevice; Deserialize
            /// reads them back in this order as a bool and two bytes.
            /// </summary>
            public void Serialize(Stream stream) {
                BinaryWriter w = Writer(stream);
                w.Write(valid);
                w.Write(Accelerometer);
                w.Write(FlashDevice);
                w.Flush();
            }

            public void Deserialize(Stream stream) {
                BinaryReader r = Reader(stream);
                valid = r.ReadBoolean();
                Accelerometer = r.ReadByte();
                FlashDevice = r.ReadByte();
            }
        }

        public class DeviceInfo : SensorDevice.DeviceInfo {
            /// <summary>
            /// BinaryWriter length-prefixes each string, which ReadString expects on the way back.
            /// A null SerialNumber or DateOfManufacture makes Write throw.
            /// </summary>
            public void Serialize(Stream stream) {
                BinaryWriter w = Writer(stream);
                w.Write(valid);
                w.Write(SerialNumber);
                w.Write(DateOfManufacture);
                w.Write(DeviceRev);
                w.Flush();
            }

            public void Deserialize(Stream stream) {
                BinaryReader r = Reader(stream);
                valid = r.ReadBoolean();
                SerialNumber = r.ReadString();
                DateOfManufacture = r.ReadString();
                DeviceRev = r.ReadByte();
            }
        }

        public class DeviceCal : SensorDevice.DeviceCal {
            /// <summary>
            /// Returns the 24 calibration arrays themselves, not copies. The fixed order here,
            /// shared by Serialize and Deserialize, sets the stream layout.
            /// </summary>
            Int16[][] Tables() {
                return new Int16[][] {
                    OffsetX1, SlopeX1, OffsetY1, SlopeY1, OffsetZ1, SlopeZ1,
                    OffsetX2, SlopeX2, OffsetY2, SlopeY2, OffsetZ2, SlopeZ2,
                    OffsetX3, SlopeX3, OffsetY3, SlopeY3, OffsetZ3, SlopeZ3,
                    OffsetX4, SlopeX4, OffsetY4, SlopeY4, OffsetZ4, SlopeZ4 };
            }

            public void Serialize(Stream stream) {
                BinaryWriter w = Writer(stream);
                w.Write(valid);
                w.Write(Temperature);
                w.Write(LowBatThreshold);
                // Array lengths are not written, so reading back needs arrays of the same lengths
                // already in place.
                foreach (Int16[] table in Tables())
                    foreach (Int16 v in table) w.Write(v);
                w.Write(CalDate.ToBinary());
                w.Write(CalType);
                w.Flush();
            }

            public void Deserialize(Stream stream) {
                BinaryReader r = Reader(stream);
                valid = r.ReadBoolean();
                Temperature = r.ReadInt16();
                LowBatThreshold = r.ReadUInt16();
                // Fills the existing arrays in place, each up to its current length; a null array
                // throws.
                foreach (Int16[] table in Tables())
                    for (int i = 0; i < table.Length; i++) table[i] = r.ReadInt16();
                CalDate = DateTime.FromBinary(r.ReadInt64());
                CalType = r.ReadByte();
            }
        }

        /// <summary>
        /// One epoch's measurements. Transfer fills only the fields the given DeviceConfig enables,
        /// and the rest keep whatever they held.
        /// </summary>
        public class EpochDataRecord : SensorDevice.DataRecord {
            public double X_Max, X_Min, X_Average;
            public double Y_Max, Y_Min, Y_Average;
            public double Z_Max, Z_Min, Z_Average;
            public int X_ThresholdCount, Y_ThresholdCount, Z_ThresholdCount;
            public double VM_Max, VM_Average;
            public int VM_ThresholdCount;
            public DeviceOrientation First_Orientation, Orientation;
            public double Temperature;
            public int Near_ZeroG_Count;
            public double Near_ZeroG_MaxDurration;
            public double Peak_Width_Peak, Peak_Width_Durration, Peak_Width_DeltaV;
            public bool Peak_Width_Near_ZeroG;
            public bool Button_Press;
            public double Battery_Voltage;
            public DeviceAlerts Alerts;

            public EpochDataRecord()
                : base() {
                // Created here because Transfer sets their Ort and bits in place instead of
                // creating them.
                First_Orientation = new DeviceOrientation();
                Orientation = new DeviceOrientation();
                Alerts = new DeviceAlerts();
            }

            /// <summary>
            /// The record as the device packs it, most significant bit first, only what the
            /// config enables, in this order: per axis max, min, average (12-bit signed hundredths
            /// of g) and threshold count (16); VM max and average (12-bit hundredths) and threshold
            /// count (16); first and last orientation (7 + 7); temperature (16-bit signed
            /// 1/128 degree); near-zero-g count (16) and longest duration (16-bit hundredths of a
            /// second); peak width peak, duration and delta-V (16-bit hundredths each) and its
            /// near-zero-g flag (1); button press (1); battery (12-bit hundredths of a volt); then
            /// one bit per enabled alert, in DeviceAlerts bit order. Reads or writes as bits does.
            /// </summary>
            internal void Transfer(BitField bits, DeviceConfig config) {
                // In read mode each call returns the decoded value; in write and count mode it
                // returns the field unchanged, so one assignment serves all three modes.
                DeviceMeasurements m = config.Measurement_Enable;

                // An X_Max of -0.5 g goes out as -50 in 12 bits, 0xFCE, and reads back as 4046 -
                // 4096 = -50, so -0.5. Twelve signed bits hold -20.48 to 20.47 g.
                if (m.XAxis_Max) X_Max = bits.Scaled(X_Max, 12, 100.0, true);
                if (m.XAxis_Min) X_Min = bits.Scaled(X_Min, 12, 100.0, true);
                if (m.XAxis_Average) X_Average = bits.Scaled(X_Average, 12, 100.0, true);
                if (m.XAxis_ThresholdCount) X_ThresholdCount = (int)bits.Bits(X_ThresholdCount, 16, false);
                if (m.YAxis_Max) Y_Max = bits.Scaled(Y_Max, 12, 100.0, true);
                if (m.YAxis_Min) Y_Min = bits.Scaled(Y_Min, 12, 100.0, true);
                if (m.YAxis_Average) Y_Average = bits.Scaled(Y_Average, 12, 100.0, true);
                if (m.YAxis_ThresholdCount) Y_ThresholdCount = (int)bits.Bits(Y_ThresholdCount, 16, false);
                if (m.ZAxis_Max) Z_Max = bits.Scaled(Z_Max, 12, 100.0, true);
                if (m.ZAxis_Min) Z_Min = bits.Scaled(Z_Min, 12, 100.0, true);
                if (m.ZAxis_Average) Z_Average = bits.Scaled(Z_Average, 12, 100.0, true);
                if (m.ZAxis_ThresholdCount) Z_ThresholdCount = (int)bits.Bits(Z_ThresholdCount, 16, false);
                // Vector magnitude is unsigned, so 12 bits hold 0 to 40.95.
                if (m.VM_Max) VM_Max = bits.Scaled(VM_Max, 12, 100.0, false);
                if (m.VM_Average) VM_Average = bits.Scaled(VM_Average, 12, 100.0, false);
                if (m.VM_ThresholdCount) VM_ThresholdCount = (int)bits.Bits(VM_ThresholdCount, 16, false);
                if (m.Orientation) {
                    // Only the low 7 bits of each Ort byte are written or read; a higher bit is
                    // dropped.
                    First_Orientation.Ort = (byte)bits.Bits(First_Orientation.Ort, 7, false);
                    Orientation.Ort = (byte)bits.Bits(Orientation.Ort, 7, false);
                }
                // Signed 1/128 degree in 16 bits: 25.5 becomes 3264.
                if (m.Temperature) Temperature = bits.Scaled(Temperature, 16, 128.0, true);
                if (m.Near_ZeroG_Count) Near_ZeroG_Count = (int)bits.Bits(Near_ZeroG_Count, 16, false);
                if (m.Near_ZeroG_MaxDuration) Near_ZeroG_MaxDurration = bits.Scaled(Near_ZeroG_MaxDurration, 16, 100.0, false);
                if (m.Peak_Width) {
                    Peak_Width_Peak = bits.Scaled(Peak_Width_Peak, 16, 100.0, false);
                    Peak_Width_Durration = bits.Scaled(Peak_Width_Durration, 16, 100.0, false);
                    Peak_Width_DeltaV = bits.Scaled(Peak_Width_DeltaV, 16, 100.0, false);
                    // Booleans pass through Bits as 0 or 1 in a single bit.
                    Peak_Width_Near_ZeroG = bits.Bits(Peak_Width_Near_ZeroG ? 1 : 0, 1, false) != 0;
                }
                if (m.Button_Press) Button_Press = bits.Bits(Button_Press ? 1 : 0, 1, false) != 0;
                if (m.Battery_Voltage) Battery_Voltage = bits.Scaled(Battery_Voltage, 12, 100.0, false);
                // Alert bits follow the measurements, lowest enabled bit first. An alert that is
                // not enabled keeps its previous value in Alerts.
                for (int n = 0; n < 32; n++) {
                    if (config.Alert_Enable.Get(n)) Alerts.Set(n, bits.Bits(Alerts.Get(n) ? 1 : 0, 1, false) != 0);
                }
            }

            /// <summary>
            /// .snr form: valid, the time stamp and the record packed as on the device, in whole
            /// bytes.
            /// </summary>
            public void Serialize(Stream stream, DeviceConfig config) {
                BinaryWriter w = Writer(stream);
                // The byte count rounds the bit count up, so 41 bits need 6 bytes, and the unused
                // low bits of the last byte stay zero. The fresh zeroed array matters, because
                // writing only sets bits.
                byte[] data = new byte[(config.DataRecordBitSize() + 7) / 8];

                // Packs the record before anything follows the version word; then come valid, the
                // time stamp and these bytes.
                Transfer(new BitField(data, true), config);
                w.Write(valid);
                w.Write(TimeStamp.ToBinary());
                w.Write(data);
                w.Flush();
            }

            public void Deserialize(Stream stream, DeviceConfig config) {
                BinaryReader r = Reader(stream);

                valid = r.ReadBoolean();
                TimeStamp = DateTime.FromBinary(r.ReadInt64());
                // The record bytes carry no length or layout of their own, so this needs the same
                // config as Serialize had. Any other config reads a different byte count and
                // misplaces every field.
                Transfer(new BitField(r.ReadBytes((config.DataRecordBitSize() + 7) / 8), false), config);
            }
        }

        public class RawDataRecord : SensorDevice.RawDataRecord {
            public bool Trigger;	//The sample the event was triggered at

            /// <summary>
            /// The 5 bytes ParseDataRecord reads: the three 12-bit counts, X, Y, Z, packed in
            /// order.
            /// </summary>
            public byte[] CreateDataRecord() {
                // X 0xABC, Y 0x123 and Z 0x456 give AB C1 23 45 60, with the low nibble of the
                // last byte left zero. Only the low 12 bits of each count are kept.
                return new byte[] {
                    (byte)(XCount >> 4), (byte)((XCount << 4) | ((YCount >> 8) & 0x0F)), (byte)YCount,
                    (byte)(ZCount >> 4), (byte)(ZCount << 4) };
            }
        }

        /// <summary>
        /// Walks a byte array bit by bit, most significant bit first, reading or writing; with no
        /// array it only counts the bits.
        /// </summary>
        internal class BitField {
            /// <summary>
            /// Null means only counting bits.
            /// </summary>
            byte[] data;
            /// <summary>
            /// True to set bits in data, false to read them.
            /// </summary>
            bool write;
            /// <summary>
            /// Bit index from the start of data, where bit 0 is the top bit of byte 0. It keeps
            /// growing across calls, so one BitField walks a whole record.
            /// </summary>
            public int Position;

            public BitField(byte[] data, bool write) {
                this.data = data;
                this.write = write;
                Position = 0;
            }

            /// <summary>
            /// Returns what was read (sign extended when signed), or value itself when writing or
            /// counting.
            /// </summary>
            public long Bits(long value, int bits, bool signed) {
                long ret = 0;

                // Walks value from its top bit down, one position per bit; Position 10, for
                // example, is byte 1 with mask 0x20. Position also advances with no array, which
                // is how counting works.
                for (int i = bits - 1; i >= 0; i--, Position++) {
                    if (data == null) continue;
                    // Writing only ORs bits in, so target bits must start at zero; a 1 already
                    // there stays.
                    int mask = 0x80 >> (Position & 7);
                    if (!write) ret = (ret << 1) | ((data[Position >> 3] & mask) != 0 ? 1L : 0L);
                    else if (((value >> i) & 1) != 0) data[Position >> 3] |= (byte)mask;
                }
                // When writing or counting, the caller's value comes back unchanged.
                if (data == null || write) return value;
                // Sign extension: with 16 bits, a raw 0xFFFF (65535) has its top bit set and
                // becomes 65535 - 65536 = -1.
                if (signed && (ret >> (bits - 1)) != 0) ret -= 1L << bits;

                return ret;
            }

            /// <summary>
            /// A value kept as a whole number of 1/scale units.
            /// </summary>
            public double Scaled(double value, int bits, double scale, bool signed) {
                // Rounds to whole units first, so writing 1.234 at scale 100 stores 123, which
                // reads back as 1.23.
                long raw = Bits((long)Math.Round(value * scale), bits, signed);

                return (data == null || write) ? value : raw / scale;
            }
        }

        /// <summary>
        /// The .snr records start with a UInt16 version; this is version 0.
        /// </summary>
        static BinaryWriter Writer(Stream stream) {
            // The BinaryWriter is not disposed, since that would close the stream; each Serialize
            // flushes it instead, so later records can follow.
            BinaryWriter w = new BinaryWriter(stream);
            w.Write((UInt16)0);
            return w;
        }

        static BinaryReader Reader(Stream stream) {
            BinaryReader r = new BinaryReader(stream);
            // Any version other than 0 stops the read with BAD_SERIAL_STREAM before any field is
            // touched.
            if (r.ReadUInt16() != 0)
                throw new ttrbase.TTR_Exception("Deserialize: Unsupported serial stream", ttrbase.TTR_Exceptions.BAD_SERIAL_STREAM);
            return r;
        }

        /// <summary>
        /// A record is its CRC and data, as SensorDevice keeps them. Blank FRAM (all zero) would
        /// pass the CRC, which is 0 over zeros, so an all-zero record counts as not written.
        /// </summary>
        static bool RecordOk(byte[] data, int idx, int len) {
            // Only the bytes after the CRC are scanned, and the first nonzero one hands the
            // decision to the CRC compare. Data that is all zero counts as not written, even with
            // a nonzero CRC. For a 16-byte record the CRC covers bytes 2 to 15, which is 14 bytes.
            for (int i = idx + 2; i < idx + len; i++) {
                if (data[i] != 0) return ttrbase.ExtractU16(data, idx) == SensorDevice.computecrc16(data, idx + 2, len - 2);
            }

            return false;
        }

        /// <summary>
        /// The names of the flags that are set, joined by sep.
        /// </summary>
        static string FlagList(object flags, string sep) {
            List<string> names = new List<string>();

            // Every public property of flags is cast to bool, which suits DeviceMeasurements and
            // DeviceAlerts, whose public properties are all bool; any other property type makes
            // the cast throw.
            foreach (PropertyInfo p in flags.GetType().GetProperties()) {
                if ((bool)p.GetValue(flags, null)) names.Add(p.Name);
            }

            // No flags set gives an empty string.
            return String.Join(sep, names.ToArray());
        }
    }
}
