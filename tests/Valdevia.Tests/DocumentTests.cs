/*
 * Checks the document types on their own, without a device. MakeDoc and MakeStream build documents
 * in memory, and the tests save and reopen them, export them to CSV, or attach them to a Host so
 * their views are made. Files go under Host.TempFile, and any dialog a step shows is answered by
 * an Answer hook set up before the call. View tests reach grids, check lists and graphs by control
 * name, change notes through EditNote, and then check that each edit reached the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dormelia;
using ObdaLin;
using PluginInterface;
using Xunit;

namespace Valdevia.Tests
{
	public class DocumentTests
	{
		/// <summary>
		/// Every timestamp is derived from this UTC start; the stream export test compares against
		/// its local-time rendering.
		/// </summary>
		private static readonly DateTime Start = new DateTime(2024, 3, 15, 13, 45, 0, DateTimeKind.Utc);

		/// <summary>
		/// A downloaded document: both recorders, records every 60 s with X max, VM max and
		/// temperature (the last with an X max alert), and events of 10 ms samples.
		/// </summary>
		private static GP1EpochData MakeDoc(int records, int events)
		{
			GP1EpochData d = new GP1EpochData();
			d.CreationTime = Start;
			d.DeviceID = new sdcomm.DeviceIdentify { DeviceType = 1, DeviceRevision = 2, SerialNumber = "GP1-0042", FirmwareVersion = new sdcomm.VersionInfo(0, 5, 3, 0) };
			// Event_Enable follows whether any event is made, so MakeDoc(n, 0) gives a document
			// with the event recorder off.
			ttr.DeviceConfig c = new ttr.DeviceConfig { valid = true, Notes = "Bridge 7", Epoch = 60, Data_Enable = true, Event_Enable = events > 0, Accel_Range = 1, XAS_Alert_Max = 1.5, ER_Set_PreTrig_Time = 0.02 };
			c.Measurement_Enable.XAxis_Max = c.Measurement_Enable.VM_Max = c.Measurement_Enable.Temperature = true;
			c.Alert_Enable.XAxis_Max = true;
			d.DeviceConfig = c;
			d.DeviceInitTime = new ttr.InitTime { valid = true, Time_Date = Start.AddMinutes(-1) };
			d.DeviceCaps = new ttr.DeviceCaps { valid = true };
			d.DeviceInfo = new ttr.DeviceInfo { valid = true, SerialNumber = "GP1-0042", DateOfManufacture = "01/02/2024", DeviceRev = 2 };
			d.DeviceCal = new ttr.DeviceCal { valid = true };
			// Each calibration entry gets offset 2048 and slope magnitude 400. The event samples
			// below are built around these values: Z count 2448, which is 400 above the offset,
			// exports as 1.000 g.
			for (int i = 0; i < 100; i++)
			{
				d.DeviceCal.SlopeX2[i] = d.DeviceCal.SlopeY2[i] = -400;
				d.DeviceCal.SlopeZ2[i] = 400;
				d.DeviceCal.OffsetX2[i] = d.DeviceCal.OffsetY2[i] = d.DeviceCal.OffsetZ2[i] = 2048;
			}
			d.DeviceAlerts = new ttr.DeviceAlerts { XAxis_Max = true };
			d.DeviceNotes = "north span";
			d.RecordData = new List<ttr.EpochDataRecord>();
			d.RecordNotes = new List<string>();
			for (int i = 0; i < records; i++)
			{
				// Record i has X max 0.25 i, VM max 1 + 0.5 i and temperature 20.5 + i. For i = 2
				// that gives 0.5, 2 and 22.5 at 13:47:00, the row the export test expects together
				// with its X Max alert.
				ttr.EpochDataRecord r = new ttr.EpochDataRecord { valid = true, TimeStamp = Start.AddSeconds(60 * i), X_Max = 0.25 * i, VM_Max = 1 + 0.5 * i, Temperature = 20.5 + i };
				r.Alerts.XAxis_Max = (i == 2);
				d.RecordData.Add(r);
				// Only record 0 carries a note; the others get empty strings so that RecordNotes
				// keeps one entry per record.
				d.RecordNotes.Add(i == 0 ? "start, north" : "");
			}
			d.EventData = new List<List<ttr.RawDataRecord>>();
			d.EventNotes = new List<string>();
			for (int e = 0; e < events; e++)
			{
				List<ttr.RawDataRecord> ev = new List<ttr.RawDataRecord>();
				for (int j = 0; j < 5; j++)
				{
					// Events start 100 s apart, and the five samples within an event are 10 ms
					// apart.
					ttr.RawDataRecord r = new ttr.RawDataRecord { valid = true, TimeStamp = Start.AddSeconds(100 * e + 0.01 * j), Temperature = 22.5 };
					// The raw counts go through CreateDataRecord and ParseDataRecord, so each
					// sample is filled the way a downloaded one is, and then calibrated. X rises
					// 40 counts per sample, and Z drops 100 counts per event.
					r.ParseDataRecord(new ttr.RawDataRecord { XCount = (ushort)(2048 + 40 * j), YCount = 2048, ZCount = (ushort)(2448 - 100 * e) }.CreateDataRecord(), 0);
					r.CalibrateData(d.DeviceCal, c.Accel_Range);
					ev.Add(r);
				}
				d.EventData.Add(ev);
				d.EventNotes.Add("knock " + e);
			}
			return d;
		}

		/// <summary>Types a note into the Notes cell of a row, as the user does.</summary>
		internal static void EditNote(Control view, DataGridView grid, int row, string text, string column = "NOTES")
		{
			// The view is put on a shown form for the edit and removed again before the form is
			// disposed, so disposing the form does not dispose the view the test keeps using.
			using (Form f = new Form())
			{
				f.Controls.Add(view);
				f.Show();
				grid.CurrentCell = grid.Rows[row].Cells[column];
				// BeginEdit and EndEdit must both succeed; EndEdit commits the typed text into the
				// cell, and that is how the note reaches the document.
				Assert.True(grid.BeginEdit(false));
				grid.EditingControl.Text = text;
				Assert.True(grid.EndEdit());
				f.Controls.Remove(view);
			}
		}

		[Fact]
		public void GP1EpochData_SavedAndOpenedAgain_HasTheSameRecordsNotesConfigAndEvents()
		{
			GP1EpochData doc = MakeDoc(3, 2);
			// The suggested file name is the mission notes.
			Assert.Equal("Bridge 7", doc.SuggestFileName);
			doc.DocumentFileName = Host.TempFile("mission.snr");
			Assert.True(doc.SaveFile());
			Assert.False(doc.DocumentChanged);

			GP1EpochData back = new GP1EpochData();
			// Opening shows a message dialog; the hook presses OK on it so OpenFile can return.
			using (Answer.Press<MessageDlg>("OK"))
				Assert.True(back.OpenFile(doc.DocumentFileName));
			Assert.False(back.DocumentChanged);
			Assert.Equal(doc.CreationTime, back.CreationTime);
			Assert.Equal(doc.DeviceConfig.ToString(), back.DeviceConfig.ToString());
			Assert.Equal(doc.DeviceConfigToCSV(), back.DeviceConfigToCSV());
			Assert.Equal("north span", back.DeviceNotes);
			Assert.Equal(doc.RecordNotes, back.RecordNotes);
			// Records are compared field by field through anonymous objects, with alerts in their
			// string form, so sequence equality compares values only.
			Assert.Equal(doc.RecordData.Select(r => new { r.TimeStamp, r.valid, r.X_Max, r.VM_Max, r.Temperature, A = r.Alerts.AlertString() }),
				back.RecordData.Select(r => new { r.TimeStamp, r.valid, r.X_Max, r.VM_Max, r.Temperature, A = r.Alerts.AlertString() }));
			Assert.Equal(doc.EventNotes, back.EventNotes);
			Assert.Equal(doc.EventData.SelectMany(e => e).Select(r => new { r.TimeStamp, r.X, r.Y, r.Z, r.Temperature, r.valid }),
				back.EventData.SelectMany(e => e).Select(r => new { r.TimeStamp, r.X, r.Y, r.Z, r.Temperature, r.valid }));

			// A document whose device records are not there yet is refused with a message.
			GP1EpochData empty = new GP1EpochData();
			empty.DocumentFileName = Host.TempFile("empty.snr");
			using (Popups popups = new Popups())
			{
				Assert.False(empty.SaveFile());
				Assert.EndsWith("empty.snr: missing data", popups.Seen.Single());
			}
		}

		[Fact]
		public void GP1EpochData_AFileWithAChangedByte_FailsItsMD5CheckAndDoesNotOpen()
		{
			GP1EpochData doc = MakeDoc(3, 1);
			doc.DocumentFileName = Host.TempFile("mission.snr");
			Assert.True(doc.SaveFile());
			using (FileStream f = File.Open(doc.DocumentFileName, FileMode.Open))
			{
				// The header, the compression flag, then the payload's MD5: change its first byte.
				SNRFileUtilities.Read_SNR_Header(new BinaryReader(f));
				// Skips the compression flag, reads the first MD5 byte, steps back and writes that
				// byte with its lowest bit flipped, so the payload no longer matches its stored
				// sum.
				f.Position += 1;
				int b = f.ReadByte();
				f.Position -= 1;
				f.WriteByte((byte)(b ^ 1));
			}
			GP1EpochData back = new GP1EpochData();
			string refusal = null;
			// The refusal text is captured from the dialog before OK is pressed.
			using (Answer.When<MessageDlg>(m => { refusal = m.DisplayMessage; return Answer.Click(m, "OK"); }))
				Assert.False(back.OpenFile(doc.DocumentFileName));
			Assert.Contains("MD5 Sum Fail", refusal);
			// A failed open leaves the document's config and records unset.
			Assert.Null(back.DeviceConfig);
			Assert.Null(back.RecordData);
		}

		[Fact]
		public void GP1EpochData_ExportFile_WritesTheCsv_AndSplitsPast65000RowsWhenAsked()
		{
			string file = Host.TempFile("mission.csv");
			Assert.True(MakeDoc(3, 1).ExportFile(file));
			string[] lines = File.ReadAllLines(file);
			Assert.Equal("Device Configuration", lines[0]);
			Assert.Contains("Alert Occurances,X Max=1", lines);
			Assert.Contains("Data Recorder,3,records", lines);
			Assert.Contains("Record #,Date,Time,XAxis Max (g),VM Max (g),Temperature (°C),Notes,Alerts", lines);
			// Record 0 at the start time has X max 0, VM max 1 and temperature 20.5, followed by
			// its note and an empty alert column.
			Assert.Contains("0,03/15/2024,13:45:00,0,1,20.5,start, north,", lines);
			Assert.Contains("2,03/15/2024,13:47:00,0.5,2,22.5,,X Max", lines);
			Assert.Contains("Event Recorder,5,records,1,events", lines);
			// For event 0, sample 0, X count 2048 and Z count 2448 calibrate to 0.000 and 1.000 g.
			Assert.Contains("0,0,03/15/2024, 13:45:00.00,0.000,0.000,1.000,1.000,22.5,knock 0", lines);

			// A mission with no data record yet still exports; one without its device records does not.
			Assert.True(MakeDoc(0, 1).ExportFile(file));
			// With no records the export still succeeds and marks the first mission record as No
			// Data.
			Assert.Contains("First Mission Record,No Data", File.ReadAllLines(file));
			using (Popups popups = new Popups())
			{
				Assert.False(new GP1EpochData().ExportFile(file));
				Assert.EndsWith("mission.csv: missing data", popups.Seen.Single());
			}

			file = Host.TempFile("big.csv");
			// Yes answers the split question; the second file repeats the header, and its last row
			// is record 65000, so numbering carries on across the files.
			using (Answer.Press<Form>("Yes"))
				Assert.True(MakeDoc(65001, 0).ExportFile(file));
			string dir = Path.GetDirectoryName(file);
			// The export writes numbered files in place of the given name, so the directory holds
			// just these two files.
			Assert.Equal(new[] { "big-000.csv", "big-001.csv" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
			string[] second = File.ReadAllLines(Path.Combine(dir, "big-001.csv"));
			Assert.Equal("Record #,Date,Time,XAxis Max (g),VM Max (g),Temperature (°C),Notes,Alerts", second[0]);
			Assert.StartsWith("65000,", second.Last());
		}

		[Fact]
		public void GP1DataView_UpdateView_FillsGridListAndGraph_AndANoteEditMarksTheDocument()
		{
			Host host = new Host();
			GP1EpochData doc = MakeDoc(3, 1);
			doc.DocumentFileName = Host.TempFile("mission.snr");
			Assert.True(doc.SaveFile());
			doc.DocumentHost = host;
			Assert.Equal(new[] { "Summary", "Data Recorder", "Event Recorder" }, host.Views.Keys);
			Control view = host.Views["Data Recorder"].ViewerControl;
			DataGridView grid = Answer.Find<DataGridView>(view, "dgvData");
			Assert.Equal(3, grid.Rows.Count);
			CheckList list = Answer.Find<CheckList>(view, "cklMeasurements");
			Answer.UserClick(list.GetItem(0));
			// Clicking the first measurement plots it as one series on the graph.
			Assert.Equal(1, Answer.Find<DataGraph>(view, "GraphData").GetPlotCount());

			// Editing row 1's note changes RecordNotes[1] and marks the document changed.
			EditNote(view, grid, 1, "checked");
			Assert.Equal("checked", doc.RecordNotes[1]);
			Assert.True(doc.DocumentChanged);

			// Another file replaces the grid, the list and the graph.
			Assert.True(((GP1DataView)host.Views["Data Recorder"]).UpdateView(MakeDoc(2, 0)));
			Assert.Equal(2, grid.Rows.Count);
			// The second document has three measurements, so the check list shows three boxes; the
			// graph starts empty and plots again on a click.
			Assert.Equal(7, grid.Columns.Count);
			Assert.Equal(3, Answer.AllControls(list).OfType<CheckBox>().Count());
			Assert.Equal(0, Answer.Find<DataGraph>(view, "GraphData").GetPlotCount());
			Answer.UserClick(list.GetItem(0));
			Assert.Equal(1, Answer.Find<DataGraph>(view, "GraphData").GetPlotCount());
		}

		[Fact]
		public void GP1EventView_UpdateView_FillsGridListAndGraph_AndTakesEventNotes()
		{
			Host host = new Host();
			GP1EpochData doc = MakeDoc(3, 2);
			doc.DocumentHost = host;
			Control view = host.Views["Event Recorder"].ViewerControl;
			DataGridView grid = Answer.Find<DataGridView>(view, "dgvEvent");
			Assert.Equal(2, grid.Rows.Count);
			CheckList list = Answer.Find<CheckList>(view, "cklEvent");
			Answer.UserClick(list.GetItem(0));
			Answer.UserClick(list.GetItem(3));
			// Items 0 and 3 each add one series.
			Assert.Equal(2, Answer.Find<DataGraph>(view, "GraphEvent").GetPlotCount());
			// Temperature is in other units than the plotted X and VM.
			Assert.False(list.GetItem(4).Enabled);

			EditNote(view, grid, 1, "door slam");
			// Row 1 is event 1, so only that event's note changes.
			Assert.Equal(new[] { "knock 0", "door slam" }, doc.EventNotes);

			// Another file replaces the grid: one row per event, under the same five columns.
			Assert.True(((GP1EventView)host.Views["Event Recorder"]).UpdateView(MakeDoc(3, 1)));
			Assert.Equal(1, grid.Rows.Count);
			Assert.Equal(5, grid.Columns.Count);
		}

		[Fact]
		public void GP1SummaryReport_UpdateView_MakesThePages_AndPrintsAndPreviewsThem()
		{
			Host host = new Host();
			MakeDoc(3, 1).DocumentHost = host;
			IViewer summary = host.Views["Summary"];
			Assert.True(summary.SupportPrint);
			// UpdateView made at least one summary page.
			Assert.NotEmpty(Answer.Find<emfview>(summary.ViewerControl, "emfSummary").pages);
			// Passing false prints directly; passing true opens the preview dialog, which the hook
			// closes.
			Assert.True(summary.PrintView(false));

			// The preview opens on the pages and is closed as a user would.
			Answer preview;
			using (preview = Answer.When<PrintPreviewDialog>(p => { p.Close(); return true; }))
				Assert.True(summary.PrintView(true));
			Assert.True(preview.Done);
		}
		/// <summary>A recorded stream document: segments of 10 ms samples lying still, 1 g on Z.</summary>
		private static GPxStreamData MakeStream(params int[] samples)
		{
			GPxStreamData d = new GPxStreamData();
			d.CreationTime = Start;
			for (int i = 0; i < samples.Length; i++)
			{
				// Segments start a minute apart, each with its own note and a range of 2.5.
				GPxStreamData.StreamDataSet set = new GPxStreamData.StreamDataSet { Timestamp = Start.AddMinutes(i), Notes = "walk " + i, AccelRange = 2.5 };
				for (int j = 0; j < samples[i]; j++)
				{
					// X cycles from 0.000 to 0.006 in steps of 0.001, so sample j = 9 has X 0.002.
					// VM is computed from the three axes and rounded to three places.
					set.X.Add(0.001 * (j % 7));
					set.Y.Add(-0.002);
					set.Z.Add(1.0);
					set.VM.Add(Math.Round(Utilities.ComputeVM(set.X[j], -0.002, 1.0), 3));
					set.Temperature.Add(24.5);
				}
				d.StreamDataPoints.Add(set);
				// One view setting is added per segment, so GUISettings.DataView stays as long as
				// StreamDataPoints.
				d.GUISettings.DataView.Add(new GPxStreamData.CGUISettings_DataView());
			}
			return d;
		}

		[Fact]
		public void GPxStreamData_SavedAndOpenedAgain_HasItsSegments()
		{
			GPxStreamData doc = MakeStream(120, 30);
			doc.DocumentFileName = Host.TempFile("stream.snr");
			Assert.True(doc.SaveFile());
			Assert.False(doc.DocumentChanged);

			GPxStreamData back = new GPxStreamData();
			using (Answer.Press<MessageDlg>("OK"))
				Assert.True(back.OpenFile(doc.DocumentFileName));
			Assert.Equal(Start, back.CreationTime);
			Assert.Equal(2, back.GUISettings.DataView.Count);
			// Each series is compared as one joined string, so every sample must come back with
			// the same value.
			Assert.Equal(doc.StreamDataPoints.Select(s => new { s.Timestamp, s.Notes, s.AccelRange, X = string.Join(",", s.X), Y = string.Join(",", s.Y), Z = string.Join(",", s.Z), VM = string.Join(",", s.VM), T = string.Join(",", s.Temperature) }),
				back.StreamDataPoints.Select(s => new { s.Timestamp, s.Notes, s.AccelRange, X = string.Join(",", s.X), Y = string.Join(",", s.Y), Z = string.Join(",", s.Z), VM = string.Join(",", s.VM), T = string.Join(",", s.Temperature) }));
		}

		[Fact]
		public void GPxStreamData_ExportFile_SplitsPast65000RowsWhenAsked()
		{
			string file = Host.TempFile("stream.csv");
			using (Answer.Press<Form>("Yes"))
				Assert.True(MakeStream(65000, 1).ExportFile(file));
			string dir = Path.GetDirectoryName(file);
			Assert.Equal(new[] { "stream-000.csv", "stream-001.csv" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
			string[] second = File.ReadAllLines(Path.Combine(dir, "stream-001.csv"));
			Assert.Equal("Record #, Event, Date, Time, X, Y, Z, VM, Temperature", second[0]);
			// That row has X 0.000 (j = 0) and VM 1.000; the date and time are written in local
			// time, with the time quoted and led by a space.
			Assert.Equal("65000,1," + Start.AddMinutes(1).ToLocalTime().ToString("MM/dd/yyyy") + ",\" " + Start.AddMinutes(1).ToLocalTime().ToString("HH:mm:ss.ff") + "\",0.000,-0.002,1.000,1.000,24.5", second[1]);
		}

		[Fact]
		public void GPxStreamView_UpdateView_FillsGridListAndGraph_AndFollowsTheRecording()
		{
			Host host = new Host();
			GPxStreamData doc = MakeStream(120, 30);
			doc.DocumentHost = host;
			GPxStreamView view = (GPxStreamView)host.Views["Stream"];
			DataGridView grid = Answer.Find<DataGridView>(view, "dgvStream");
			CheckList list = Answer.Find<CheckList>(view, "cklStream");
			DataGraph graph = Answer.Find<DataGraph>(view, "GraphStream");
			Assert.Equal(2, grid.Rows.Count);
			// The newest segment shows; its g series hide the temperature.
			Assert.Equal(4, graph.GetPlotCount());
			Assert.False(list.GetItem(4).Checked);
			// Unchecking X on the newest segment drops one series, and the choice is stored in
			// that segment's view setting at index 1.
			Answer.UserClick(list.GetItem(0));
			Assert.Equal(3, graph.GetPlotCount());
			Assert.False(doc.GUISettings.DataView[1].X);

			// While recording the segment being recorded shows, X hidden as the last one.
			view.SetDisplayMode(GPxStreamView.DisMode.Streaming);
			doc.CurrentStreamSet = MakeStream(2000).StreamDataPoints[0];
			doc.CurrentDataView = new GPxStreamData.CGUISettings_DataView { X = false, Temp = false };
			Assert.True(view.UpdateView(doc));
			Assert.Equal(3, graph.GetPlotCount());
			Assert.Equal(2, grid.Rows.Count);

			// Row 0 is the first saved segment.
			EditNote(view, grid, 0, "stairs");
			Assert.Equal("stairs", doc.StreamDataPoints[0].Notes);
			Assert.True(doc.DocumentChanged);
		}
	}
}
