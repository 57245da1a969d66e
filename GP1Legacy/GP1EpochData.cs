/*
 * Holds one GP1 epoch recording as a plugin document and moves it between memory, a compressed
 * binary file, a CSV export and the host's views. Saving flattens the records into parallel arrays
 * and serializes them with the device objects into memory. It then writes a 15-byte SNR header
 * followed by the gzip of that memory. Loading reads the header, then deserializes the same
 * objects in the same order through a binder that limits which types may be created, and rebuilds
 * the records. SetChanged keeps the changed flag and the host notification in step, and the host
 * must be set before any view is shown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;
using System.Windows.Forms;
using PluginInterface;
using ObdaLin;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using ttr = Dormelia.SensorDevice;
using sdcomm = Dormelia.sdcomm;


namespace GP1Legacy
{
    /// <summary>
    /// Loaded and saved only as a whole, so the public data fields are expected to be consistent
    /// with each other. Save and export require RecordNotes to have one entry per element of
    /// RecordData.
    /// </summary>
    public class GP1EpochData : IDocument
    {
        /// <summary>
        /// Written into every saved header. CanOpenFile also accepts this value minus one, the
        /// older layout without a creation time.
        /// </summary>
        const uint SNR_File_Header_Version = 2;
        const uint SNR_Device_GP1Legacy = 1;
        const uint SNR_FileType_GP1LegacyEpochData = 1;
        /// <summary>
        /// Error code carried by the SNR_Exception thrown when the epoch byte count disagrees with
        /// the stored record count.
        /// </summary>
        const int SNR_File_Error = 1;

        IHost mHost = null;
        ToolStripItem mDocumentMenu = null;
        List<ToolStripItem> mDocumentToolBar = null;

        GP1SummaryReport mSummary = new GP1SummaryReport();
        GP1DataView mDataView = new GP1DataView();

        /// <summary>
        /// Starts true, so a freshly created document counts as unsaved until SaveFile or OpenFile
        /// succeeds.
        /// </summary>
        bool mChanged = true;

        // document data
        public DateTime CreationTime = DateTime.UtcNow;
        /// <summary>
        /// Each record contributes exactly 21 bytes of Data to the saved file; Save and Load both
        /// use that fixed stride.
        /// </summary>
        public List<ttr.EpochDataRecord> RecordData = null;
        public ttr.DeviceCal DeviceCal = null;
        public ttr.DeviceConfig DeviceConfig = null;
        public sdcomm.DeviceIdentify DeviceID = null;
        public ttr.DeviceCaps DeviceCaps = null;
        public ttr.AlertFlags DeviceAlerts = null;
        public string[] RecordNotes = null;
        public string DeviceNotes = null;
        public ttr.DeviceInfo DeviceInfo = null;
        /// <summary>
        /// An empty string means no name yet. SaveFile then takes SuggestFileName, while ExportFile
        /// uses the suggestion only for that export.
        /// </summary>
        string mFileName = "";

        public GP1EpochData()
        {
            InitializeComponent();
        }

        public string DocumentName
        {
            get
            {
                return "GP1LegacyEpochData";
            }
        }

        public string DocumentFileName
        {
            get
            {
                return mFileName;
            }
            set
            {
                // Assigning the same name again neither marks the document changed nor notifies
                // the host.
                if (mFileName != value)
                {
                    mFileName = value;
                    SetChanged(true);
                }
            }
        }

        public void DataChanged()
        {
            SetChanged(true);
        }

        /// <summary>
        /// Notifies the host on every call, even when the flag does not change. Before a host is
        /// attached, only the flag is set.
        /// </summary>
        void SetChanged(bool ch)
        {
            mChanged = ch;
            if (mHost != null)
                mHost.DocumentNotify(DocumentNotifyConditions.DocumentChange);
        }

        public string SuggestFileName
        {
            get
            {
                string s = "";
                // Only a valid configuration with non-empty Notes supplies the name, passed
                // through StripFileName. If stripping leaves nothing, the timestamp fallback below
                // still applies.
                if (DeviceConfig != null && DeviceConfig.valid && DeviceConfig.Notes != "")
                    s = Utilities.StripFileName(DeviceConfig.Notes);
                if (s == "")
                    s = CreationTime.ToString("MMddyyyyHHmmss");
                return s;
            }
        }

        /// <summary>
        /// The serialization order here is the file format: Load_SNR_GP1_Epoch must read the same
        /// objects in exactly this order. Any field added or moved needs the same change on both
        /// sides.
        /// </summary>
        void Save_SNR_GP1_Epoch(string FileName,
                                        DateTime CreationTime,
                                        sdcomm.DeviceIdentify DeviceID,
                                        ttr.DeviceConfig DeviceConfig,
                                        string DeviceNotes,
                                        List<ttr.EpochDataRecord> RecordData,
                                        string[] RecordNotes,
                                        ttr.DeviceCal DeviceCal,
                                        ttr.DeviceCaps DeviceCaps,
                                        ttr.AlertFlags DeviceAlerts,
                                        ttr.DeviceInfo DeviceInfo)
        {
            BinaryFormatter formatter;
            Stream stream = null;
            GZipOutputStream zipStream = null;
            Stream dstream = null;

            // Packs the records end to end at 21 bytes each, so 3 records give 63 bytes. The
            // validity flags and timestamps go into parallel arrays with the same index.
            byte[] epochData = new byte[RecordData.Count * 21];
            bool[] recordValid = new bool[RecordData.Count];
            DateTime[] epochTime = new DateTime[RecordData.Count];
            for (int i = 0; i < RecordData.Count; i++) {
                Array.Copy(RecordData[i].Data, 0, epochData, i * 21, 21);
                recordValid[i] = RecordData[i].valid;
                epochTime[i] = RecordData[i].TimeStamp;
            }

            // write Data Stream
            try
            {
                formatter = new BinaryFormatter();
                dstream = new MemoryStream();
                formatter.Serialize(dstream, CreationTime);
                formatter.Serialize(dstream, DeviceID);
                formatter.Serialize(dstream, DeviceConfig);
                formatter.Serialize(dstream, DeviceNotes);
                formatter.Serialize(dstream, RecordData.Count);
                formatter.Serialize(dstream, epochData);
                formatter.Serialize(dstream, recordValid);
                formatter.Serialize(dstream, epochTime);
                formatter.Serialize(dstream, RecordNotes);
                formatter.Serialize(dstream, DeviceCal);
                formatter.Serialize(dstream, DeviceCaps);
                formatter.Serialize(dstream, DeviceAlerts);
                formatter.Serialize(dstream, DeviceInfo);
                // Rewinds the memory stream so its contents can be copied out. The buffer holds
                // the whole length, so the loop below normally copies everything in one read and
                // stops on the next read, which returns 0.
                dstream.Seek(0, SeekOrigin.Begin);
                byte[] buf = new byte[dstream.Length];

                // write fixed length header
                stream = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None);
                // The header goes out uncompressed and ahead of the gzip stream, so CanOpenFile
                // can identify the file without decompressing anything.
                Write_SNR_Header(stream, SNR_File_Header_Version, SNR_Device_GP1Legacy, SNR_FileType_GP1LegacyEpochData);

                // compressed data stream
                zipStream = new GZipOutputStream(stream);
                int Len = 0;
                while (true)
                {
                    Len = dstream.Read(buf, 0, buf.Length);
                    if (Len == 0)
                        break;
                    zipStream.Write(buf, 0, Len);
                }

            }
            finally
            {
                // The gzip stream is closed before the file stream so the compressed data is
                // finished before the file is closed.
                if (zipStream != null)
                    zipStream.Close();
                if (stream != null)
                    stream.Close();
                if (dstream != null)
                    dstream.Close();
            }
        }

        /// <summary>
        /// Writes "SNR" followed by the version, device and file type as 4-byte big-endian values,
        /// 3 + 4 + 4 + 4 = 15 bytes. For example, version 2 becomes the bytes 00 00 00 02.
        /// </summary>
        void Write_SNR_Header(Stream stream, uint version, uint Device, uint FileType)
        {
            byte[] buf = new byte[15];
            int pos = 0;

            buf[pos++] = (byte)'S';
            buf[pos++] = (byte)'N';
            buf[pos++] = (byte)'R';
            buf[pos++] = (byte)((version >> 24) & 0xFF);
            buf[pos++] = (byte)((version >> 16) & 0xFF);
            buf[pos++] = (byte)((version >> 8) & 0xFF);
            buf[pos++] = (byte)(version & 0xFF);

            buf[pos++] = (byte)((Device >> 24) & 0xFF);
            buf[pos++] = (byte)((Device >> 16) & 0xFF);
            buf[pos++] = (byte)((Device >> 8) & 0xFF);
            buf[pos++] = (byte)(Device & 0xFF);

            buf[pos++] = (byte)((FileType >> 24) & 0xFF);
            buf[pos++] = (byte)((FileType >> 16) & 0xFF);
            buf[pos++] = (byte)((FileType >> 8) & 0xFF);
            buf[pos++] = (byte)(FileType & 0xFF);

            stream.Write(buf, 0, pos);
        }

        public bool SaveFile()
        {
            // The suggested name stays in mFileName even if the save below fails, and taking it
            // does not call SetChanged.
            if (mFileName == "")
                mFileName = SuggestFileName;

            // make sure all the necessary saveFile items are valid
            if (DeviceCal == null ||
                DeviceConfig == null ||
                DeviceID == null ||
                DeviceCaps == null ||
                DeviceAlerts == null ||
                DeviceNotes == null ||
                DeviceInfo == null ||
                RecordData == null ||
                RecordNotes == null ||
                RecordData.Count != RecordNotes.Length)
            {
                MessagePopup.Show(null, String.Format("Could not save file {0}: missing data", mFileName));
                return false;
            }
            // DeviceID and DeviceAlerts are checked only for null above. Only these four objects
            // are checked for their valid flag.
            if (!DeviceCal.valid || !DeviceConfig.valid || !DeviceCaps.valid || !DeviceInfo.valid)
            {
                MessagePopup.Show(null, String.Format("Could not save file {0}: invalid data", mFileName));
                return false;
            }
            
            try
            {
                Save_SNR_GP1_Epoch(mFileName,
                                      CreationTime,
                                      DeviceID,
                                      DeviceConfig,
                                      DeviceNotes,
                                      RecordData,
                                      RecordNotes,
                                      DeviceCal,
                                      DeviceCaps,
                                      DeviceAlerts,
                                      DeviceInfo);
            }
            catch (Exception exp)
            {
                MessagePopup.Show(null, String.Format("Could not save file {0}: {1}", mFileName, exp.Message));
                return false;
            }
            // Reached only after the write succeeded, so a failed save leaves the document marked
            // as changed.
            SetChanged(false);
            return true;
        }

        public bool CanOpenFile(string FileName)
        {
            return CanOpenFile(FileName, false);
        }

        /// <summary>
        /// Accepts GP1 epoch headers of version 2 or 1. Any other device, type or version is
        /// refused, and the error popup is shown only when asked for.
        /// </summary>
        bool CanOpenFile(string FileName, bool ShowError)
        {
            SNRFileUtilities.SNRHeader sh = SNRFileUtilities.Read_SNR_FileHeader(FileName);
            if (sh.Compare(SNR_Device_GP1Legacy, SNR_FileType_GP1LegacyEpochData, SNR_File_Header_Version) ||
                sh.Compare(SNR_Device_GP1Legacy, SNR_FileType_GP1LegacyEpochData, SNR_File_Header_Version - 1))
                return true;

            if (ShowError)
                MessagePopup.Show(null, String.Format("Could not open file {0}, Unsupported file type: ({1}.{2}.{3}) {4}", FileName,
                                                      sh.Device,
                                                      sh.FileType,
                                                      sh.FileTypeVersion,
                                                      sh.Description));
            return false;
        }


        /// <summary>
        /// Installed on the BinaryFormatter during load, so every type named in the file passes
        /// through BindToType before any object is created.
        /// </summary>
        class ttrBinder : SerializationBinder
        {
            static readonly Assembly ttrAssembly = typeof(ttr.DeviceConfig).Assembly;
            static readonly Assembly sdcommAssembly = typeof(sdcomm.DeviceIdentify).Assembly;

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type toDeserialize = null;
                // Only this exact assembly string is rewritten. Other versions of the same
                // assembly keep their names and rely on the fallback lookup below.
                if (assemblyName == "ttr, Version=1.0.372.0, Culture=neutral, PublicKeyToken=null")
                    assemblyName = "ttr, Version=1.0.373.0, Culture=neutral, PublicKeyToken=cf45b3df6cf1541d";
                // The ttr assembly's classes now live in Dormelia, where its ttr class is SensorDevice.
                if (assemblyName.StartsWith("ttr,"))
                    typeName = typeName.Replace("Dormelia.ttr+", "Dormelia.SensorDevice+");
                // First tries the name as written. If that fails, it looks the bare type name up
                // in the two device assemblies.
                toDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
                if (toDeserialize == null)
                    toDeserialize = ttrAssembly.GetType(typeName) ?? sdcommAssembly.GetType(typeName);
                // A type that resolves nowhere, or resolves outside the permitted set, aborts the
                // whole load with a SerializationException, which OpenFile reports.
                if (toDeserialize == null || !IsPermitted(toDeserialize))
                    throw new SerializationException(String.Format("Unexpected type {0} in file", typeName));
                return toDeserialize;
            }

            /// <summary>
            /// Checks a type recursively. Arrays are judged by their element type. A generic type
            /// must be List&lt;&gt; or defined in one of the two device assemblies, and all of its
            /// type arguments must pass as well. So List&lt;EpochDataRecord&gt; passes, while
            /// Dictionary&lt;string,int&gt; fails on its definition. Anything else must come from
            /// those assemblies or be a primitive, an enum, string, DateTime, TimeSpan or decimal.
            /// </summary>
            static bool IsPermitted(Type t)
            {
                if (t.IsArray)
                    return IsPermitted(t.GetElementType());
                if (t.IsGenericType)
                {
                    Type def = t.GetGenericTypeDefinition();
                    if (def != typeof(List<>) && def.Assembly != ttrAssembly && def.Assembly != sdcommAssembly)
                        return false;
                    foreach (Type a in t.GetGenericArguments())
                        if (!IsPermitted(a))
                            return false;
                    return true;
                }
                if (t.Assembly == ttrAssembly || t.Assembly == sdcommAssembly)
                    return true;
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) ||
                       t == typeof(TimeSpan) || t == typeof(decimal);
            }
        }


        void Load_SNR_GP1_Epoch(string FileName,
                                                                  out DateTime CreationTime,
                                        out sdcomm.DeviceIdentify DeviceID,
                                        out ttr.DeviceConfig DeviceConfig,
                                        out string DeviceNotes,
                                        out List<ttr.EpochDataRecord> RecordData,
                                        out string[] RecordNotes,
                                        out ttr.DeviceCal DeviceCal,
                                        out ttr.DeviceCaps DeviceCaps,
                                        out ttr.AlertFlags DeviceAlerts,
                                        out ttr.DeviceInfo DeviceInfo)
        {
            BinaryFormatter formatter;
            Stream fs = null;
            GZipInputStream gs = null;
            BinaryReader inFile = null;
            try
            {
                fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                inFile = new BinaryReader(fs);

                // Read the version header
                SNRFileUtilities.SNRHeader sh = SNRFileUtilities.Read_SNR_Header(inFile);

                // The gzip reader wraps the same file stream at its current position, so the
                // header read must leave the stream just past the header.
                gs = new GZipInputStream(fs);
                formatter = new BinaryFormatter();
                formatter.Binder = new ttrBinder();
                // Version 1 files were written without a creation time, so one is invented at load
                // time. For every later version the creation time is the first object in the
                // stream.
                if (sh.FileTypeVersion == 1) {
                    CreationTime = DateTime.UtcNow;
                } else {
                    CreationTime = (DateTime)formatter.Deserialize(gs);
                }
                DeviceID = (sdcomm.DeviceIdentify)formatter.Deserialize(gs);
                DeviceConfig = (ttr.DeviceConfig)formatter.Deserialize(gs);
                DeviceNotes = (string)formatter.Deserialize(gs);
                int recordCount = (int)formatter.Deserialize(gs);
                byte[] epochData = (byte[])formatter.Deserialize(gs);
                bool[] recordValid = (bool[])formatter.Deserialize(gs);
                DateTime[] epochTime = (DateTime[])formatter.Deserialize(gs);
                RecordNotes = (string[])formatter.Deserialize(gs);
                DeviceCal = (ttr.DeviceCal)formatter.Deserialize(gs);
                DeviceCaps = (ttr.DeviceCaps)formatter.Deserialize(gs);
                DeviceAlerts = (ttr.AlertFlags)formatter.Deserialize(gs);
                DeviceInfo = (ttr.DeviceInfo)formatter.Deserialize(gs);

                // validate arrays
                if (epochData.Length / 21 != recordCount)
                    throw new SNR_Exception("File format incorrect", SNR_File_Error);

                // Each record is rebuilt from its 21-byte slice at offset i * 21. Its time and
                // validity come from the parallel arrays at the same index.
                RecordData = new List<ttr.EpochDataRecord>();
                for (int i = 0; i < recordCount; i++)
                {
                    ttr.EpochDataRecord data = new ttr.EpochDataRecord();
                    data.ParseDataRecord(epochData, i * 21);
                    // epochTime and recordValid are indexed by record number. If either is shorter
                    // than recordCount, an exception escapes to OpenFile, which reports it and leaves
                    // the document unchanged.
                    data.TimeStamp = epochTime[i];
                    data.valid = recordValid[i];
                    RecordData.Add(data);
                }
            }
            finally
            {
                // Closing the gzip reader first, then the file, runs whether the load finished or
                // threw.
                if (gs != null)
                    gs.Close();
                if (fs != null)
                    fs.Close();
            }

        }

        /// <summary>
        /// Everything is read into locals and copied to the fields only after the load returns. Any
        /// exception from the header check or the load is shown and returns false.
        /// </summary>
        public bool OpenFile(string FileName)
        {
            DateTime CreationTime = DateTime.UtcNow;
            List<ttr.EpochDataRecord> RecordData = null;
            ttr.DeviceCal DeviceCal = null;
            ttr.DeviceConfig DeviceConfig = null;
            sdcomm.DeviceIdentify DeviceID = null;
            ttr.DeviceCaps DeviceCaps = null;
            ttr.AlertFlags DeviceAlerts = null;
            string[] RecordNotes = null;
            string DeviceNotes = null;
            ttr.DeviceInfo DeviceInfo = null;

            try
            {
                // Runs inside the try, so an exception from reading the header is reported like
                // any other open failure.
                if (!CanOpenFile(FileName, true))
                    return false;
                Load_SNR_GP1_Epoch(FileName,
                                                                  out CreationTime,
                                        out DeviceID,
                                        out DeviceConfig,
                                        out DeviceNotes,
                                        out RecordData,
                                        out RecordNotes,
                                        out DeviceCal,
                                        out DeviceCaps,
                                        out DeviceAlerts,
                                        out DeviceInfo);
            }
            catch (Exception exp)
            {
                MessagePopup.Show(null, String.Format("Could not open file {0}: {1}", FileName, exp.Message));
                return false;
            }

            this.CreationTime = CreationTime;
            this.RecordData = RecordData;
            this.DeviceCal = DeviceCal;
            this.DeviceConfig = DeviceConfig;
            this.DeviceID = DeviceID;
            this.DeviceCaps = DeviceCaps;
            this.DeviceAlerts = DeviceAlerts;
            this.RecordNotes = RecordNotes;
            this.DeviceNotes = DeviceNotes;
            this.DeviceInfo = DeviceInfo;
            mFileName = FileName;
            // The loaded file counts as saved, and the host is notified through SetChanged.
            SetChanged(false);
            return true;
        }

        public bool SupportExport
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Needs fewer objects than SaveFile because the CSV never uses DeviceCal, DeviceAlerts or
        /// DeviceInfo. Exporting changes neither the document's file name nor its changed flag.
        /// </summary>
        public bool ExportFile(string FileName)
        {
            if (FileName == "")
                FileName = SuggestFileName;

            // make sure all the necessary saveFile items are valid
            if (DeviceConfig == null ||
                DeviceID == null ||
                DeviceCaps == null ||
                DeviceNotes == null ||
                RecordData == null ||
                RecordNotes == null ||
                RecordData.Count != RecordNotes.Length)
            {
                MessagePopup.Show(null, String.Format("Could not export file {0}: missing data", FileName));
                return false;
            }
            if (!DeviceConfig.valid || !DeviceCaps.valid)
            {
                MessagePopup.Show(null, String.Format("Could not export file {0}: invalid data", FileName));
                return false;
            }

            try
            {
                ExportDataCSV(FileName);
            }
            catch (Exception exp)
            {
                MessagePopup.Show(null, String.Format("Could not export file {0}: {1}", FileName, exp.Message));
                return false;
            }
            return true;
        }

        void ExportDataCSV(string filename)
        {
            StreamWriter file = null;

            try
            {
                file = new StreamWriter(filename);

                file.AutoFlush = true;
                // The orientation column appears only when the configured range's maximum is 2.5
                // or less. For example, a maximum of 2.0 adds it, while 6.0 leaves it out. The
                // same flag is passed to EpochToCSV so the header and rows keep the same columns.
                bool OrtEnabled = DeviceCaps.AccelRangeMaxValue(DeviceConfig.AccelRange) <= 2.5;

                // Both block strings already end in a newline, so WriteLine leaves a blank line
                // after each block.
                file.WriteLine("{0}", IdentifyToCSV(DeviceID,DeviceCaps));
                file.WriteLine("{0}", DeviceConfigToCSV(DeviceConfig, DeviceCaps, DeviceNotes));
                file.WriteLine("Record Count,{0}", RecordData.Count);
                // The column order here must match the order of fields appended in EpochToCSV.
                file.Write("Record,Date,Time,X+,X-,X Average,Y+,Y-,Y Average,Z+,Z-,Z Average,VM Max,VM Average,Temperature");
                if (OrtEnabled)
                    file.Write(",Orientation");

                file.WriteLine(",Button,Notes");

                for (int i = 0; i < RecordData.Count; i++)
                {
                    // Record numbers in the CSV start at 1, while RecordNotes is indexed from 0.
                    file.WriteLine("{0},{1}", i+1, EpochToCSV(RecordData[i], RecordNotes[i],OrtEnabled));
                }
                file.Flush();
            }
            finally
            {
                if (file != null)
                    file.Close();
            }
        }


        string EpochToCSV(ttr.EpochDataRecord data, string notes,bool OrtEnabled)
        {
            string s = "";
            // The format holds a comma, so date and time fill the two columns headed Date and
            // Time.
            s += string.Format("{0}", data.TimeStamp.ToString("MM/dd/yyyy,HH:mm:ss"));
            s += string.Format(",{0:0.00}", data.X_Max);
            s += string.Format(",{0:0.00}", data.X_Min);
            s += string.Format(",{0:0.00}", data.X_Average);
            s += string.Format(",{0:0.00}", data.Y_Max);
            s += string.Format(",{0:0.00}", data.Y_Min);
            s += string.Format(",{0:0.00}", data.Y_Average);
            s += string.Format(",{0:0.00}", data.Z_Max);
            s += string.Format(",{0:0.00}", data.Z_Min);
            s += string.Format(",{0:0.00}", data.Z_Average);
            s += string.Format(",{0:0.00}", data.VM_Max);
            s += string.Format(",{0:0.00}", data.VM_Average);
            s += string.Format(",{0:0.0}", data.Temperature);
            if (OrtEnabled)
                s += string.Format(",\" {0}\"", data.Ort.OrtString());
            // The button state comes from each record's own alert flags, not from the document's
            // DeviceAlerts.
            s += string.Format(",{0}", (data.Alerts.Button ? "Pressed" : "Not Pressed"));
            s += string.Format(",\"{0}\"", notes);
            return s;
        }

        public string ModeString(byte Mode)
        {
            switch (Mode)
            {
                case ttr.DeviceConfig.MODE_NONE: return "None";
                case ttr.DeviceConfig.MODE_RAW: return "Raw Samples";
                case ttr.DeviceConfig.MODE_EPOCH: return "Epoch";
                case ttr.DeviceConfig.MODE_AVERAGE: return "Average";
                case ttr.DeviceConfig.MODE_TILT: return "Tilt";
                // Any byte not matching one of the five mode constants is shown as Invalid rather
                // than rejected.
                default: return "Invalid";
            }
        }
        /// <summary>
        /// Each row ends in its own newline, giving a multi-line block. The Init Time row spans
        /// three cells: date, time and the literal UTC.
        /// </summary>
        public string DeviceConfigToCSV(ttr.DeviceConfig config, ttr.DeviceCaps caps, string notes)
        {
            string s = "Device Configuration\n";
            s += string.Format("Mission ID,{0}\n", config.Notes);
            s += string.Format("Notes,{0}\n", notes);
            s += string.Format("Init Time,{0},UTC\n", config.InitTime.ToString("MM/dd/yyyy,HH:mm:ss"));
            s += string.Format("Mode,{0}\n", ModeString(config.Mode));
            s += string.Format("Epoch,{0},Seconds\n", config.Epoch);
            // The axis row appears only in tilt mode and lists each enabled axis with a leading
            // space. For example, X and Z enabled give " X Z".
            if (config.Mode == ttr.DeviceConfig.MODE_TILT)
            {
                s += "Enabled Axis,";
                if (config.AxisMask.X)
                    s += " X";
                if (config.AxisMask.Y)
                    s += " Y";
                if (config.AxisMask.Z)
                    s += " Z";
                s += "\n";
            }
            s += string.Format("Accelerometer Range,{0}g\n", caps.AccelRange(config.AccelRange));
            return s;
        }

        public string IdentifyToCSV(sdcomm.DeviceIdentify id,ttr.DeviceCaps caps)
        {
            string s = "Device Information\n";
            s += String.Format("Device Type,GP1,");
            // Only this one accelerometer constant is labelled Low g; every other value is
            // labelled High g.
            if (caps.Accelerometer == ttr.DeviceCaps.ACCELEROMETER_MMA7260)
                s += String.Format("Low g\n");
            else
                s += String.Format("High g\n");
            s += String.Format("SerialNumber, {0}\n", id.SerialNumber);
            s += String.Format("Device Revision,{0}\n", id.DeviceRevision);
            s += String.Format("Firmware Version,{0}\n", id.FirmwareVersion.VersionString());
            return s;
        }


        #region IDocument

        public IHost DocumentHost
        {
            get
            {
                return mHost;
            }

            // Announces the document to the new host and then builds its views, so the host must
            // not be null here.
            set
            {
                mHost = value;
                mHost.DocumentNotify(DocumentNotifyConditions.DocumentAvailable);
                UpdateViews();
            }
        }

        public bool DocumentReadOnly
        {
            get
            {
                return true;
            }
        }

        public void DeviceAttach(IDevice dev)
        {
        }
        public void DeviceDetach()
        {
        }

        /// <summary>
        /// Requires a host to have been set, since both calls go through mHost.
        /// </summary>
        public void Close()
        {
            mHost.RemoveView(null);
            mHost.DocumentNotify(DocumentNotifyConditions.DocumentClosed);
        }

        public ToolStripItem GetDocumentMenu()
        {
            return mDocumentMenu;
        }

        public List<ToolStripItem> GetDocumentToolBar()
        {
            return mDocumentToolBar;
        }

        public bool DocumentChanged
        {
            get
            {
                return mChanged;
            }
        }

        #endregion

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Does nothing until a configuration exists, such as after a successful open. Each view is
        /// added to the host only when its UpdateView returns true, and then the host's view
        /// selection is reset with null.
        /// </summary>
        void UpdateViews()
        {
            if (DeviceConfig == null)
                return;

            if (mSummary.UpdateView(this))
            {
                mHost.AddView(mSummary, "Summary");
            }
            if (mDataView.UpdateView(this))
            {
                mHost.AddView(mDataView, "Data");
            }

            mHost.SetView(null);
        }
    }

}
