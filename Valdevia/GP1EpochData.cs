namespace Valdevia
{
    using PluginInterface;
    using ObdaLin;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
	using ICSharpCode.SharpZipLib.GZip;
	using static Dormelia.ttr;
	using static Dormelia.ttrbase;
	using static Dormelia.sdcomm;
	
    /// <summary>
    /// Implements an IDocument interface for a Valdevia document.
    /// </summary>
	public class GP1EpochData : IDocument
    {
		/// <summary>
		/// Format suffix for values in g.
		/// </summary>
		private const string gformat = ":0.00}g";

		/// <summary>
		/// Format suffix for temperature values.
		/// </summary>
		private const string tempformat = ":0.0}°C";

        /// <summary>
        /// The current creation time of this object.
        /// </summary>
        public DateTime CreationTime = DateTime.UtcNow;

		/// <summary>
		/// The epoch data records.
		/// </summary>
		public List<EpochDataRecord> RecordData = null;

		/// <summary>
		/// The notes for each epoch data record.
		/// </summary>
		public List<string> RecordNotes = null;

		/// <summary>
		/// The device calibration.
		/// </summary>
		public DeviceCal DeviceCal = null;

		/// <summary>
		/// The device configuration.
		/// </summary>
		public DeviceConfig DeviceConfig = null;

		/// <summary>
		/// The device identification.
		/// </summary>
		public DeviceIdentify DeviceID = null;

		/// <summary>
		/// The device capabilities.
		/// </summary>
		public DeviceCaps DeviceCaps = null;

		/// <summary>
		/// The device alerts.
		/// </summary>
		public DeviceAlerts DeviceAlerts = null;

		/// <summary>
		/// The device mission notes.
		/// </summary>
		public string DeviceNotes = null;

		/// <summary>
		/// The device information.
		/// </summary>
		public DeviceInfo DeviceInfo = null;

		/// <summary>
		/// The device init time.
		/// </summary>
		public InitTime DeviceInitTime = null;

		/// <summary>
		/// The event data records, one list per event.
		/// </summary>
		public List<List<RawDataRecord>> EventData = null;

		/// <summary>
		/// The notes for each event.
		/// </summary>
		public List<string> EventNotes = null;

		/// <summary>
		/// The GUI settings.
		/// </summary>
		public CGUISettings GUISettings = new CGUISettings();

		/// <summary>
		/// The private string containing the current file name of this object.
		/// </summary>
		private string _FileName = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="GP1EpochData"/> class.
		/// </summary>
		public GP1EpochData()
		{
			InitializeComponent();
		}
		
		/// <summary>
        /// Gets the name of the document.
        /// </summary>
        /// <value>The name of the document.</value>
		public string DocumentName
        {
            get { return "GP1EpochData"; }
        }
		
		/// <summary>
        /// Gets or sets the file name of the document.
        /// </summary>
        /// <value>The file name of the document.</value>
        public string DocumentFileName
        {
            get { return _FileName; }
			set 
			{
				// Setting the same name does not mark the document changed.
				if (_FileName != value)
				{
					_FileName = value;
					SetChanged(true);
				}
			}
        }
		
		/// <summary>
        /// Signifies that data in the data associated with this document has been modified.
        /// </summary>
        public void DataChanged()
        {
			SetChanged(true);
		}
		
		/// <summary>
		/// Sets the changed flag and updates the Save button on the GUI.
		/// </summary>
		/// <param name="ch"></param>
		private void SetChanged(bool ch)
		{
			// Host is null until DocumentHost is set, so changes before that are only recorded in
			// the flag.
			modfied = ch;
			if (Host != null)
				Host.DocumentNotify(
					DocumentNotifyConditions.Changed);
		}
		
        /// <summary>
        /// Suggests a filename based on the current data.
        /// </summary>
        public string SuggestFileName
        {
            get
            {
                string ret = "";
				// The suggestion uses the config notes when present. Otherwise it falls back to
				// the creation time as MMddyyyyHHmmss, for example 03152024134501.
				if ((DeviceConfig != null) && DeviceConfig.valid)
				{
					if (DeviceConfig.Notes != "")
						ret = Utilities.StripFileName(DeviceConfig.Notes);
				}
				if (ret == "")
                    ret = CreationTime.ToString("MMddyyyyHHmmss");
                return ret;
            }
        }
		
		/// <summary>
		/// This controls whether the payload after the header is gzip-compressed on save.
		/// </summary>
		private bool SaveCompressedSNR = true;
		
		/// <summary>
        /// Saves data to a file specified by FileName. If the FileName is empty, the current
        /// filename is used. If that is empty, suggest a filename.
        /// </summary>
        /// <returns>True if the file was saved successfully, otherwise false is returned.</returns>
        public bool SaveFile()
        {
			BinaryWriter	sw = null;
			MemoryStream ms = null;
			GZipOutputStream gzos = null;
			FileStream	stream = null;
			
			bool	bail = false;
			int		RecordCount = 0;
			int		EventCount = 0;

			if (_FileName == "")
                _FileName = SuggestFileName;
			
			//check the data to make sure that is complete
			if ((DeviceCal == null) || (DeviceConfig == null) || (DeviceID == null) || 
				(DeviceCaps == null) || (DeviceAlerts == null) || (DeviceNotes == null) || 
				(DeviceInfo == null) || (DeviceInitTime == null))
			{
				bail = true;
			}
			// Once the completeness check has failed, DeviceConfig may be null: the checks below
			// are skipped and the missing-data message is shown.
			if (!bail && DeviceConfig.Data_Enable)
			{
				if ((RecordData == null) || (RecordNotes == null))
				{
					bail = true;
				}
				else
				{
					if (RecordData.Count != RecordNotes.Count)
						bail = true;
					else
						RecordCount = RecordData.Count;
				}
			}
			if (!bail && DeviceConfig.Event_Enable)
			{
				if ((EventData == null) || (EventNotes == null))
				{
					bail = true;
				}
				else
				{
					if (EventData.Count != EventNotes.Count)
						bail = true;
					else
						EventCount = EventData.Count;
				}
			}
			//what if no data is enabled???
			if (!bail && !DeviceConfig.Data_Enable && !DeviceConfig.Event_Enable)
				bail = true;
			
			if (bail)
			{
				MessagePopup.Show(null, string.Format(
					"Could not save file {0}: missing data", _FileName));
				return false;
			}
			
			//check data to see if it is valid
			if (!DeviceCal.valid || !DeviceConfig.valid || !DeviceCaps.valid || 
				!DeviceInfo.valid || !DeviceInitTime.valid)
			{
				MessagePopup.Show(null, string.Format(
					"Could not save file {0}: invalid data", _FileName));
				return false;
			}
			
			try
			{
				//setup the memory stream
				ms = new MemoryStream();
				sw = new BinaryWriter(ms);
				//write the data to it - save in the same order as read
				sw.Write(CreationTime.ToBinary());
				DeviceID.Serialize(ms);
				DeviceConfig.Serialize(ms);
				DeviceInitTime.Serialize(ms);
				DeviceCaps.Serialize(ms);
				sw.Write(DeviceNotes);
				DeviceInfo.Serialize(ms);
				DeviceCal.Serialize(ms);
				DeviceAlerts.Serialize(ms);
				// The record count is written even when the data recorder is disabled, in which
				// case it stays 0. The reader always expects this int.
				sw.Write(RecordCount);
				for(int i = 0; i < RecordCount; i++)
				{
					RecordData[i].Serialize(ms, DeviceConfig);
					sw.Write(RecordNotes[i]);
				}
				sw.Write(EventCount);
				for(int i = 0; i < EventCount; i++)
				{
					// Each event is stored as a sample count, then one timestamp before the first
					// sample only, then per sample the 5-byte data record, the temperature and the
					// valid flag, then the note.
					sw.Write(EventData[i].Count);
					for (int j = 0; j < EventData[i].Count; j++)
					{
						//to save space on the disk, the event time will be in the 
						//filename and not included in the record so that only one
						//date time is stored per event record.
						if (j == 0)
							sw.Write(EventData[i][j].TimeStamp.ToBinary());
						sw.Write(EventData[i][j].CreateDataRecord());
						sw.Write(EventData[i][j].Temperature);
						sw.Write(EventData[i][j].valid);
					}
					sw.Write(EventNotes[i]);
				}
				GUISettings.Serialize(ms);

				// The flush pushes buffered bytes into ms before hashing. Nulling sw, rather than
				// closing it, keeps ms open.
				sw.Flush();
				sw = null;
				
				// The hash covers the uncompressed payload only, not the header, and is stored
				// ahead of the payload so OpenFile can check it after decompressing.
				MD5 md5 = MD5.Create();
				ms.Seek(0, SeekOrigin.Begin);
				byte[] hash = md5.ComputeHash(ms);
				
				// FileMode.Create truncates an existing file. A failure after this point can leave
				// a partial file on disk.
				stream = File.Open(_FileName,FileMode.Create);
				sw = new BinaryWriter(stream);

				// write the snr header with the current device type, file type and version
				SNRFileUtilities.Write_SNR_Header(sw, 
				                                  (uint)DeviceType.GP1,
				                                  (uint)DormeliaFileType.GP1EpochData,
				                                  (uint)FileTypeVersion.GP1EpochData_1_2,
				                                  "GP1 Data/Event Recorder");
				
				// The reader takes this flag to decide whether to decompress, so a file records
				// its own compression choice.
				sw.Write(SaveCompressedSNR);
				sw.Write(hash);
				sw.Flush();
				sw = null;
				
				ms.Seek(0, SeekOrigin.Begin);
				if (SaveCompressedSNR)
				{
					// The gzip stream wraps the same FileStream after the header. It is closed in
					// finally before the FileStream, so the gzip trailer is written first.
					gzos = new GZipOutputStream(stream);
					ms.WriteTo(gzos);
					//the finally is going to close the stream
				}
				else
					ms.WriteTo(stream);
			}
			catch(Exception ex)
			{
				MessagePopup.Show(null, string.Format(
					"Could not save file {0}: {1}", _FileName, ex.Message));
				return false;
			}
			finally
			{
				// Close order matters: gzos, then stream, then ms.
				if (gzos != null)
					gzos.Close();

				if (stream != null)
					stream.Close();
				
				if (ms != null)
					ms.Close();
			}

			// The changed flag is cleared only on a successful write.
			SetChanged(false);
			return true;
        }

		/// <summary>
		/// Checks the SNR Header of the file specified by FileName to see
		/// if this DocumentObject can read its contents.
		/// </summary>
		/// <param name="FileName">The FullPath of the file to be checked.</param>
		/// <returns>True if this document can read the file, otherwise false.</returns>
		public bool CanOpenFile(string FileName)
        {
			return CanOpenFile(FileName, false);
		}
		
		/// <summary>
		/// Version 1.1 and 1.2 files are both accepted for reading, though SaveFile always writes
		/// 1.2.
		/// </summary>
		private bool CanOpenFile(string FileName, bool ShowError)
        {
			// read the SNR Header
			SNRFileUtilities.SNRHeader header = 
				SNRFileUtilities.Read_SNR_FileHeader(FileName);
			
			//check to see if the file type is correct for this DocumentObject
			if (header.Compare((uint)DeviceType.GP1, (uint)DormeliaFileType.GP1EpochData,
			                   (uint)FileTypeVersion.GP1EpochData_1_1))
				return true;
			if (header.Compare((uint)DeviceType.GP1, (uint)DormeliaFileType.GP1EpochData,
			                   (uint)FileTypeVersion.GP1EpochData_1_2))
				return true;
			
			if (ShowError)
			{
				// The error text uses the document's current _FileName, not the FileName being
				// checked.
				MessagePopup.Show(null, 
				                  string.Format("Could not open file {0}, " +
				                                "Unsupported file type: ({1}.{2}.{3}) {4}",
				                                _FileName,
				                                header.Device.ToString(),
				                                header.FileType.ToString(),
				                                header.FileTypeVersion.ToString(),
				                                header.Description));
			}
			return false;
		}
		
		/// <summary>
		/// Reads the data from the specified filename into the document.
		/// </summary>
		/// <param name="FileName">The FullPath of the file to be imported.</param>
		/// <returns>True if the file was open correctly, otherwise false.</returns>
		public bool OpenFile(string FileName)
		{
			BinaryReader	sr = null;
			FileStream		stream = null;
			GZipInputStream gzis = null;
			MemoryStream	ms = null;
			
			//temporary values just in case we have a error during open
			int		RecordCount = 0;
			int		EventCount = 0;
			
			SNRFileUtilities.SNRHeader Header;
			DateTime CreationTime_t;
			List<EpochDataRecord> RecordData_t;
			List<string> RecordNotes_t;
			DeviceCal DeviceCal_t;
			DeviceConfig DeviceConfig_t;
			DeviceIdentify DeviceID_t;
			DeviceCaps DeviceCaps_t;
			DeviceAlerts DeviceAlerts_t;
			string DeviceNotes_t;
			DeviceInfo DeviceInfo_t;
			InitTime DeviceInitTime_t;
			List<List<RawDataRecord>> EventData_t;
			List<string> EventNotes_t;
			CGUISettings GUISettings_t;
			
			try
			{
				//check to see that we can actually open this file
				if (!CanOpenFile(FileName, true))
					return false;

		        // Read the file into memory
				stream = File.Open(FileName, FileMode.Open, FileAccess.Read);
				sr = new BinaryReader(stream);

				Header = SNRFileUtilities.Read_SNR_Header(sr);
				
				bool gz = sr.ReadBoolean();
				// 0x10 is the MD5 digest length, which matches the hash SaveFile writes right
				// after the compression flag.
				byte[] fhash = sr.ReadBytes(0x10);
				
				// Only the reference is dropped, not the reader itself, so the FileStream stays
				// open for the payload copy below.
				sr = null;
				ms = new MemoryStream();
				
				// The hash is computed over the decompressed payload. A file saved with or without
				// compression therefore checks the same way.
				if (gz)
				{
					gzis = new GZipInputStream(stream);
					Utilities.StreamCopy(gzis, ms);
					gzis.Close();
					gzis = null;
				}
				else
				{
					Utilities.StreamCopy(stream, ms);
				}
				stream.Close();
				stream = null;
				
				MD5 md5 = MD5.Create();
				ms.Seek(0, SeekOrigin.Begin);
				byte[] hash = md5.ComputeHash(ms);
				
				// A mismatch here rejects the file before any field is parsed. Any change to the
				// payload layout without a matching change in SaveFile shows up here as a checksum
				// failure, not a parse error.
				if (!Utilities.CompareByteArray(fhash, hash))
				{
					MessagePopup.Show(null, string.Format(
						"Could not open file {0}: MD5 Sum Fail", _FileName));
					return false;
				}

				// The hash pass left the stream at its end, so it must be rewound before parsing.
				ms.Seek(0, SeekOrigin.Begin);
				sr = new BinaryReader(ms);
				
				//parse data from the memory stream, must be in the same order as the write.
				CreationTime_t = DateTime.FromBinary(sr.ReadInt64());
				DeviceID_t = new DeviceIdentify();
				DeviceID_t.Deserialize(ms);
				DeviceConfig_t = new DeviceConfig();
				DeviceConfig_t.Deserialize(ms);
				// Each validity check happens right after its own Deserialize. This stops before
				// later fields are read with a bad config, for example the record size and the
				// range below.
				if (!DeviceConfig_t.valid)
				{
					MessagePopup.Show(null, string.Format(
						"Could not open file {0}: Invalid Device Config", _FileName));
					return false;
				}
				DeviceInitTime_t = new InitTime();
				DeviceInitTime_t.Deserialize(ms);
				if (!DeviceInitTime_t.valid)
				{
					MessagePopup.Show(null, string.Format(
						"Could not open file {0}: Invalid Device Init Time", _FileName));
					return false;
				}
				DeviceCaps_t = new DeviceCaps();
				DeviceCaps_t.Deserialize(ms);
				if (!DeviceCaps_t.valid)
				{
					MessagePopup.Show(null, string.Format(
						"Could not open file {0}: Invalid Device Caps", _FileName));
					return false;
				}
				DeviceNotes_t = sr.ReadString();
				DeviceInfo_t = new DeviceInfo();
				DeviceInfo_t.Deserialize(ms);
				if (!DeviceInfo_t.valid)
				{
					MessagePopup.Show(null, string.Format(
						"Could not open file {0}: Invalid Device Info", _FileName));
					return false;
				}
				DeviceCal_t = new DeviceCal();
				DeviceCal_t.Deserialize(ms);
				if (!DeviceCal_t.valid)
				{
					MessagePopup.Show(null, string.Format(
						"Could not open file {0}: Invalid Device Calibration", _FileName));
					return false;
				}
				DeviceAlerts_t = new DeviceAlerts();
				DeviceAlerts_t.Deserialize(ms);
				RecordCount = sr.ReadInt32();
				RecordData_t = new List<EpochDataRecord>();
				RecordNotes_t = new List<string>();
				// A non-zero record count is only accepted when the data recorder is enabled,
				// because record deserialisation depends on the config's enabled measurements.
				if (RecordCount > 0)
				{
					if (!DeviceConfig_t.Data_Enable)
					{
						MessagePopup.Show(null, string.Format(
							"Could not open file {0}: Invalid Epoch Data Records", _FileName));
						return false;
					}
					for(int i = 0; i < RecordCount; i++)
					{
						EpochDataRecord r = new EpochDataRecord();
						r.Deserialize(ms, DeviceConfig_t);
						RecordData_t.Add(r);
						RecordNotes_t.Add(sr.ReadString());
					}
				}
				EventCount = sr.ReadInt32();
				EventData_t = new List<List<RawDataRecord>>();
				EventNotes_t = new List<string>();
				// Event records, like data records, are only accepted when the event recorder is
				// enabled.
				if (EventCount > 0)
				{
					if (!DeviceConfig_t.Event_Enable)
					{
						MessagePopup.Show(null, string.Format(
							"Could not open file {0}: Invalid Event Data Records", _FileName));
						return false;
					}
					for (int i = 0; i < EventCount; i++)
					{
						int records = sr.ReadInt32();
						List<RawDataRecord> ent = new List<RawDataRecord>();
						//to save space on the disk, the event time will be in the 
						//filename and not included in the record so that only one
						//date time is stored per event record.
						DateTime ts = DateTime.UtcNow;
						
						for (int j = 0; j < records; j++)
						{
							RawDataRecord r = new RawDataRecord();
							if (j == 0)
								ts = DateTime.FromBinary(sr.ReadInt64());
							r.TimeStamp = ts;
							// Five bytes per raw sample is the same length CreateDataRecord writes
							// in SaveFile.
							r.ParseDataRecord(sr.ReadBytes(5), 0);
							r.Temperature = sr.ReadDouble();
							// Calibration needs DeviceCal_t and the accelerometer range, so both
							// must already be read at this point in the stream.
							r.CalibrateData(DeviceCal_t, DeviceConfig_t.Accel_Range);
							r.valid = sr.ReadBoolean();
							ent.Add(r);
							//ts is used in order to minimize the size of the event records on the disk
							//otherwise they are actually off by less than 10ms apart. This makes sure
							//that they are a consistent 10ms apart.
							ts = ts.AddSeconds(0.01);
						}
						EventData_t.Add(ent);
						EventNotes_t.Add(sr.ReadString());
					}
				}
				GUISettings_t = new CGUISettings();
				GUISettings_t.Deserialize(ms);
			}
			catch(Exception ex)
			{
				MessagePopup.Show(null, string.Format(
					"Could not open file {0}: {1}", _FileName, ex.Message));
				return false;
			}
			finally
			{
				if (gzis != null)
					gzis.Close();
				
				if(stream != null)
					stream.Close();
				
				if(ms != null)
					ms.Close();
			}
			
			// The document's fields are only replaced after the whole file has parsed. A failed
			// open leaves the current document untouched.
			CreationTime = CreationTime_t;
			RecordData = RecordData_t;
			RecordNotes = RecordNotes_t;
			DeviceCal = DeviceCal_t;
			DeviceConfig = DeviceConfig_t;
			DeviceID = DeviceID_t;
			DeviceCaps = DeviceCaps_t;
			DeviceAlerts = DeviceAlerts_t;
			DeviceNotes = DeviceNotes_t;
			DeviceInfo = DeviceInfo_t;
			DeviceInitTime = DeviceInitTime_t;
			EventData = EventData_t;
			EventNotes = EventNotes_t;
			GUISettings = GUISettings_t;
			// On error paths the messages above still show the previous _FileName, not the
			// FileName argument.
			_FileName = FileName;
			
			SetChanged(false);
			return true;
		}

		/// <summary>
		/// Gets whether this document supports exporting its data.
		/// </summary>
		/// <value>Always <c>true</c>.</value>
		public bool SupportExport
        {
            get
            {
	            return true;
            }
        }

		/// <summary>
		/// Determines the number of lines to be put into each csv file.
		/// </summary>
		private int ExportSplitSize = 65000;

		/// <summary>
		/// Export the data in comma seperated value (CSV) format. If the file name
		/// is empty, a filename is suggested.
		/// </summary>
		/// <param name="FileName">The FullPath of the file to be exported.</param>
		/// <returns>True if the file was exported correctly, otherwise false.</returns>
		public bool ExportFile(string FileName)
		{
			bool bail = false;
			if (FileName == "")
                FileName = SuggestFileName;
			
			//check the data to make sure that is complete
			if ((DeviceCal == null) || (DeviceConfig == null) || (DeviceID == null) || 
				(DeviceCaps == null) || (DeviceAlerts == null) || (DeviceNotes == null) || 
				(DeviceInfo == null) || (DeviceInitTime == null))
			{
				bail = true;
			}
			if (!bail && DeviceConfig.Data_Enable)
			{
				if ((RecordData == null) || (RecordNotes == null))
				{
					bail = true;
				}
				else
				{
					if (RecordData.Count != RecordNotes.Count)
						bail = true;
				}
			}
			if (!bail && DeviceConfig.Event_Enable)
			{
				if ((EventData == null) || (EventNotes == null))
				{
					bail = true;
				}
				else
				{
					if (EventData.Count != EventNotes.Count)
						bail = true;
				}
			}
			//what if no data is enabled???
			if (!bail && !DeviceConfig.Data_Enable && !DeviceConfig.Event_Enable)
				bail = true;
			
			if (bail)
			{
				MessagePopup.Show(null, string.Format(
					"Could not export file {0}: missing data", FileName));
				return false;
			}
			
			//check data to see if it is valid
			if (!DeviceCal.valid || !DeviceConfig.valid || !DeviceCaps.valid || 
				!DeviceInfo.valid || !DeviceInitTime.valid)
			{
				MessagePopup.Show(null, string.Format(
					"Could not export file {0}: invalid data", FileName));
				return false;
			}

			//determine if we need to split the csv data
			//the csv splitting feature is to fix that fact that Excel and many other 
			//programs only import csv files with 65,535 lines
			bool split = false;
			//determine the number of lines
			int total = 0;
			// The count covers data rows only, not configuration or header lines, so it only
			// approximates the line count.
			if (DeviceConfig.Data_Enable)
				total += RecordData.Count;
			if (DeviceConfig.Event_Enable)
			{
				foreach (List<RawDataRecord> ent in EventData)
				{
					total += ent.Count;
				}
			}
			//see if we need to ask to split the csv data
			if (total > ExportSplitSize)
			{
				if (MessageBox.Show("Would you like to split the dataset into multiple csv files? This will allow it to be opened correctly by popular office software.", 
				                    "Split CSV Data", 
				                    MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					split = true;
				}
			}
			try
			{
				ExportDataCSV(FileName, split);
			}
			catch(Exception ex)
			{
				MessagePopup.Show(null, string.Format(
					"Could not export file {0}: {1}", FileName, ex.Message));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Export the data in comma seperated value (CSV) format.
		/// </summary>
		/// <param name="FileName">The Fullpath of the file to be exported.</param>
		/// <param name="split">True if the file should be split into blocks of 65,000 lines, false otherwise.</param>
		private void ExportDataCSV(string FileName, bool split)
		{
			// FileHeader is set before each section's header line, so SplitWriter has a header for
			// continuation files.
			SplitWriter sw = new SplitWriter(FileName, ExportSplitSize, split, "");
			// The SplitWriter is closed even when a section throws. ExportFile then reports the
			// exception.
			try
			{
				sw.Open();
				sw.WriteLine(DeviceConfigToCSV());
				
				//just record data
				if (DeviceConfig.Data_Enable)
				{
					sw.WriteLine(string.Format(
						"\nData Recorder,{0},records", RecordData.Count));
					sw.FileHeader = DataRecordHeader();
					sw.WriteLine(sw.FileHeader);
					DataRecordsToCSV(sw);
				}
				
				//just event data
				if (DeviceConfig.Event_Enable)
				{
					int count = 0;
					foreach (List<RawDataRecord> e in EventData)
					{
						count += e.Count;
					}
					sw.WriteLine(string.Format(
						"\nEvent Recorder,{0},records,{1},events", 
						count, EventData.Count));
					sw.FileHeader = "Record #, Event, Date, Time, X, Y, Z, VM, Temperature, Note";
					sw.WriteLine(sw.FileHeader);
					EventRecordsToCSV(sw);
				}
			}
			finally
			{
				sw.Close();
			}
		}
		
		/// <summary>
		/// Create the EpochDataRecord csv file header based on the enabled options
		/// in the DeviceConfig.
		/// </summary>
		/// <returns>The csv header string.</returns>
		private string DataRecordHeader()
		{
			List<string> sl = new List<string>();
			sl.Add("Record #");
			sl.Add("Date");
			sl.Add("Time");
			if (DeviceConfig.Measurement_Enable.XAxis_Max)
				sl.Add("XAxis Max (g)");
			if (DeviceConfig.Measurement_Enable.XAxis_Min)
				sl.Add("XAxis Min (g)");
			if (DeviceConfig.Measurement_Enable.XAxis_Average)
				sl.Add("XAxis Average (g)");
			if (DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
				sl.Add("XAxis Threshold Count");
			if (DeviceConfig.Measurement_Enable.YAxis_Max)
				sl.Add("YAxis Max (g)");
			if (DeviceConfig.Measurement_Enable.YAxis_Min)
				sl.Add("YAxis Min (g)");
			if (DeviceConfig.Measurement_Enable.YAxis_Average)
				sl.Add("YAxis Average (g)");
			if (DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
				sl.Add("YAxis Threshold Count");
			if (DeviceConfig.Measurement_Enable.ZAxis_Max)
				sl.Add("ZAxis Max (g)");
			if (DeviceConfig.Measurement_Enable.ZAxis_Min)
				sl.Add("ZAxis Min (g)");
			if (DeviceConfig.Measurement_Enable.ZAxis_Average)
				sl.Add("ZAxis Average (g)");
			if (DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
				sl.Add("ZAxis Threshold Count");
			if (DeviceConfig.Measurement_Enable.VM_Max)
				sl.Add("VM Max (g)");
			if (DeviceConfig.Measurement_Enable.VM_Average)
				sl.Add("VM Average (g)");
			if (DeviceConfig.Measurement_Enable.VM_ThresholdCount)
				sl.Add("VM Threshold Count");
			if (DeviceConfig.Measurement_Enable.Orientation)
			{
				sl.Add("First Orientation");
				sl.Add("Orientation");
			}
			if (DeviceConfig.Measurement_Enable.Near_ZeroG_Count)
				sl.Add("Near zero g count");
			if (DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration)
				sl.Add("Near zero g max duration (s)");
			if (DeviceConfig.Measurement_Enable.Peak_Width)
			{
				sl.Add("Peak Duration - Peak (g)");
				sl.Add("Peak Duration - Duration (s)");
				sl.Add("Peak Duration - DeltaV (m/s)");
				sl.Add("Peak Duration - Near zero g");
			}
			if (DeviceConfig.Measurement_Enable.Temperature)
				sl.Add("Temperature (°C)");
			if (DeviceConfig.Measurement_Enable.Button_Press)
				sl.Add("Button press");
			if (DeviceConfig.Measurement_Enable.Battery_Voltage)
				sl.Add("Battery voltage (v)");
			sl.Add("Notes");
			sl.Add("Alerts");
			return Utilities.ListString(sl, ",");
		}
		
		/// <summary>
		/// Convert the List of EpochDataRecord to csv records in the file.
		/// </summary>
		/// <param name="sw">The SplitWriter object.</param>
		private void DataRecordsToCSV(SplitWriter sw)
		{
			List<string> sl = new List<string>();
			int count = 0;
			foreach (EpochDataRecord edr in RecordData)
			{
				sl.Add(string.Format("{0}", count));
				// The comma inside the format string deliberately splits date and time into the
				// two header columns.
				sl.Add(edr.TimeStamp.ToString("MM/dd/yyyy,HH:mm:ss"));
				if (DeviceConfig.Measurement_Enable.XAxis_Max)
				{
					sl.Add(string.Format("{0}", edr.X_Max));
				}
				if (DeviceConfig.Measurement_Enable.XAxis_Min)
				{
					sl.Add(string.Format("{0}", edr.X_Min));
				}
				if (DeviceConfig.Measurement_Enable.XAxis_Average)
				{
					sl.Add(string.Format("{0}", edr.X_Average));
				}
				if (DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
				{
					sl.Add(string.Format("{0}", edr.X_ThresholdCount));
				}
				if (DeviceConfig.Measurement_Enable.YAxis_Max)
				{
					sl.Add(string.Format("{0}", edr.Y_Max));
				}
				if (DeviceConfig.Measurement_Enable.YAxis_Min)
				{
					sl.Add(string.Format("{0}", edr.Y_Min));
				}
				if (DeviceConfig.Measurement_Enable.YAxis_Average)
				{
					sl.Add(string.Format("{0}", edr.Y_Average));
				}
				if (DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
				{
					sl.Add(string.Format("{0}", edr.Y_ThresholdCount));
				}
				if (DeviceConfig.Measurement_Enable.ZAxis_Max)
				{
					sl.Add(string.Format("{0}", edr.Z_Max));
				}
				if (DeviceConfig.Measurement_Enable.ZAxis_Min)
				{
					sl.Add(string.Format("{0}", edr.Z_Min));
				}
				if (DeviceConfig.Measurement_Enable.ZAxis_Average)
				{
					sl.Add(string.Format("{0}", edr.Z_Average));
				}
				if (DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
				{
					sl.Add(string.Format("{0}", edr.Z_ThresholdCount));
				}
				if (DeviceConfig.Measurement_Enable.VM_Max)
				{
					sl.Add(string.Format("{0}", edr.VM_Max));
				}
				if (DeviceConfig.Measurement_Enable.VM_Average)
				{
					sl.Add(string.Format("{0}", edr.VM_Average));
				}
				if (DeviceConfig.Measurement_Enable.VM_ThresholdCount)
				{
					sl.Add(string.Format("{0}", edr.VM_ThresholdCount));
				}
				if (DeviceConfig.Measurement_Enable.Orientation)
				{
					sl.Add(string.Format("{0}", edr.First_Orientation.OrtString()));
					sl.Add(string.Format("{0}", edr.Orientation.OrtString()));
				}
				if (DeviceConfig.Measurement_Enable.Near_ZeroG_Count)
				{
					sl.Add(string.Format("{0}", edr.Near_ZeroG_Count));
				}
				if (DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration)
				{
					sl.Add(string.Format("{0}", edr.Near_ZeroG_MaxDurration));
				}
				if (DeviceConfig.Measurement_Enable.Peak_Width)
				{
					sl.Add(string.Format("{0}", edr.Peak_Width_Peak));
					sl.Add(string.Format("{0}", edr.Peak_Width_Durration));
					sl.Add(string.Format("{0}", edr.Peak_Width_DeltaV));
					sl.Add(string.Format("{0}", edr.Peak_Width_Near_ZeroG));
				}
				if (DeviceConfig.Measurement_Enable.Temperature)
				{
					sl.Add(string.Format("{0}", edr.Temperature));
				}
				if (DeviceConfig.Measurement_Enable.Button_Press)
				{
					sl.Add(string.Format("{0}", 
					                    edr.Button_Press.BoolString("Pressed", " Not Pressed")));
				}
				if (DeviceConfig.Measurement_Enable.Battery_Voltage)
				{
					sl.Add(string.Format("{0}", edr.Battery_Voltage));
				}
				// Notes are indexed by the record position, which relies on RecordNotes having the
				// same count as RecordData. Export checks this first.
				sl.Add(RecordNotes[count]);
				sl.Add(string.Format(
					"{0}", EpochAlertString(edr)));
				sw.WriteLine(Utilities.ListString(sl, ","));
				sl.Clear();
				count++;
			}
		}
		
		/// <summary>
		/// Convert the List of EventRecord to csv records in the file.
		/// </summary>
		/// <param name="sw">The SplitWriter object to write the csv data.</param>
		private void EventRecordsToCSV(SplitWriter sw)
		{
			List<string> sl = new List<string>();
			int e_count = 0;
			int dataCount = 0;
			bool firstRow = true;
			foreach (List<RawDataRecord> e in EventData)
			{
				foreach (RawDataRecord r in e)
				{
					sl.Add(string.Format("{0}", dataCount));
					sl.Add(string.Format("{0}", e_count));
					sl.Add(r.TimeStamp.ToString("MM/dd/yyyy"));
					sl.Add(r.TimeStamp.ToString(" HH:mm:ss.ff"));
					sl.Add(string.Format("{0:0.000}", r.X));
					sl.Add(string.Format("{0:0.000}", r.Y));
					sl.Add(string.Format("{0:0.000}", r.Z));
					sl.Add(string.Format("{0:0.000}", Utilities.ComputeVM(r.X, r.Y, r.Z)));
					sl.Add(string.Format("{0:0.0}", r.Temperature));
					// The event note is written only on the first row of each event. Later rows of
					// that event have one fewer column.
					if (firstRow)
					{
						sl.Add(EventNotes[e_count]);
						firstRow = false;
					}
					sw.WriteLine(Utilities.ListString(sl, ","));
					sl.Clear();
					dataCount++;
				}
				e_count++;
				firstRow = true;
			}
		}
		
		/// <summary>
		/// Create a csv string describing an EpochDataRecord alert states.
		/// </summary>
		/// <param name="edr">The EpochDataRecord to export to a csv string.</param>
		/// <returns>The csv string.</returns>
		private string EpochAlertString(EpochDataRecord edr)
		{
			List<string> sl = new List<string>();
			if (!edr.valid)
				sl.Add("Invalid Record");
			// The alert names are joined with commas, so several alerts spread over several CSV
			// cells after the Alerts column.
			if (edr.Alerts.XAxis_Max)
				sl.Add("X Max");
			if (edr.Alerts.XAxis_Min)
				sl.Add("X Min");
			if (edr.Alerts.XAxis_Average)
				sl.Add("X Avg");
			if (edr.Alerts.XAxis_ThresholdCount)
				sl.Add("X Thresh Cnt");
			if (edr.Alerts.YAxis_Max)
				sl.Add("Y Max");
			if (edr.Alerts.YAxis_Min)
				sl.Add("Y Min");
			if (edr.Alerts.YAxis_Average)
				sl.Add("Y Avg");
			if (edr.Alerts.YAxis_ThresholdCount)
				sl.Add("Y Thresh Cnt");
			if (edr.Alerts.ZAxis_Max)
				sl.Add("Z Max");
			if (edr.Alerts.ZAxis_Min)
				sl.Add("Z Min");
			if (edr.Alerts.ZAxis_Average)
				sl.Add("Z Avg");
			if (edr.Alerts.ZAxis_ThresholdCount)
				sl.Add("Z Thresh Cnt");
			if (edr.Alerts.VM_Max)
				sl.Add("VM Max");
			if (edr.Alerts.VM_Average)
				sl.Add("VM Avg");
			if (edr.Alerts.VM_ThresholdCount)
				sl.Add("VM Thresh Cnt");
			if (edr.Alerts.Orientation)
				sl.Add("Orientation");
			if (edr.Alerts.Temperature_Low)
				sl.Add("Temp Low");
			if (edr.Alerts.Temperature_High)
				sl.Add("Temp High");
			if (edr.Alerts.Near_ZeroG)
				sl.Add("Near Zero g");
			if (edr.Alerts.Peak_Width)
				sl.Add("Peak Duration");
			
			// An empty string rather than "none" keeps the Alerts cell blank in CSV rows.
			if (sl.Count == 0)
			{
				return "";
			}
			else
				return Utilities.ListString(sl, ",");
		}
		
		/// <summary>
		/// Exports the current GP1Data Device Configuration and Notes to a CSV string.
		/// </summary>
		/// <returns>A CSV string.</returns>
		public string DeviceConfigToCSV()
		{
			string dc = "Device Configuration\n";
			dc += string.Format("Device,{0}\n", DeviceID.DeviceTypeName());
			dc += string.Format("Serial Number,{0}\n", DeviceID.SerialNumber);
			dc += string.Format("Firmware Version,{0}\n", DeviceID.FirmwareVersion.VersionString());
			dc += string.Format("Software Version,{0}\n", Application.ProductVersion);
			dc += string.Format("Mission Notes,{0}\n", DeviceNotes);
			dc += string.Format("Accelerometer Range,{0}\n", 
			                    DeviceCaps.AccelRange(DeviceConfig.Accel_Range) + "g");
			dc += string.Format("Recorders Enabled,{0}\n", RecorderString(DeviceConfig));
			if (DeviceConfig.Data_Enable)
			{
				// Without a data record yet, the first and last record and the duration read "No Data".
				string first = "No Data", last = "No Data", md = "No Data";
				if (RecordData.Count > 0)
				{
					DateTime d1 = RecordData[0].TimeStamp;
					DateTime d2 = RecordData[RecordData.Count - 1].TimeStamp;
					md = MissionDuration(d1, d2, DeviceConfig.Epoch);
					first = UtcTimeString(d1);
					last = UtcTimeString(d2);
				}
				dc += string.Format("Measurements Enabled,{0}\n", MeasurementString());
				dc += string.Format("Epoch Setting,{0} Seconds\n",DeviceConfig.Epoch);
				dc += string.Format("Programmed Alerts,{0}\n", ProgramAlertString(DeviceConfig));
				dc += string.Format("Init Time,{0} UTC\n", DeviceInitTime.Time_Date.ToString("MM/dd/yyyy HH:mm:ss"));
				dc += string.Format("First Mission Record,{0}\n", first);
				dc += string.Format("Last Mission Record,{0}\n", last);
				dc += string.Format("Mission Duration,{0}\n", md);
				dc += string.Format("Temperature Range,{0}\n", TempRange(RecordData));
				dc += string.Format("Mission VM Max,{0}\n", VMMaxGRange(RecordData));
				dc += string.Format("Alert Occurances,{0}\n", TriggeredAlertsString(RecordData, DeviceAlerts));
			}
			if (DeviceConfig.Event_Enable)
			{
				dc += string.Format("Recorded events,{0}\n", EventData.Count);
			}
			
			//if just the data recorder is function, add the full part
			if (DeviceConfig.Data_Enable)
			{
				dc += "\nEnabled Measurements\n";
				dc += GP1Common.XAxisString(DeviceConfig);
				dc += GP1Common.YAxisString(DeviceConfig);
				dc += GP1Common.ZAxisString(DeviceConfig);
				dc += GP1Common.VMString(DeviceConfig);
				dc += GP1Common.OrientationString(DeviceConfig);
				dc += GP1Common.NZGString(DeviceConfig);
				dc += GP1Common.PeakDurationString(DeviceConfig);
				dc += GP1Common.TemperatureString(DeviceConfig);
				dc += GP1Common.ButtonString(DeviceConfig);
				dc += GP1Common.BatteryString(DeviceConfig);
			}
			if (DeviceConfig.Event_Enable)
			{
				//if just the event recorder exists, add the full part
				dc += "\nEvent Recorder\n";
				dc += GP1Common.EventRecorderString(DeviceConfig);
			}
			return dc;
		}
		
		public string MeasurementString()
		{
			List<string> sl = new List<string>();
			if (DeviceConfig.Measurement_Enable.XAxis_Max)
				sl.Add("XAxis Max");
			if (DeviceConfig.Measurement_Enable.XAxis_Min)
				sl.Add("XAxis Min");
			if (DeviceConfig.Measurement_Enable.XAxis_Average)
				sl.Add("XAxis Average");
			if (DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
				sl.Add("XAxis Threshold Count");
			if (DeviceConfig.Measurement_Enable.YAxis_Max)
				sl.Add("YAxis Max");
			if (DeviceConfig.Measurement_Enable.YAxis_Min)
				sl.Add("YAxis Min");
			if (DeviceConfig.Measurement_Enable.YAxis_Average)
				sl.Add("YAxis Average");
			if (DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
				sl.Add("YAxis Threshold Count");
			if (DeviceConfig.Measurement_Enable.ZAxis_Max)
				sl.Add("ZAxis Max");
			if (DeviceConfig.Measurement_Enable.ZAxis_Min)
				sl.Add("ZAxis Min");
			if (DeviceConfig.Measurement_Enable.ZAxis_Average)
				sl.Add("ZAxis Average");
			if (DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
				sl.Add("ZAxis Threshold Count");
			if (DeviceConfig.Measurement_Enable.VM_Max)
				sl.Add("VM Max");
			if (DeviceConfig.Measurement_Enable.VM_Average)
				sl.Add("VM Average");
			if (DeviceConfig.Measurement_Enable.VM_ThresholdCount)
				sl.Add("VM Threshold Count");
			if (DeviceConfig.Measurement_Enable.Orientation)
				sl.Add("Orientation");
			if (DeviceConfig.Measurement_Enable.Temperature)
				sl.Add("Temperature");
			if (DeviceConfig.Measurement_Enable.Near_ZeroG_Count)
				sl.Add("Near ZeroG Count");
			if (DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration)
				sl.Add("Near ZeroG Max Duration");
			if (DeviceConfig.Measurement_Enable.Peak_Width)
				sl.Add("Peak Width");
			if (DeviceConfig.Measurement_Enable.Button_Press)
				sl.Add("Button Press");
			if (DeviceConfig.Measurement_Enable.Battery_Voltage)
				sl.Add("Battery Voltage");
			return Utilities.ListString(sl, ",");
		}

		/// <summary>
		/// Create a readable string of a time span, from 0 to day. 
		/// </summary>
		/// <param name="ts">The TimeSpan to convert.</param>
		/// <returns>A readable string of a time span.</returns>
		private string TimeSpanString(TimeSpan ts)
		{
			return TimeSpanString(ts, false);
		}
		
		/// <summary>
		/// Create a readable string of a time span, from 0 to day.
		/// </summary>
		/// <param name="ts">The TimeSpan to convert.</param>
		/// <param name="fracsec">Defines if the difference in seconds is to be displayed as fractional seconds.</param>
		/// <returns>A readable string of a time span.</returns>
		private string TimeSpanString(TimeSpan ts, bool fracsec)
		{
			List<string> sl = new List<string>();
			bool unitShown = false;
			// Once a larger unit is shown, every smaller unit is shown even when zero. For
			// example, 1 day and 5 seconds gives "1 Days 0 Hours 0 Minutes 5 Seconds".
			if (ts.Days > 0)
			{
				sl.Add(string.Format("{0} Days", ts.Days));
				unitShown = true;
			}
			if (unitShown || (ts.Hours > 0))
			{
				sl.Add(string.Format("{0} Hours", ts.Hours));
				unitShown = true;
			}
			if (unitShown || (ts.Minutes > 0))
			{
				sl.Add(string.Format("{0} Minutes", ts.Minutes));
				unitShown = true;
			}
			// A seconds entry is always added, so sl is never empty and "none" is never produced.
			// Zero seconds prints "0 Second".
			if (fracsec)
				sl.Add(string.Format("{0:0.00} Seconds", Math.Round(ts.TotalSeconds % 60, 2)));
			else
				sl.Add(string.Format("{0} Second{1}", ts.Seconds, ts.Seconds > 1 ? "s" : ""));
			
			StringBuilder sb = new StringBuilder();
			if (sl.Count == 0)
			{
				sb.Append("none");
			}
			else
			{
				for(int i = 0; i < sl.Count; i++)
				{
					sb.Append(sl[i]);
					if (i != sl.Count - 1)
						sb.Append(" ");
				}
			}
			return sb.ToString();
		}
		
		private string TriggeredAlertsString(List<EpochDataRecord> data, DeviceAlerts alerts)
		{
			//count the alerts
			int x_max = 0;
			int x_min = 0;
			int x_avg = 0;
			int x_thresh = 0;
			int y_max = 0;
			int y_min = 0;
			int y_avg = 0;
			int y_thresh = 0;
			int z_max = 0;
			int z_min = 0;
			int z_avg = 0;
			int z_thresh = 0;
			int vm_max = 0;
			int vm_avg = 0;
			int vm_thresh = 0;
			int ot = 0;
			int lt = 0;
			int ht = 0;
			int nzg = 0;
			int pw = 0;
			
			List<string> sl = new List<string>();

			// Invalid records are skipped for alert counts. The device-level Full and Power flags
			// are listed first, regardless of record data.
			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].valid)
				{
					if (data[i].Alerts.XAxis_Max)
						x_max++;
					if (data[i].Alerts.XAxis_Min)
						x_min++;
					if (data[i].Alerts.XAxis_Average)
						x_avg++;
					if (data[i].Alerts.XAxis_ThresholdCount)
						x_thresh++;
					if (data[i].Alerts.YAxis_Max)
						y_max++;
					if (data[i].Alerts.YAxis_Min)
						y_min++;
					if (data[i].Alerts.YAxis_Average)
						y_avg++;
					if (data[i].Alerts.YAxis_ThresholdCount)
						y_thresh++;
					if (data[i].Alerts.ZAxis_Max)
						z_max++;
					if (data[i].Alerts.ZAxis_Min)
						z_min++;
					if (data[i].Alerts.ZAxis_Average)
						z_avg++;
					if (data[i].Alerts.ZAxis_ThresholdCount)
						z_thresh++;
					if (data[i].Alerts.VM_Max)
						vm_max++;
					if (data[i].Alerts.VM_Average)
						vm_avg++;
					if (data[i].Alerts.VM_ThresholdCount)
						vm_thresh++;
					if (data[i].Alerts.Orientation)
						ot++;
					if (data[i].Alerts.Temperature_Low)
						lt++;
					if (data[i].Alerts.Temperature_High)
						ht++;
					if (data[i].Alerts.Near_ZeroG)
						nzg++;
					if (data[i].Alerts.Peak_Width)
						pw++;
				}
			}
			
			if (alerts.Full_Data)
				sl.Add(string.Format("Data Full"));
			if (alerts.Full_Event)
				sl.Add(string.Format("Event Full"));
			if (alerts.Power_Cycle)
				sl.Add(string.Format("Power Interrupt"));
			if (x_max > 0)
				sl.Add(string.Format("X Max={0}", x_max));
			if (x_min > 0)
				sl.Add(string.Format("X Min={0}", x_min));
			if (x_avg > 0)
				sl.Add(string.Format("X Avg={0}", x_avg));
			if (x_thresh > 0)
				sl.Add(string.Format("X Thresh Cnt={0}", x_thresh));
			if (y_max > 0)
				sl.Add(string.Format("Y Max={0}", y_max));
			if (y_min > 0)
				sl.Add(string.Format("Y Min={0}", y_min));
			if (y_avg > 0)
				sl.Add(string.Format("Y Avg={0}", y_avg));
			if (y_thresh > 0)
				sl.Add(string.Format("Y Thresh Cnt={0}", y_thresh));
			if (z_max > 0)
				sl.Add(string.Format("Z Max={0}", z_max));
			if (z_min > 0)
				sl.Add(string.Format("Z Min={0}", z_min));
			if (z_avg > 0)
				sl.Add(string.Format("Z Avg={0}", z_avg));
			if (z_thresh > 0)
				sl.Add(string.Format("Z Thresh Cnt={0}", z_thresh));
			if (vm_max > 0)
				sl.Add(string.Format("VM Max={0}", vm_max));
			if (vm_avg > 0)
				sl.Add(string.Format("VM Avg={0}", vm_avg));
			if (vm_thresh > 0)
				sl.Add(string.Format("VM Thresh Cnt={0}", vm_thresh));
			if (ot > 0)
				sl.Add(string.Format("Orientation={0}", ot));
			if (lt > 0)
				sl.Add(string.Format("Temp Low={0}", lt));
			if (ht > 0)
				sl.Add(string.Format("Temp High={0}", ht));
			if (nzg > 0)
				sl.Add(string.Format("Near zero g={0}", nzg));
			if (pw > 0)
				sl.Add(string.Format("Peak Duration={0}", pw));
			if (sl.Count == 0)
			{
				return "none";
			}
			else
			{
				return Utilities.ListString(sl, ",");
			}
		}
		
		/// <summary>
		/// Converts the Epoch Data Records VM values to g, finds the 
		/// maximum and adds onto the csv string.
		/// </summary>
		/// <param name="data">The List of EpochDataRecord.</param>
		/// <returns>The csv string.</returns>
		private string VMMaxGRange(List<EpochDataRecord> data)
		{
			double val = 0;
			DateTime dt = DateTime.Now;
			bool found = false;
			// "No Data" is returned both for an empty list and when no record is valid.
			if (data.Count == 0)
				return "No Data";
			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].valid)
				{
					//compare the min and max to the value
					if (!found)
					{
						val = data[i].VM_Max;
						dt = data[i].TimeStamp;
						found = true;
					}
					else
					{
						// On ties the earliest timestamp is kept, since only a strictly larger
						// value replaces it.
						if (data[i].VM_Max > val)
						{
							val = data[i].VM_Max;
							dt = data[i].TimeStamp;
						}
					}
				}
				
			}
			if (found)
			{
				// gformat completes the composite format, for example "{0:0.00}g @ 03/15/2024
				// 13:45:01 UTC" giving "2.35g @ ...".
				return string.Format(
					("{0" + 
					 gformat + 
					 dt.ToString(" @ MM/dd/yyyy HH:mm:ss UTC")),val);
			}
			else
			{
				return "No Data";
			}
		}
		
		private string TempRange(List<EpochDataRecord> data)
		{
			double min = 0;
			double max = 0;
			bool found = false;
			if (data.Count == 0)
				return "No Data";
			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].valid)
				{
					//compare the min and max to the value
					if (!found)
					{
						min = data[i].Temperature;
						max = data[i].Temperature;
						found = true;
					}
					else
					{
						if (data[i].Temperature > max)
							max = data[i].Temperature;
						if (data[i].Temperature < min)
							min = data[i].Temperature;
					}
				}
				
			}
			if (found)
			{
				// For example, a min of 21.04 and a max of 25.96 gives "21.0°C to 26.0°C".
				return string.Format(
					"{0:0.0}{2} to {1:0.0}{2}", min, max, "°C");
			}
			else
			{
				return "No Data";
			}
		}
		
		/// <summary>
		/// Formats a datetime as a UTC time string.
		/// </summary>
		/// <param name="dt">The datetime, already in UTC.</param>
		/// <returns>The datetime as a string.</returns>
		private string UtcTimeString(DateTime dt)
		{
			return dt.ToString("MM/dd/yyyy HH:mm:ss") + " UTC";
		}
		
		private string ProgramAlertString(DeviceConfig config)
		{
			List<string> sl = new List<string>();
			if (config.Alert_Enable.XAxis_Max)
				sl.Add("X Max");
			if (config.Alert_Enable.XAxis_Min)
				sl.Add("X Min");
			if (config.Alert_Enable.XAxis_Average)
				sl.Add("X Avg");
			if (config.Alert_Enable.XAxis_ThresholdCount)
				sl.Add("X Thresh Cnt");
			if (config.Alert_Enable.YAxis_Max)
				sl.Add("Y Max");
			if (config.Alert_Enable.YAxis_Min)
				sl.Add("Y Min");
			if (config.Alert_Enable.YAxis_Average)
				sl.Add("Y Avg");
			if (config.Alert_Enable.YAxis_ThresholdCount)
				sl.Add("Y Thresh Cnt");
			if (config.Alert_Enable.ZAxis_Max)
				sl.Add("Z Max");
			if (config.Alert_Enable.ZAxis_Min)
				sl.Add("Z Min");
			if (config.Alert_Enable.ZAxis_Average)
				sl.Add("Z Avg");
			if (config.Alert_Enable.ZAxis_ThresholdCount)
				sl.Add("Z Thresh Cnt");
			if (config.Alert_Enable.VM_Max)
				sl.Add("VM Max");
			if (config.Alert_Enable.VM_Average)
				sl.Add("VM Avg");
			if (config.Alert_Enable.VM_ThresholdCount)
				sl.Add("VM Thresh Cnt");
			if (config.Alert_Enable.Orientation)
				sl.Add("Orientation");
			if (config.Alert_Enable.Temperature_Low)
				sl.Add("Temp Low");
			if (config.Alert_Enable.Temperature_High)
				sl.Add("Temp High");
			if (config.Alert_Enable.Near_ZeroG)
				sl.Add("Near zero g");
			if (config.Alert_Enable.Peak_Width)
				sl.Add("Peak Duration");
			if (sl.Count == 0)
			{
				return "none";
			}
			else
			{
				return Utilities.ListString(sl, ",");
			}
		}
		
		private string MissionDuration(DateTime ds, DateTime de, double epoch)
		{
			// One epoch is added because the last record covers its own epoch. For example,
			// records at 0s and 60s with a 60s epoch give 2 Minutes.
			TimeSpan ts = de.AddSeconds(epoch) - ds;
			return TimeSpanString(ts);
		}

		public string RecorderString(DeviceConfig config)
		{
			List<string> sl = new List<string>();
			if (config.Data_Enable)
				sl.Add("Data");
			if (config.Event_Enable)
				sl.Add("Event");
			return Utilities.ListString(sl, "/");
		}
		
		/****
		//GUI Code Starts Here!
		****/
		
		private bool modfied = true;

		/// <summary>
		/// Gets or set the IHost of the IDocument. 
		/// This indicates that the document has opened in the Dormelia Studio GUI.
		/// </summary>
		/// <value>The IHost object (or the Studio version).</value>
		public IHost DocumentHost
        {
            get {return Host;}
            set {
                Host = value;
                // Host is dereferenced without a null check, so assigning null throws.
                Host.DocumentNotify(DocumentNotifyConditions.Opened);
				UpdateViews();
            }
        }

		/// <summary>
		/// Gets the read-only status of the IDocument.
		/// In this particular case it is always read-only.
		/// </summary>
		/// <value><c>true</c> if read-only; otherwise, <c>false</c>.</value>
		public bool DocumentReadOnly
        {
	        get {return true;}
        }

		/// <summary>
		/// Attach to a IDevice if one is present.
		/// In this particular case the device fill not be needed.
		/// </summary>
		/// <param name="dev">The IDevice object.</param>
		public void DeviceAttach(IDevice dev)
        {
        }

		/// <summary>
		/// Detach to a IDevice if one is present.
		/// In this particular case the device fill not be needed.
		/// </summary>
		public void DeviceDetach()
        {
        }
		
		/// <summary>
		/// This is called when the document gui view is closed.
		/// </summary>
		public void Close()
		{
			Host.RemoveView(null);
			Host.DocumentNotify(DocumentNotifyConditions.Closed);
		}

		/// <summary>
		/// The document menu items that should be displayed in the 
		/// Dormelia Studio GUI.
		/// </summary>
		/// <returns>The ToolStripItem to be displayed in the GUI.</returns>
		public ToolStripItem GetDocumentMenu()
        {
			return Document_Menu;
        }

		/// <summary>
		/// The document tool bar buttons that should be displayed in the 
		/// Dormelia Studio GUI.
		/// </summary>
		/// <returns>List of the ToolStripItem objects to be displayed in the GUI.</returns>
		public List<ToolStripItem> GetDocumentToolBar()
        {
			return Document_ToolBar;
        }
		
		/// <summary>
		/// Determines if the data in this object has been changed or not. This is used in
		/// the SaveFile process.
		/// </summary>
		/// <value><c>true</c> if document has changed; otherwise, <c>false</c>.</value>
		public bool DocumentChanged
		{
			get {return modfied;}
		}

		private List<ToolStripItem> Document_ToolBar = null;
		private ToolStripItem Document_Menu = null;
		private IHost Host = null;
		
		private GP1SummaryReport Summary = new GP1SummaryReport();
		private GP1DataView DataView = new GP1DataView();
		private GP1EventView EventView = new GP1EventView();

		private void InitializeComponent()
		{

		}

		private void UpdateViews()
		{
			// Views are only added once DeviceConfig exists, so a host set before OpenFile shows
			// nothing.
			if (DeviceConfig == null)
				return;
			
			if (DeviceConfig.Data_Enable)
			{
				/* This hooks the Summary user control to the tabbed display */
				if (Summary.UpdateView(this))
				{
					Host.AddView(Summary,"Summary");
				}
				
				/* This hooks the DataView user control to the tabbed display */
				if (DataView.UpdateView(this))
				{
					Host.AddView(DataView,"Data Recorder");
				}
			}
			
			if (DeviceConfig.Event_Enable)
			{
				if (EventView.UpdateView(this))
				{
					Host.AddView(EventView,"Event Recorder");
				}
			}
			
			//clear the view being displayed in the gui
			Host.SetView(null);
        }

		/// <summary>
		/// Used for development and debugging of the data import.
		/// </summary>
		/// <returns>A string representing all data in the GP1EpochData file.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("CreationTime: ");
			sb.Append(CreationTime.ToString());
			sb.Append("\n DeviceCal:\n");
			if (DeviceCal != null)
				sb.Append(DeviceCal.ToString());
			
			sb.Append("\n DeviceConfig:\n");
			if (DeviceConfig != null)
				sb.Append(DeviceConfig.ToString());
			
			sb.Append("\n DeviceID:\n");
			if (DeviceID != null)
				sb.Append(DeviceID.ToString());
			
			sb.Append("\n DeviceCaps:\n");
			if (DeviceCaps != null)
				sb.Append(DeviceCaps.ToString());
			
			sb.Append("\n DeviceAlerts:\n");
			if (DeviceAlerts != null)
				sb.Append(DeviceAlerts.ToString());
			
			sb.Append("\n DeviceNotes:\n");
			if (DeviceNotes != null)
				sb.Append(DeviceNotes.ToString());
			
			sb.Append("\n DeviceInfo:\n");
			if (DeviceInfo != null)
				sb.Append(DeviceInfo.ToString());
			
			sb.Append("\n DeviceInitTime:\n");
			if (DeviceInitTime != null)
				sb.Append(DeviceInitTime.ToString());
			
			sb.Append("\n RecordData:\n");
			if (RecordData != null)
			{
				for(int i = 0; i < RecordData.Count; i++)
				{
					sb.Append(EpochDataRecordToCSVString(RecordData[i]));
					sb.Append("," + RecordNotes[i].ToString());
					sb.Append("\n");
				}
			}
			
			sb.Append("\n EventData:\n");
			if (EventData != null)
			{
				for(int i = 0; i < EventData.Count; i++)
				{
					sb.Append(EventNotes[i].ToString() + "\n");
					for (int j = 0; j < EventData[i].Count; j++)
					{
						sb.Append(RawDataRecordToCSVString(EventData[i][j]));
						sb.Append("\n");
					}
				}
			}
			
			sb.Append("\n GUISettings:\n");
			
			return sb.ToString();
		}
		
		private string RawDataRecordToCSVString(RawDataRecord rdr)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0},", rdr.valid);
			sb.AppendFormat("{0},", rdr.TimeStamp.ToString("MM/dd/yyyy HH:mm:ss.ff"));
			sb.AppendFormat("{0},", rdr.Temperature);
			sb.AppendFormat("{0},", rdr.TimeOffset);
			sb.AppendFormat("{0},", rdr.Trigger);
			sb.AppendFormat("{0},", rdr.DataSet);
			sb.AppendFormat("{0},", rdr.X);
			sb.AppendFormat("{0},", rdr.Y);
			sb.AppendFormat("{0},", rdr.Z);
			sb.AppendFormat("{0},", rdr.XCount);
			sb.AppendFormat("{0},", rdr.YCount);
			sb.AppendFormat("{0},", rdr.ZCount);
			return sb.ToString();
		}
		
		private string EpochDataRecordToCSVString(EpochDataRecord edr)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0},", edr.valid);
			sb.AppendFormat("{0},", edr.TimeStamp.ToString("MM/dd/yyyy HH:mm:ss.ff"));
			sb.AppendFormat("{0},", edr.X_Max);
			sb.AppendFormat("{0},", edr.X_Min);
			sb.AppendFormat("{0},", edr.X_Average);
			sb.AppendFormat("{0},", edr.X_ThresholdCount);
			sb.AppendFormat("{0},", edr.Y_Max);
			sb.AppendFormat("{0},", edr.Y_Min);
			sb.AppendFormat("{0},", edr.Y_Average);
			sb.AppendFormat("{0},", edr.Y_ThresholdCount);
			sb.AppendFormat("{0},", edr.Z_Max);
			sb.AppendFormat("{0},", edr.Z_Min);
			sb.AppendFormat("{0},", edr.Z_Average);
			sb.AppendFormat("{0},", edr.Z_ThresholdCount);
			sb.AppendFormat("{0},", edr.VM_Max);
			sb.AppendFormat("{0},", edr.VM_Average);
			sb.AppendFormat("{0},", edr.VM_ThresholdCount);
			sb.AppendFormat("{0},", edr.Temperature);
			sb.AppendFormat("{0},", edr.Near_ZeroG_Count);
			sb.AppendFormat("{0},", edr.Near_ZeroG_MaxDurration);
			sb.AppendFormat("{0},", edr.Peak_Width_Peak);
			sb.AppendFormat("{0},", edr.Peak_Width_Durration);
			sb.AppendFormat("{0},", edr.Peak_Width_DeltaV);
			sb.AppendFormat("{0},", edr.Peak_Width_Near_ZeroG);
			sb.AppendFormat("{0},", edr.Button_Press);
			sb.AppendFormat("{0},", edr.Battery_Voltage);
			sb.AppendFormat("{0},", edr.First_Orientation.OrtString());
			sb.AppendFormat("{0},", edr.Orientation.OrtString());
			sb.AppendFormat("{0}", edr.Alerts.AlertString());
			
			return sb.ToString();
		}

		/// <summary>
		/// The class used to store the GUI settings.
		/// </summary>
		public class CGUISettings
        {
            public void Serialize(Stream stream)
            {
                BinaryWriter sw = new BinaryWriter(stream);

                // use future expansion for items.
                sw.Write((UInt16) 0);
                sw.Flush();
            }

            public void Deserialize(Stream stream)
            {
                BinaryReader sr = new BinaryReader(stream);
                // Only a zero-length settings block is accepted. Any future settings would need a
                // matching size written by Serialize.
                int size = sr.ReadUInt16();

                // use future expansion for items.
                if (size != 0)
                    throw new TTR_Exception(
                        "Deserialize: Unsupported serial stream",
                        TTR_Exceptions.BAD_SERIAL_STREAM);
            }
        }
    }
}
