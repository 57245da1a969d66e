/*
 * Records accelerometer stream data for a plugin document. While recording, StreamData clamps each
 * batch of raw samples and appends it to CurrentStreamSet. That set moves into StreamDataPoints
 * when recording stops or the set reaches AutoSplitCount samples. Each committed set gets a
 * matching CGUISettings_DataView in GUISettings.DataView, so the two lists grow together. SaveFile
 * serializes every set into memory, hashes it with MD5 and writes it after an SNR header, gzipped
 * or raw; OpenFile reverses these steps and replaces the document's data only after the hash
 * matches. ExportFile writes the samples to CSV, and the Recorder menu and button drive
 * UpdateRecordState, which starts and stops device streaming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using static Dormelia.ttr;
using static Dormelia.ttrbase;

using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.GZip;
using ObdaLin;

namespace Valdevia
{
    public class GPxStreamData : PluginInterface.IDocument
    {
        /// <summary>
        /// Sample count at which StreamData closes the current set and starts a new one through
        /// SwitchSplitRecord. At the 0.01 s spacing the code assumes, 60000 samples span 600
        /// seconds.
        /// </summary>
        private const int AutoSplitCount = 60000;
        /// <summary>
        /// Text dump of the creation time, then every set rendered by StreamDataPointToCSVString,
        /// ending with a GUISettings heading line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CreationTime: ");
            sb.Append(this.CreationTime.ToString());

            sb.Append("\n StreamData:\n");

            if (this.StreamDataPoints != null)
            {
                for (int i = 0; i < this.StreamDataPoints.Count; i++)
                {
                    sb.Append(StreamDataPointToCSVString(this.StreamDataPoints[i]));
                    sb.Append("\n");
                }
            }

            sb.Append("\n GUISettings:\n");

            return (sb.ToString());
        }

        /// <summary>
        /// Renders one set as a header line of timestamp, notes and G range, then one line per
        /// sample in the order Temperature, X, Y, Z, VM. Every field, the last included, is
        /// followed by a comma. The loop runs over X.Count, so the other lists must be at least as
        /// long as X.
        /// </summary>
        private string StreamDataPointToCSVString(StreamDataSet sdr)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0},", sdr.Timestamp.ToString("MM/dd/yyyy HH:mm:ss.ff"));
            sb.AppendFormat("{0},", sdr.Notes);
            sb.AppendFormat("{0},", sdr.AccelRange);
            sb.Append("\n");

            for (int i = 0; i < sdr.X.Count; i++)
            {
                sb.AppendFormat("{0},", sdr.Temperature[i]);
                sb.AppendFormat("{0},", sdr.X[i]);
                sb.AppendFormat("{0},", sdr.Y[i]);
                sb.AppendFormat("{0},", sdr.Z[i]);
                sb.AppendFormat("{0},", sdr.VM[i]);
                sb.Append("\n");
            }
            return (sb.ToString());
        }

        #region RecordSupport
        /// <summary>
        /// Recorder menu items and toolbar button, built in InitializeComponent and handed to the
        /// host through GetDocumentMenu and GetDocumentToolBar.
        /// </summary>
        private ToolStripMenuItem tsMen_Recorder;
        private ToolStripMenuItem tsMen_Recorder_RecordStop;
        private ToolStripMenuItem tsMen_Recorder_AllowButton;
        private ToolStripMenuItem tsMen_Recorder_GRanges;
        private ToolStripButton tsBtn_Record;

        #region Record_StreamDataHold

        /// <summary>
        /// One continuous recording run, held as parallel per-sample lists that share one index,
        /// with Timestamp marking the first sample. The binary form stores X, Y, Z and Temperature,
        /// and VM is recomputed on load.
        /// </summary>
        [Serializable]
        public class StreamDataSet
        {
            public override string ToString()
            {
                return base.ToString();
            }

            /// <summary>
            /// Start time of the set. In the CSV export each later sample is placed 0.01 s after
            /// the one before it.
            /// </summary>
            public DateTime Timestamp = DateTime.Now;
            public string Notes = "";
            public List<double> X = new List<double>();
            public List<double> Y = new List<double>();
            public List<double> Z = new List<double>();
            public List<double> VM = new List<double>();
            public List<double> Temperature = new List<double>();
            public double AccelRange = 10.0;   // 10g used until loaded with new value

            /// <summary>
            /// Writes version 0, timestamp, notes, G range and sample count, then one packed record
            /// per sample. X, Y and Z are stored as thousandths in 18 signed bits each
            /// (-131072..131071, about ±131.07). Temperature is stored as tenths offset by 200 in
            /// 10 unsigned bits, so a record is 64 bits in all. Example: 25.3 degrees becomes 253 +
            /// 200 = 453. Values below -20.0 or above 82.3 clamp to 0 or 1023. VM is not written.
            /// </summary>
            public void Serialize(Stream stream)
            {
                BinaryWriter bw = new BinaryWriter(stream);
                BitPacker bp = new BitPacker();
                bw.Write((UInt16)0);                // Version
                bw.Write(Timestamp.ToBinary());
                bw.Write(Notes);
                bw.Write(AccelRange);
                bw.Write(X.Count);
                Int32 temp;
                for (var i = 0; i < X.Count; i++)
                {
                    // A new packer per sample keeps each sample's bits apart from the previous
                    // sample's.
                    bp = new BitPacker();
                    // Example: 1.2345 g times 1000 is 1234.5, which Math.Round's default
                    // round-half-to-even turns into 1234; Deserialize reads it back as 1.234.
                    temp = (Int32)Math.Round(X[i] * 1000.0);
                    bp.Pack_s32(temp, 18);
                    temp = (Int32)Math.Round(Y[i] * 1000.0);
                    bp.Pack_s32(temp, 18);
                    temp = (Int32)Math.Round(Z[i] * 1000.0);
                    bp.Pack_s32(temp, 18);
                    temp = (Int32)Math.Round(Temperature[i] * 10.0);
                    temp += 200;
                    if (temp < 0) temp = 0;
                    if (temp > 1023) temp = 1023;
                    bp.Pack_u16((UInt16)temp, 10);
                    bw.Write(bp.ToArray());

                }
                bw.Flush();
            }
            /// <summary>
            /// Reads the layout written by Serialize and appends to the existing lists, so it
            /// expects a freshly built set. Any version other than 0 throws. VM is rebuilt from the
            /// decoded X, Y and Z and rounded to three decimals.
            /// </summary>
            public void Deserialize(Stream stream)
            {
                BinaryReader br = new BinaryReader(stream);
                int version = br.ReadUInt16();
                if (version != 0)
                    throw (new TTR_Exception("Deserialize: Unsupported serial stream", TTR_Exceptions.BAD_SERIAL_STREAM));
                Timestamp = DateTime.FromBinary(br.ReadInt64());
                Notes = br.ReadString();
                AccelRange = br.ReadDouble();
                int count = br.ReadInt32();

                for (var i = 0; i < count; i++)
                {
                    // Each sample takes 8 bytes, matching the 18+18+18+10 = 64 bits packed by
                    // Serialize. Fields must be extracted in the order they were packed.
                    BitExtractor bx = new BitExtractor(br.ReadBytes(8));
                    double x, y, z;
                    x = bx.Extract_s32(18) / 1000.0;
                    y = bx.Extract_s32(18) / 1000.0;
                    z = bx.Extract_s32(18) / 1000.0;
                    X.Add(x);
                    Y.Add(y);
                    Z.Add(z);
                    VM.Add(Math.Round(Utilities.ComputeVM(x,y,z), 3));
                    // Undoes the temperature encoding: a stored 453 gives (453 - 200) / 10 = 25.3.
                    double temp = (bx.Extract_u16(10) - 200.0) / 10.0;
                    Temperature.Add(temp);

                }
            }

        }
         
        #endregion
        /// <summary>
        /// Chooses whether SaveFile gzips the payload. The choice is written into the file as a
        /// flag, so OpenFile can read either form.
        /// </summary>
        bool SaveCompressedSNR = true;

        #region Record_GUISetting
        /// <summary>
        /// Per-set choice of which channels the view shows. One entry is kept for each set in
        /// StreamDataPoints.
        /// </summary>
        public class CGUISettings_DataView
        {
            public bool X = true;
            public bool Y = true;
            public bool Z = true;
            public bool VM = true;
            public bool Temp = true;
        }

        /// <summary>
        /// Display settings saved with the document. The stream form holds only a version word and
        /// no DataView entries, so OpenFile rebuilds one default entry per set after loading.
        /// </summary>
        public class CGUISettings
        {
            public List<CGUISettings_DataView> DataView = new List<CGUISettings_DataView>();

            public void Serialize(Stream stream)
            {
                BinaryWriter bw = new BinaryWriter(stream);
                bw.Write((UInt16)0);                // Version
                bw.Flush();
            }
            /// <summary>
            /// Consumes the version word and throws on anything but 0. Nothing else is read, which
            /// matches what Serialize writes.
            /// </summary>
            public void Deserialize(Stream stream)
            {
                BinaryReader br = new BinaryReader(stream);
                int version = br.ReadUInt16();
                if (version != 0)
                    throw (new TTR_Exception("Deserialize: Unsupported serial stream", TTR_Exceptions.BAD_SERIAL_STREAM));
            }
        }
        #endregion

        #endregion

        #region Code
        #region Document Interface

        /// <summary>
        /// The recorder controls are built first because UpdateRecorderGUI sets their Enabled
        /// state. With no device attached yet, they start disabled.
        /// </summary>
        public GPxStreamData()
        {
            InitializeComponent();

            UpdateRecorderGUI();
        }

        #endregion
        /// <summary>
        /// Set by the host through DocumentHost. SetChanged skips notification while it is null.
        /// </summary>
        private PluginInterface.IHost mHost = null;
        /// <summary>
        /// Attached device, cast to GPx wherever G range or streaming control is needed. It is null
        /// when detached, which disables the recorder controls.
        /// </summary>
        private PluginInterface.IDevice mDevice = null;

        private ToolStripItem mDocumentMenu = null;
        private List<ToolStripItem> mDocumentToolBar = null;
        /// <summary>
        /// One view instance, reused for every refresh. It is registered with the host only when
        /// UpdateView returns true.
        /// </summary>
        private GPxStreamView mStreamView = new GPxStreamView();

        /// <summary>
        /// Unsaved-changes flag, reported through DocumentChanged and cleared by a successful
        /// SaveFile or OpenFile.
        /// </summary>
        private bool mChanged = false;
        private string mFileName = "";

        // Data Set
        public StreamDataSet CurrentStreamSet = new StreamDataSet();
        /// <summary>
        /// Display choices for the set being recorded. It is added to GUISettings.DataView together
        /// with CurrentStreamSet so both lists stay aligned.
        /// </summary>
        public CGUISettings_DataView CurrentDataView = new CGUISettings_DataView();

        /// <summary>
        /// Taken in UTC at construction, replaced by OpenFile, and used to build SuggestFileName.
        /// </summary>
        public DateTime CreationTime = System.DateTime.UtcNow;
        public List<StreamDataSet> StreamDataPoints = new List<StreamDataSet>();
        public CGUISettings GUISettings = new CGUISettings();

        // Support routines
        #region PluginInterface.IDocument Implementation

        public string DocumentName { get { return "GPxStreamData"; } }
        
        /// <summary>
        /// Assigning a different name marks the document changed; assigning the same name does
        /// nothing.
        /// </summary>
        public string DocumentFileName
        {
            get
            {
                return mFileName;
            }
            set
            {
                if (mFileName != value)
                {
                    mFileName = value;
                    SetChanged(true);
                }
            }
        }

        /// <summary>
        /// Lets callers mark the document dirty after they edit its data.
        /// </summary>
        public void DataChanged()
        {
            SetChanged(true);
        }

        /// <summary>
        /// Stores the flag and notifies the host on every call, including when the flag is cleared.
        /// </summary>
        private void SetChanged(bool ch)
        {
            mChanged = ch;
            if (mHost != null)
            {
                mHost.DocumentNotify(PluginInterface.DocumentNotifyConditions.DocumentChanged);
            }
            
        }
       
        /// <summary>
        /// Creation time as 14 digits (month, day, year, hour, minute, second) with no separators
        /// or extension. Because CreationTime is UTC, the name reflects UTC time.
        /// </summary>
        public string SuggestFileName
        {
            get
            {
                return (CreationTime.ToString("MMddyyyyHHmmss"));
            }
        }

        /// <summary>
        /// Serializes the whole document into memory first, so an MD5 of the uncompressed payload
        /// can be written ahead of it. File layout: SNR header (1, 4, 0), compression flag, 16-byte
        /// hash, then the payload raw or gzipped. The payload holds creation time, set count, each
        /// set, then the GUISettings version word. Returns false after a message on missing data or
        /// any exception. The changed flag is cleared only on success.
        /// </summary>
        public bool SaveFile()
        {
            // With no name yet, the suggested timestamp name is used as a path relative to the
            // current directory.
            if (mFileName == "")
                mFileName = SuggestFileName;

            if ((StreamDataPoints == null) || (GUISettings == null))
            {
                MessagePopup.Show(null, string.Format("Could not save file {0}: missing data", this.mFileName));
                return false;
            }
            BinaryWriter bw = null;
            MemoryStream memStream = null;
            GZipOutputStream gzOutStream = null;
            FileStream fStream = null;

            try
            {
                memStream = new MemoryStream();
                bw = new BinaryWriter(memStream);
                bw.Write(CreationTime.ToBinary());
                bw.Write(StreamDataPoints.Count);
                foreach (StreamDataSet sds in StreamDataPoints)
                {
                    // Each set writes through its own BinaryWriter onto the same memory stream,
                    // directly after the count written above.
                    sds.Serialize(memStream);
                }
                GUISettings.Serialize(memStream);
                bw.Flush();
                bw = null;

                MD5 md5 = MD5.Create();
                // Rewinds so the hash covers the payload from its first byte.
                memStream.Seek(0, SeekOrigin.Begin);
                byte[] Hash = md5.ComputeHash(memStream);

                // End of MemStream Essentials, begin Wrapping
                fStream = File.Open(mFileName, FileMode.Create);
                // Header, flag and hash are written uncompressed, so CanOpenFile and OpenFile can
                // read them before deciding whether to decompress.
                bw = new BinaryWriter(fStream);
                ObdaLin.SNRFileUtilities.Write_SNR_Header(bw, 1, 4, 0, "GPx Streaming Data");
                bw.Write(SaveCompressedSNR);
                bw.Write(Hash);
                bw.Flush();
                bw = null;

                memStream.Seek(0, SeekOrigin.Begin);
                // The gzip stream wraps the file stream, so the compressed payload follows the
                // hash directly in the same file.
                if (SaveCompressedSNR)
                {
                    gzOutStream = new GZipOutputStream(fStream);
                    memStream.WriteTo(gzOutStream);
                }
                else
                {
                    memStream.WriteTo(fStream);
                }

            }
            catch (Exception ex)
            {
                MessagePopup.Show(null, string.Format("Could not save file {0}: {1}", this.mFileName, ex.Message));
                return false;
            }
            finally
            {
                // Clean up
                if (gzOutStream != null) gzOutStream.Close();
                // The gzip stream is closed on the line above first, so its remaining compressed
                // data is written while the file is still open.
                if (fStream != null) fStream.Close();
                if (memStream != null) memStream.Close();
            }
            this.SetChanged(false);
            return true;
        }
       
        /// <summary>
        /// Check without messages. Only files whose SNR header matches device 1, file type 4,
        /// version 0 are accepted.
        /// </summary>
        public bool CanOpenFile(string FileName)
        {
            return CanOpenFile(FileName, false);
        }

        /// <summary>
        /// ShowError decides whether a mismatch is reported to the user, with the header's device,
        /// type, version and description.
        /// </summary>
        private bool CanOpenFile(string FileName, bool ShowError)
        {
            ObdaLin.SNRFileUtilities.SNRHeader sFH = ObdaLin.SNRFileUtilities.Read_SNR_FileHeader(FileName);
            if (sFH.Compare(1, 4, 0))
                return true;
            else
            {
                if (ShowError)
                {
                    MessagePopup.Show(null, string.Format("Could not open file {0}, Unsupported file type: ({1}.{2}.{3}) {4}", 
                                                                    FileName, sFH.Device, sFH.FileType, sFH.FileTypeVersion, sFH.Description));
                }
                return false;
            }
        }



        /// <summary>
        /// Reads the uncompressed header part, then copies the payload into memory, decompressing
        /// when the flag says so. It checks the payload's MD5 against the stored hash and only then
        /// parses it. Parsed values go into locals and reach the document only after every step
        /// succeeds, so a failed open leaves the current data untouched. Returns false after a
        /// message on an unsupported header, hash mismatch or exception.
        /// </summary>
        public bool OpenFile(string FileName)
        {
            BinaryReader br = null;
            FileStream fStream = null;
            GZipInputStream gzInStream = null;
            MemoryStream memStream = null;
            ObdaLin.SNRFileUtilities.SNRHeader sH;
            DateTime LCreationTime;
            List<StreamDataSet> LStreamDataPoints;
            CGUISettings LGUISettings;

            try
            {
                // The header is checked by file name before the file is opened here.
                if (!CanOpenFile(FileName, true))
                    return false;

                fStream = File.Open(FileName, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fStream);
                sH = ObdaLin.SNRFileUtilities.Read_SNR_Header(br);    // Device Version Version
                bool Compressed = br.ReadBoolean();
                // 16 bytes is the MD5 length that SaveFile wrote.
                byte[] Hash = br.ReadBytes(16);

                br = null; // done with br for now, mem stream

                memStream = new MemoryStream();
                if (Compressed)
                {
                    // Decompression starts at fStream's current position, just after the hash.
                    gzInStream = new GZipInputStream(fStream);
                    Utilities.StreamCopy(gzInStream, memStream);
                    gzInStream.Close();
                    gzInStream = null;

                }
                else
                {
                    Utilities.StreamCopy(fStream, memStream);
                }
                // Done with FileStream, have to copy to memStream for Decompression
                fStream.Close();
                fStream = null;

                // The hash covers the uncompressed bytes, the same data SaveFile hashed.
                MD5 md5 = MD5.Create();
                memStream.Seek(0, SeekOrigin.Begin);
                byte[] hash = md5.ComputeHash(memStream);
                if (!Utilities.CompareByteArray(Hash, hash))  // Verify Hash
                {
                    MessagePopup.Show(null, string.Format("Could not open file {0}: MD5 Sum Fail", FileName));
                    return false;
                }

                memStream.Seek(0, SeekOrigin.Begin);
                br = new BinaryReader(memStream);

                LCreationTime = DateTime.FromBinary(br.ReadInt64());
                // Set count, followed by that many serialized sets in order.
                int c = br.ReadInt32();
                LStreamDataPoints = new List<StreamDataSet>();
                for (var i = 0; i < c; i++)
                {
                    StreamDataSet sds = new StreamDataSet();
                    sds.Deserialize(memStream);
                    LStreamDataPoints.Add(sds);
                }
                LGUISettings = new CGUISettings();
                LGUISettings.Deserialize(memStream);

                // CGUISettings stores no DataView entries, so one default view per set is added to
                // keep the view list the same length as StreamDataPoints.
                for (var i = 0; i < LStreamDataPoints.Count; i++)
                {
                    LGUISettings.DataView.Add(new CGUISettings_DataView());
                }
            }
           
            catch (Exception ex)
            {
                MessagePopup.Show(null, string.Format("Could not open file {0}: {1}", FileName, ex.Message));
                return false;
            }
            finally
            {
                // Clean up
                if (gzInStream != null) gzInStream.Close();
                if (fStream != null) fStream.Close();
                if (memStream != null) memStream.Close();
            }

            // Reached only when nothing above returned. The loaded data is committed in one step
            // and the file name recorded without marking a change.
            this.CreationTime = LCreationTime;
            this.StreamDataPoints = LStreamDataPoints;
            this.GUISettings = LGUISettings;
            mFileName = FileName;
            SetChanged(false);
            return (true);
        }



        public bool SupportExport
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// An empty name falls back to SuggestFileName. Any exception from the CSV writer is shown
        /// and turned into a false result.
        /// </summary>
        public bool ExportFile(string FileName)
        {
            if (FileName == "")
                FileName = SuggestFileName;

            if (StreamDataPoints == null)
            {
                MessagePopup.Show(null, string.Format("Could not export file {0}: missing data", FileName));
                return false;
            }

            try
            {
                ExportDataCSV(FileName);
            }
            catch (Exception ex)
            {
                MessagePopup.Show(null, string.Format("Could not export file {0}: {1}", FileName, ex.Message));
                return false;
            }
            return (true);
        }

        /// <summary>
        /// Counts samples across all sets. Above 65000 rows it asks whether to split the output,
        /// and passes the answer to ExportEventCSV.
        /// </summary>
        private void ExportDataCSV(string FileName)
        {
            bool SplitCSV = false;

            // count Records
            int count = 0;
            foreach(StreamDataSet sds in StreamDataPoints)
            {
                count += sds.X.Count;
            }

            if (count > 65000)
            {
                if (MessageBox.Show("Would you like to split the dataset into multiple csv files? This will allow it to be opened correctly by popular office software.", "Split CSV Data", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    SplitCSV = true;
                }
            }

            ExportEventCSV(FileName, SplitCSV);

        }

        /// <summary>
        /// Writes a header line, then one row per sample: running record number, set index, local
        /// date, quoted local time, X, Y, Z and VM to three decimals, and temperature to one. With
        /// split on, a three-digit suffix goes before the extension, so run.csv becomes
        /// run-000.csv, run-001.csv and so on. Each split file gets its own header, and record
        /// numbers continue across files.
        /// </summary>
        private void ExportEventCSV(string FileName, bool split)
        {
            StreamWriter swFile = null;

            FileInfo saveInfo = new FileInfo(FileName);
            // Full path without extension, used to build the split file names.
            string SaveBase = saveInfo.DirectoryName + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(FileName);
            string Ext      = System.IO.Path.GetExtension(FileName);
            string ActualFileName;
            int id = 0;
            int fileCountSplit = 0 ;
            int split_Count = 0;

            if (split)
            {
                ActualFileName = string.Format("{0}-{1:000}{2}", SaveBase, fileCountSplit++, Ext);
            }
            else
                ActualFileName = (FileName);


            try
            {
                swFile = new StreamWriter(ActualFileName);
                swFile.AutoFlush = true;
                swFile.WriteLine("Record #, Event, Date, Time, X, Y, Z, VM, Temperature");
                DateTime timestamp;
                for (int i = 0; i < StreamDataPoints.Count; i++)
                {
                    timestamp = StreamDataPoints[i].Timestamp;
                    for (int j = 0; j < StreamDataPoints[i].X.Count; j++)
                    {
                        if (split)
                        {
                            // Row count for the current file; at 65000 the file is closed and the
                            // next numbered one opened. Example: 130001 rows give files -000 and
                            // -001 with 65000 rows each and -002 with one.
                            if (split_Count >= 65000)
                            {
                                split_Count = 0;
                                swFile.Flush();
                                swFile.Close();
                                swFile = null;
                                ActualFileName = string.Format("{0}-{1:000}{2}", SaveBase, fileCountSplit++, Ext);
                                swFile = new StreamWriter(ActualFileName);
                                swFile.AutoFlush = true;
                                swFile.WriteLine("Record #, Event, Date, Time, X, Y, Z, VM, Temperature");

                            }
                        }

                        swFile.Write(string.Format("{0}", id));
                        swFile.Write(string.Format(",{0}", i));     // event
                        // Date and time come from the set's Timestamp converted to local time.
                        swFile.Write(timestamp.ToLocalTime().ToString(",MM/dd/yyyy"));
                        swFile.Write(string.Format(",\" {0}\"", timestamp.ToLocalTime().ToString("HH:mm:ss.ff")));
                        swFile.Write(string.Format(",{0:0.000}", StreamDataPoints[i].X[j]));
                        swFile.Write(string.Format(",{0:0.000}", StreamDataPoints[i].Y[j]));
                        swFile.Write(string.Format(",{0:0.000}", StreamDataPoints[i].Z[j]));
                        swFile.Write(string.Format(",{0:0.000}", StreamDataPoints[i].VM[j]));
                        swFile.Write(string.Format(",{0:0.0}", StreamDataPoints[i].Temperature[j]));
                        swFile.Write("\n");
                        id++;
                        split_Count++;
                        // Rows are spaced 0.01 s apart, so the 100th row of a set is 0.99 s after
                        // its first.
                        timestamp = timestamp.AddSeconds(0.01);
                    }
                   
                }
                swFile.Flush();
                
            }
            finally
            {
                // Clean up
                if (swFile != null) swFile.Close();
            }
           
        }
        #endregion
        #region View and Device Attachments


        /// <summary>
        /// Setting the host notifies it of the attachment, then builds or refreshes the view.
        /// </summary>
        public PluginInterface.IHost DocumentHost
        {
            get
            {
                return mHost;
            }
            set
            {
                mHost = value;
                mHost.DocumentNotify(PluginInterface.DocumentNotifyConditions.Attached);

                UpdateViews();
            }
        }

        public ToolStripItem GetDocumentMenu()
        {
            return mDocumentMenu;
        }

        public List<ToolStripItem> GetDocumentToolBar()
        {
            return mDocumentToolBar;
        }

        public bool DocumentReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The device is cast to GPx directly to read its available G ranges and current range for
        /// the menu. Recording is then reset to stopped, which also tells the device to stop
        /// streaming.
        /// </summary>
        public void DeviceAttach(PluginInterface.IDevice dev)
        {
            mDevice = dev;
            UpdateRecorderGUI();
            UpdateGRangeMenu(((GPx)mDevice).AccelerometerRanges, ((GPx)mDevice).GetGRange());
            UpdateRecordState(false);
        }

        /// <summary>
        /// The device is cleared before UpdateRecordState(false), so no stop-streaming call goes to
        /// the old device. Any samples recorded so far are still committed to StreamDataPoints.
        /// </summary>
        public void DeviceDetach()
        {
            mDevice = null;
            UpdateRecorderGUI();
            UpdateRecordState(false);
        }

        public bool DocumentChanged
        {
            get
            {
                return mChanged;
            }
        }
        // Update all current views
        private void UpdateViews()
        {
            // Switches the view to normal mode and asks it to refresh. The view is added to the
            // host only when UpdateView returns true.
            mStreamView.SetDisplayMode(GPxStreamView.DisMode.Normal);


            if (mStreamView.UpdateView(this))
            {
                mHost.AddView(mStreamView, "Stream");
            }

            mHost.SetView(null);        // LEGACY, this is no longer valid
        }
        #endregion

        /// <summary>
        /// Last seen state of the device button, so recording toggles only when that state changes.
        /// </summary>
        bool mOldButton = false;
        /// <summary>
        /// True while incoming samples are appended to CurrentStreamSet.
        /// </summary>
        bool mRecord = false;


        /// <summary>
        /// Called with each batch of device data. While recording, each sample is clamped and
        /// appended: X, Y and Z to ±130, temperature rounded to 0.1 and kept within -20..80. Both
        /// ranges fit Serialize's packing. VM is rounded to three decimals, and the view refreshes
        /// once per batch. Separately, a change of the button from released to pressed toggles
        /// recording when the Allow-button item is checked.
        /// </summary>
        public void StreamData(bool Button, int missed ,List<RawDataRecord> Data)
        {
            if (mRecord)
            {
                foreach (RawDataRecord rr in Data)
                {
                    double x;
                    double y;
                    double z;
                    double vm;
                    double temp;
                    x = rr.X;
                    // Example: a reading of 140.2 is stored as 130.0, which fits the ±131.071
                    // range of the 18-bit thousandths encoding.
                    if (x > 130.0) x = 130.0;
                    if (x < -130.0) x = -130.0;

                    CurrentStreamSet.X.Add(x);

                    y = rr.Y;
                    if (y > 130.0) y = 130.0;
                    if (y < -130.0) y = -130.0;
                    CurrentStreamSet.Y.Add(y);

                    z = rr.Z;
                    if (z > 130.0) z = 130.0;
                    if (z < -130.0) z = -130.0;
                    CurrentStreamSet.Z.Add(z);

                    // VM is computed from the readings as received, before the axis clamping
                    // above.
                    vm = Math.Round(Utilities.ComputeVM(rr.X, rr.Y, rr.Z), 3);
                    CurrentStreamSet.VM.Add(vm);

                    temp = Math.Round(rr.Temperature, 1);
                    if (temp > 80.0) temp = 80.0;
                    if (temp < -20.0) temp = -20.0;

                    CurrentStreamSet.Temperature.Add(temp);

                    // Checked per sample, so a set splits at exactly 60000 samples even mid-batch.
                    // Later samples in the batch go to the new set.
                    if (this.CurrentStreamSet.X.Count >= AutoSplitCount)
                    {
                        this.SwitchSplitRecord();
                    }

                }


                mStreamView.UpdateView(this);
            }

            // Only the change to pressed toggles. Holding the button across batches has no further
            // effect, and a release does nothing.
            if (Button != mOldButton)
            {
                mOldButton = Button;
                if (Button)
                {
                    if (tsMen_Recorder_AllowButton.Checked)
                    {
                        UpdateRecordState(!mRecord);
                    }
                }
            }

        }

        /// <summary>
        /// With a device attached, detaches it and stops recording, which commits any partial set.
        /// It then removes the view and notifies the host, so mHost must already be set.
        /// </summary>
        public void Close()
        {
            if (mDevice != null)
            {
                mDevice.DocumentDetach();
                mDevice = null;

                UpdateRecorderGUI();
                UpdateRecordState(false);
            }
            mHost.RemoveView(mStreamView);

            mHost.DocumentNotify(PluginInterface.DocumentNotifyConditions.Detaching);
        }

        #region Recorder Support

        /// <summary>
        /// Enables every recorder control when a device is attached and disables them otherwise.
        /// </summary>
        void UpdateRecorderGUI()
        {
            bool enabled = true;
            if (mDevice == null)
                enabled = false;
            tsMen_Recorder_RecordStop.Enabled = enabled;
            tsMen_Recorder_AllowButton.Enabled = enabled;
            tsMen_Recorder_GRanges.Enabled = enabled;
            tsBtn_Record.Enabled = enabled;
        }

        /// <summary>
        /// Rebuilds the G range submenu from the device's list. Each item's Tag holds its list
        /// index, and the item whose index equals current is checked.
        /// </summary>
        void UpdateGRangeMenu(List<string> ranges, int current)
        {
            int sequence = 0;
            tsMen_Recorder_GRanges.DropDownItems.Clear();
            foreach (string s in ranges)
            {
                ToolStripMenuItem t = new ToolStripMenuItem();
                t.Name = string.Format("GRange{0}", sequence);
                t.Size = new System.Drawing.Size(152, 22);
                t.Text = s;
                t.Tag = sequence;
                t.Checked = (sequence == current);
                t.Click += new EventHandler(tsMen_Recorder_GRanges_Item_Click);
                tsMen_Recorder_GRanges.DropDownItems.Add(t);
                sequence++;
            }
        }
        /// <summary>
        /// Unchecks every range, sends the clicked item's index to the device and checks that item.
        /// With no device the click does nothing.
        /// </summary>
        void tsMen_Recorder_GRanges_Item_Click(object sender, EventArgs e)
        {
            if (mDevice != null)
            {
                foreach(ToolStripMenuItem tsmi in tsMen_Recorder_GRanges.DropDownItems)
                {
                    tsmi.Checked = false;
                }
               ToolStripMenuItem ts = (ToolStripMenuItem)sender;
               ((GPx)mDevice).SetGRange((int)ts.Tag);
               ts.Checked = true;
            }
        }

        /// <summary>
        /// Toggles recording when a device is attached; without one it forces the stopped state.
        /// </summary>
        void ts_Record_Click(object sender, EventArgs e)
        {
            bool newState = mRecord;
            if (mDevice != null) 
            {
                newState = !newState;
            }
            else
                newState = false;

            UpdateRecordState(newState);
        }

        void tsMen_Recorder_AllowButton_Click(object sender, EventArgs e)
        {
            tsMen_Recorder_AllowButton.Checked = !tsMen_Recorder_AllowButton.Checked;
        }

        /// <summary>
        /// While recording, commits a set that holds samples, together with its view settings. A
        /// new set then starts where the old one ended in time: a set starting at T with 60000
        /// samples makes the next start at T + 600 s. The new set takes the device's current G
        /// range value. The new view copies the X, Y, Z and VM choices but turns Temp off. A set
        /// with no samples changes nothing.
        /// </summary>
        void SwitchSplitRecord()
        {
            if (mRecord)
            {
                if (CurrentStreamSet != null)
                {
                    if (CurrentStreamSet.X.Count > 0)
                    {
                        this.StreamDataPoints.Add(CurrentStreamSet);
                        this.GUISettings.DataView.Add(CurrentDataView);
                        DateTime timestamp = CurrentStreamSet.Timestamp.AddSeconds(CurrentStreamSet.X.Count * 0.01);

                        CurrentStreamSet = new StreamDataSet();

                        CurrentStreamSet.AccelRange = ((GPx)mDevice).GetGRangeValue();

                        CurrentStreamSet.Timestamp = timestamp;
                        CGUISettings_DataView oldDataView = CurrentDataView;

                        // Create NewView
                        CurrentDataView = new CGUISettings_DataView();
                        CurrentDataView.Temp = false;       // Don't appropriate too much

                        if (oldDataView != null)
                        {
                            CurrentDataView.X = oldDataView.X;
                            CurrentDataView.Y = oldDataView.Y;
                            CurrentDataView.Z = oldDataView.Z;
                            CurrentDataView.VM = oldDataView.VM;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stopping clears mRecord first so StreamData stops appending, stops device streaming,
        /// restores the Record labels and re-enables G ranges. It commits the current set only if
        /// it holds samples, then nulls it. Starting shows Stop, locks G ranges, marks the document
        /// changed, and opens a new set using the device's G range. The new view copies the last
        /// one with Temp off. mRecord is set before streaming starts so the first batch is kept.
        /// Starting casts mDevice to GPx, so it needs a device.
        /// </summary>
        void UpdateRecordState(bool rec)
        {
            CGUISettings_DataView oldDataView = null;

            if (rec == false)
            {
                mRecord = false;

                if (mDevice != null)
                    ((GPx)mDevice).StartStreaming(false);

                tsMen_Recorder_RecordStop.Text = "Record";
                if (mDevice != null)
                    tsMen_Recorder_GRanges.Enabled = true;
                tsBtn_Record.Text = ("Record");
                tsBtn_Record.ToolTipText = ("Record");
                tsBtn_Record.Image = Valdevia.Properties.Resources.Record;

                if (CurrentStreamSet != null)
                {
                    if (CurrentStreamSet.X.Count > 0)
                    {
                        this.StreamDataPoints.Add(CurrentStreamSet);
                        this.GUISettings.DataView.Add(CurrentDataView);
                        mStreamView.SetDisplayMode(GPxStreamView.DisMode.Normal);
                        mStreamView.UpdateView(this);
                        CurrentStreamSet = null;
                    }
                }
            }
            else
            {
                tsMen_Recorder_RecordStop.Text = "Stop";
                tsMen_Recorder_GRanges.Enabled = false;
                tsBtn_Record.Text = ("Stop");
                tsBtn_Record.ToolTipText = ("Stop");
                tsBtn_Record.Image = Valdevia.Properties.Resources.Stop;

                SetChanged(true);

                CurrentStreamSet = new StreamDataSet();

                CurrentStreamSet.AccelRange = ((GPx)mDevice).GetGRangeValue();
                oldDataView = this.CurrentDataView;
                CurrentDataView = new CGUISettings_DataView();
                CurrentDataView.Temp = false;       // Don't appropriate too much

                if (oldDataView != null)
                {
                    CurrentDataView.X = oldDataView.X;
                    CurrentDataView.Y = oldDataView.Y;
                    CurrentDataView.Z = oldDataView.Z;
                    CurrentDataView.VM = oldDataView.VM;

                }
                mStreamView.SetDisplayMode(GPxStreamView.DisMode.Streaming);
                mRecord = true;

                if (mDevice != null)
                    ((GPx)mDevice).StartStreaming(true);
            }
        }
    
        
        /// <summary>
        /// Creates the recorder menu and toolbar button and exposes them as the document menu and
        /// toolbar. Both Record controls go to ts_Record_Click, and button start/stop begins
        /// checked.
        /// </summary>
        void InitializeComponent()
        {
            this.tsMen_Recorder = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Recorder_RecordStop = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Recorder_AllowButton = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Recorder_GRanges = new System.Windows.Forms.ToolStripMenuItem();
            this.tsBtn_Record = new System.Windows.Forms.ToolStripButton();

            this.mDocumentMenu = this.tsMen_Recorder;


            this.mDocumentToolBar = new List<ToolStripItem>();
            this.mDocumentToolBar.AddRange(new ToolStripItem[] { this.tsBtn_Record });


            this.tsMen_Recorder.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsMen_Recorder_RecordStop,
                                                        this.tsMen_Recorder_AllowButton,
                                                        this.tsMen_Recorder_GRanges
            });
            this.tsMen_Recorder.Name = "tsMen_Recorder";
            this.tsMen_Recorder.Text = "Recorder";

            this.tsMen_Recorder_RecordStop.Name = "tsMen_Recorder_RecordStop";
            this.tsMen_Recorder_RecordStop.Text = "Record";
            this.tsMen_Recorder_RecordStop.Click += new System.EventHandler(this.ts_Record_Click);

            this.tsMen_Recorder_AllowButton.Name = "tsMen_Recorder_AllowButton";
            this.tsMen_Recorder_AllowButton.Text = "Allow button to start/stop";
            this.tsMen_Recorder_AllowButton.Checked = true;
            this.tsMen_Recorder_AllowButton.Click += new EventHandler(this.tsMen_Recorder_AllowButton_Click);

            this.tsMen_Recorder_GRanges.Name = "tsMen_Recorder_GRanges";
            this.tsMen_Recorder_GRanges.Text = "G Ranges";

            // tsBtn_Record
            this.tsBtn_Record.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Record.ImageTransparentColor = System.Drawing.Color.White;
            this.tsBtn_Record.Name = "tsBtn_Record";
            this.tsBtn_Record.Text = "Record";
            this.tsBtn_Record.ToolTipText = "Record";
            this.tsBtn_Record.Image = Valdevia.Properties.Resources.Record;
            this.tsBtn_Record.Click += new EventHandler(this.ts_Record_Click);

        }
        #endregion
    }

    #endregion
}
