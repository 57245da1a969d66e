/*
 * Checks the legacy GP1 document class from end to end. It saves a document and reopens it into a
 * new one. It reads a version 1 file that was written under the old ttr type names. It also
 * exports CSV and shows the Summary and Data views through a Host. MakeDoc builds one fixed
 * document, and every test compares against it through AssertSameRecords. The last test also sorts
 * and edits the Data grid and prints the Summary to the cups-pdf printer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Dormelia;
using GP1Legacy;
using ICSharpCode.SharpZipLib.GZip;
using ObdaLin;
using PluginInterface;
using Xunit;

namespace Valdevia.Tests
{
	using GP1EpochData = GP1Legacy.GP1EpochData;

	public class GP1LegacyTests
	{
		/// <summary>A downloaded legacy document: three epoch records, the second one invalid.</summary>
		private static GP1EpochData MakeDoc()
		{
			GP1EpochData d = new GP1EpochData();
			d.CreationTime = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);
			d.DeviceID = new sdcomm.DeviceIdentify { DeviceType = 1, DeviceRevision = 2, SerialNumber = "GP1-0042", FirmwareVersion = new sdcomm.VersionInfo(0, 4, 1, 7) };
			d.DeviceConfig = new SensorDevice.DeviceConfig { valid = true, Notes = "Bridge 7", Mode = 2, Epoch = 10, AccelRange = 1, X_Max = 1.25 };
			d.DeviceCaps = new SensorDevice.DeviceCaps { valid = true, Accelerometer = 0 };
			d.DeviceCal = new SensorDevice.DeviceCal { valid = true, LowBatThreshold = 300 };
			d.DeviceAlerts = new SensorDevice.AlertFlags { Alerts = SensorDevice.AlertFlags.ALERT_XMAX };
			d.DeviceInfo = new SensorDevice.DeviceInfo { valid = true, SerialNumber = "GP1-0042", DeviceRev = 2 };
			d.DeviceNotes = "north span";
			d.RecordData = new List<SensorDevice.EpochDataRecord>();
			for (int i = 0; i < 3; i++)
			{
				byte[] raw = new byte[21];
				// Seeding Random with i gives the same 21 bytes on every run, so the parsed record
				// values repeat between save and reopen.
				new Random(i).NextBytes(raw);
				SensorDevice.EpochDataRecord r = new SensorDevice.EpochDataRecord();
				r.ParseDataRecord(raw, 0);
				// Records are 10 s apart: 12:00:00, 12:00:10 and 12:00:20 UTC. The export test
				// expects these same times in its rows.
				r.TimeStamp = d.CreationTime.AddSeconds(10 * i);
				r.valid = i != 1;
				d.RecordData.Add(r);
			}
			// The third note holds a comma, so the CSV export has to quote it.
			d.RecordNotes = new[] { "start", "", "end, late" };
			return d;
		}

		/// <summary>Opens a file in a new document; a refusal's message box is answered and fails the test.</summary>
		private static GP1EpochData Open(string file)
		{
			GP1EpochData d = new GP1EpochData();
			using (Answer.Press<MessageDlg>("OK"))
				Assert.True(d.OpenFile(file));
			// A freshly opened file must not count as changed.
			Assert.False(d.DocumentChanged);
			return d;
		}

		private static void AssertSameRecords(GP1EpochData a, GP1EpochData b)
		{
			Assert.Equal(a.RecordNotes, b.RecordNotes);
			Assert.Equal(a.RecordData.Select(r => r.Data), b.RecordData.Select(r => r.Data));
			Assert.Equal(a.RecordData.Select(r => r.TimeStamp), b.RecordData.Select(r => r.TimeStamp));
			Assert.Equal(a.RecordData.Select(r => r.valid), b.RecordData.Select(r => r.valid));
			// X_Max, Z_Min, Temperature and the alert bits are added into one number per record,
			// and the sequences of these sums are compared.
			Assert.Equal(a.RecordData.Select(r => r.X_Max + r.Z_Min + r.Temperature + r.Alerts.Alerts), b.RecordData.Select(r => r.X_Max + r.Z_Min + r.Temperature + r.Alerts.Alerts));
			Assert.Equal("Bridge 7", b.DeviceConfig.Notes);
			Assert.Equal(1.25, b.DeviceConfig.X_Max);
			Assert.Equal("north span", b.DeviceNotes);
			Assert.Equal("GP1-0042", b.DeviceID.SerialNumber);
			Assert.Equal("0.4.1.7", b.DeviceID.FirmwareVersion.VersionString());
			Assert.Equal(300, b.DeviceCal.LowBatThreshold);
			Assert.Equal(SensorDevice.AlertFlags.ALERT_XMAX, b.DeviceAlerts.Alerts);
			Assert.Equal("GP1-0042", b.DeviceInfo.SerialNumber);
		}

		[Fact]
		public void SavedFile_OpensInANewDocumentWithTheSameValues_AndOtherFilesAreRefused()
		{
			GP1EpochData doc = MakeDoc();
			// TempFile makes a new folder on each call, so two files can share the name doc.snr.
			string file = Host.TempFile("doc.snr");
			doc.DocumentFileName = file;
			Assert.True(doc.SaveFile());
			Assert.False(doc.DocumentChanged);

			GP1EpochData back = Open(file);
			Assert.Equal(doc.CreationTime, back.CreationTime);
			AssertSameRecords(doc, back);

			string other = Host.TempFile("doc.snr");
			// The text begins with the same three letters as the real header, so CanOpenFile must
			// look past that mark to refuse the file.
			File.WriteAllText(other, "SNR is not enough: this is a text file");
			Assert.False(new GP1EpochData().CanOpenFile(other));
		}

		/// <summary>Names the types as the old ttr assembly did, where SensorDevice was called ttr.</summary>
		private class OldTtrNames : SerializationBinder
		{
			/// <summary>
			/// The binder is only used for writing. Returning null leaves any type lookup to the
			/// formatter's default.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName) { return null; }
			public override void BindToName(Type t, out string assemblyName, out string typeName)
			{
				assemblyName = typeName = null;
				// Types from other assemblies keep the formatter's own naming, because both names
				// stay null. These include the string, the int and the arrays.
				if (t.Assembly != typeof(SensorDevice).Assembly) return;
				assemblyName = "ttr, Version=1.0.372.0, Culture=neutral, PublicKeyToken=null";
				// For example, Dormelia.SensorDevice+DeviceConfig is written as
				// Dormelia.ttr+DeviceConfig.
				typeName = t.FullName.Replace("Dormelia.SensorDevice+", "Dormelia.ttr+");
			}
		}

		[Fact]
		public void Version1FileOfTheOldTtrAssembly_Opens()
		{
			GP1EpochData doc = MakeDoc();
			string file = Host.TempFile("doc.snr");
			using (FileStream fs = File.Create(file))
			{
				// The 15 bytes written raw are the "SNR" mark followed by twelve header bytes, as
				// a version 1 file lays them out.
				fs.Write(new byte[] { (byte)'S', (byte)'N', (byte)'R', 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 }, 0, 15);
				using (GZipOutputStream gz = new GZipOutputStream(fs))
				{
					BinaryFormatter f = new BinaryFormatter { Binder = new OldTtrNames() };
					// The objects are serialized one after another into the gzip stream in this
					// order. The 3 matches the record count. All records' Data arrays are joined
					// into one array, while the valid flags, timestamps and notes go in as arrays
					// of their own.
					object[] items = { doc.DeviceID, doc.DeviceConfig, doc.DeviceNotes, 3, doc.RecordData.SelectMany(r => r.Data).ToArray(),
						doc.RecordData.Select(r => r.valid).ToArray(), doc.RecordData.Select(r => r.TimeStamp).ToArray(), doc.RecordNotes,
						doc.DeviceCal, doc.DeviceCaps, doc.DeviceAlerts, doc.DeviceInfo };
					foreach (object o in items) f.Serialize(gz, o);
				}
			}
			// Taken before opening, so the creation time that opening assigns falls between before
			// and the time just after Open.
			DateTime before = DateTime.UtcNow;
			GP1EpochData back = Open(file);
			// Version 1 kept no creation time: the time of opening stands in.
			Assert.InRange(back.CreationTime, before, DateTime.UtcNow);
			AssertSameRecords(doc, back);
		}

		[Fact]
		public void ExportFile_WritesTheDeviceBlocksAndACsvRowPerRecord()
		{
			string csv = Host.TempFile("doc.csv");
			Assert.True(MakeDoc().ExportFile(csv));
			string[] lines = File.ReadAllLines(csv);
			Assert.Contains("SerialNumber, GP1-0042", lines);
			Assert.Contains("Mission ID,Bridge 7", lines);
			Assert.Contains("Record Count,3", lines);
			int head = Array.FindIndex(lines, l => l.StartsWith("Record,Date,Time,"));
			Assert.EndsWith(",Orientation,Button,Notes", lines[head]);
			string[] rows = lines.Skip(head + 1).ToArray();
			Assert.Equal(3, rows.Length);
			// Numbers start at 1, and the date is month first. The rows keep the 10 s steps from
			// MakeDoc, so record 3 is at 12:00:20.
			Assert.StartsWith("1,03/01/2024,12:00:00,", rows[0]);
			Assert.StartsWith("3,03/01/2024,12:00:20,", rows[2]);
			// The note "end, late" holds a comma, so it is written inside double quotes.
			Assert.EndsWith(",\"end, late\"", rows[2]);
		}

		/// <summary>The record Numbers of the Data view's rows, top to bottom.</summary>
		private static int[] Numbers(DataGridView grid)
		{
			return grid.Rows.Cast<DataGridViewRow>().Select(r => (int)r.Cells["Number"].Value).ToArray();
		}

		[Fact]
		public void OpenedDocument_ShowsSummaryAndData_WhoseSortsKeepNotesOnTheirRecords_AndTheSummaryPrintsOnThePdfPrinter()
		{
			GP1EpochData doc = MakeDoc();
			// The recording runs over New Year.
			DateTime[] times = { new DateTime(2023, 12, 30, 23, 0, 0), new DateTime(2023, 12, 31, 23, 0, 0), new DateTime(2024, 1, 1, 0, 30, 0) };
			for (int i = 0; i < times.Length; i++)
				doc.RecordData[i].TimeStamp = times[i];
			Host host = new Host();
			// The Data view reports the invalid record in a message box.
			using (Answer.Press<MessageDlg>("OK"))
				doc.DocumentHost = host;
			Assert.Equal(new[] { "Summary", "Data" }, host.Views.Keys);

			// A click on a column header sorts by it; a Date sort goes by the calendar, over the year's end.
			Control data = host.Views["Data"].ViewerControl;
			DataGridView grid = Answer.Find<DataGridView>(data, "dataGridView1");
			Assert.Equal("12/30/2023", grid.Rows[0].Cells["Date"].FormattedValue);
			grid.Sort(grid.Columns["Date"], ListSortDirection.Ascending);
			Assert.Equal(new[] { 1, 2, 3 }, Numbers(grid));
			grid.Sort(grid.Columns["Date"], ListSortDirection.Descending);
			Assert.Equal(new[] { 3, 2, 1 }, Numbers(grid));

			// A note typed into a sorted table goes to the record of its row, and is saved there.
			grid.Sort(grid.Columns["Number"], ListSortDirection.Descending);
			DocumentTests.EditNote(data, grid, 0, "checked", "Notes");
			Assert.Equal(new[] { "start", "", "checked" }, doc.RecordNotes);
			Assert.True(doc.DocumentChanged);
			doc.DocumentFileName = Host.TempFile("doc.snr");
			Assert.True(doc.SaveFile());
			Assert.Equal(new[] { "start", "", "checked" }, Open(doc.DocumentFileName).RecordNotes);

			IViewer summary = host.Views["Summary"];
			Assert.True(summary.SupportPrint);
			// The Summary has rendered pages before anything is printed.
			Assert.NotEmpty(Answer.AllControls(summary.ViewerControl).OfType<emfview>().Single().pages);

			// cups-pdf writes each job to its folder for the user (stubs/printer/setup.sh).
			string outDir = Path.Combine("/var/spool/cups-pdf", Environment.UserName);
			// The start is set one second early, so a PDF stamped within the same second still
			// counts.
			DateTime start = DateTime.Now.AddSeconds(-1);
			Assert.True(summary.PrintView(false));
			Func<bool> printed = () => Directory.Exists(outDir) && Directory.GetFiles(outDir, "*.pdf").Any(f => File.GetLastWriteTime(f) >= start && new FileInfo(f).Length > 0);
			// Polls up to 600 times at 100 ms, about 60 s in all, for a non-empty PDF written
			// since start.
			for (int i = 0; i < 600 && !printed(); i++)
				Thread.Sleep(100);
			Assert.True(printed(), "no PDF in " + outDir);

			// The preview opens on the pages and is closed as a user would.
			Answer preview;
			// The preview is closed as soon as it appears, and Done shows that the handler ran.
			using (preview = Answer.When<PrintPreviewDialog>(p => { p.Close(); return true; }))
				Assert.True(summary.PrintView(true));
			Assert.True(preview.Done);
		}
	}
}
