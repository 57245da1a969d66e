/*
 * Runs each device job as a user would: a StandIn device is seeded, the app connects, menu paths
 * are clicked, and an Answer hook registered before the click answers any dialog the job opens.
 * Results are read back from the device, either through the session the plug-in holds or through a
 * fresh ttr. Each test also checks the popups the app raised.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	/// <summary>
	/// The device jobs from Valdevia's main window, through its menus, on a stand-in device.
	/// </summary>
	public class DeviceJobTests
	{
		// The open session the device plug-in holds.
		private static ttr Session(App app)
		{
			// Reads ActualDevice by reflection on the runtime type of app.Device; the cast throws
			// if that property holds anything but a ttr.
			return (ttr)app.Device.GetType().GetProperty("ActualDevice").GetValue(app.Device);
		}

		[Fact]
		public void Initialize_WritesTheDialogsSetup_AndTheDeviceRecords()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Firmware(device, 0, 5, 3);
				using (App app = new App())
				{
					app.Connect();
					// The hook is in place before the menu click, so it fills the GP1Init dialog
					// when the job opens it; the mission text becomes the config's Notes checked
					// below.
					using (Answer.When<GP1Init>(dlg =>
					{
						Answer.Find<TextBox>(dlg, "txtMissionID").Text = "Bridge 9";
						Answer.Find<CheckBox>(dlg, "chkDataRecorder").Checked = true;
						return Answer.Click(dlg, "OK");
					}))
						app.Click("Device", "Initialize");

					ttr.DeviceConfig config = Session(app).GetDeviceConfig();
					Assert.True(config.valid);
					Assert.Equal("Bridge 9", config.Notes);
					Assert.True(config.Data_Enable);
					Assert.Equal(ttr.MonitorState.Monitor_Record, Session(app).GetDeviceStatus().State);
					Assert.Empty(app.Popups.Seen);
				}
			}
		}

		[Fact]
		public void Download_OpensANewDocumentWithTheRecordersData()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Recording(device);
				using (App app = new App())
				{
					app.Connect();
					app.Click("Device", "Download");

					GP1EpochData doc = Assert.IsType<GP1EpochData>(app.Document);
					// Seed.Recording leaves three records, two events of 60 and 5 samples, and the
					// mission Bridge 7; the download must carry all of them into the new document.
					Assert.Equal(new[] { 1.50, 1.51, 1.52 }, doc.RecordData.Select(r => r.X_Max));
					Assert.Equal(new[] { 21.0, 21.5, 22.0 }, doc.RecordData.Select(r => r.Temperature));
					Assert.Equal(new[] { 60, 5 }, doc.EventData.Select(e => e.Count));
					Assert.Equal("Bridge 7", doc.DeviceConfig.Notes);
					Assert.Equal(new[] { "Summary", "Data Recorder", "Event Recorder" }, app.Tabs);
					Assert.Empty(app.Popups.Seen);
				}
			}
		}

		[Fact]
		public void Erase_AfterTheQuestion_LeavesTheDeviceEmptyAndNotConfigured()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Recording(device);
				using (App app = new App())
				{
					app.Connect();
					app.Click("Device", "Erase");

					// Erase asks a question before it erases, so exactly one popup is expected,
					// and it is that question.
					Assert.StartsWith("This GP1 is currently configured", app.Popups.Seen.Single());
					ttr tt = Session(app);
					Assert.False(tt.GetMonitorInfo().valid);
					Assert.Equal(0, tt.GetDeviceStatus().Data_Flash_Count);
					Assert.Equal("", tt.GetScratchPadString());
				}
			}
		}

		[Fact]
		public void SetAndRemovePassword_ChangeWhatTheNextConnectionAsks()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Firmware(device, 0, 5, 3);
				using (App app = new App())
				{
					// A separate ttr, never connected here, checks the lock state between the
					// app's connections.
					ttr tt = new ttr();
					app.Connect();
					using (Answer.When<Passwd>(dlg =>
					{
						Answer.Find<TextBox>(dlg, "txtPassword").Text = "opensesame";
						Answer.Find<TextBox>(dlg, "txtVerify").Text = "opensesame";
						return Answer.Click(dlg, "OK");
					}))
						app.Click("Device", "Protect", "Set Password");
					app.Click("Device", "Disconnect");
					Assert.True(tt.IsDeviceLocked(tt.ListDevices()[0]));

					// The Connect dialog now asks for it.
					Answer asked;
					using (asked = Answer.When<Passwd>(dlg =>
					{
						Answer.Find<TextBox>(dlg, "txtPassword").Text = "opensesame";
						return Answer.Click(dlg, "OK");
					}))
						app.Connect();
					// Done shows that the Passwd hook actually ran, so the reconnection went
					// through the password prompt.
					Assert.True(asked.Done);
					Assert.NotNull(app.Device);

					app.Click("Device", "Protect", "Remove Password");
					app.Click("Device", "Disconnect");
					Assert.False(tt.IsDeviceLocked(tt.ListDevices()[0]));
					Assert.Empty(app.Popups.Seen);
				}
			}
		}

		[Fact]
		public void RealTimeCapture_RecordsSamplesIntoAStreamDocument_AtTheChosenRange_AndTheButtonStartsAndStops()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Firmware(device, 0, 5, 3);
				using (App app = new App())
				{
					app.Connect();
					app.Click("Device", "Real Time Data Capture");
					GPxStreamData doc = Assert.IsType<GPxStreamData>(app.Document);
					Assert.Equal(ttr.MonitorState.Streaming, Session(app).GetDeviceStatus().State);

					// Menu item 4 under G Ranges shows up on the device as range value 2, while
					// the recorded segment keeps 4.0 as its AccelRange.
					app.Click("Recorder", "G Ranges", "4");
					Assert.Equal(2, Session(app).GetAccelRange());
					app.Click("Recorder", "Record");
					// The condition never holds, so WaitFor lets the recording run for its whole
					// timeout before Stop is clicked.
					Priv.WaitFor(() => false, 1);
					app.Click("Recorder", "Stop");

					// The device lies with 1 g on Z and swings on X.
					GPxStreamData.StreamDataSet set = doc.StreamDataPoints.Single();
					// The sample-count range leaves room for timing; Z must average close to 1 g,
					// and X must swing by between 0.1 and 1.0 g.
					Assert.InRange(set.X.Count, 20, 1000);
					Assert.InRange(set.Z.Average(), 0.95, 1.05);
					Assert.InRange(set.X.Max() - set.X.Min(), 0.1, 1.0);
					Assert.Equal(4.0, set.AccelRange);
					Assert.Equal(new[] { "Stream" }, app.Tabs);
					DataGraph graph = Answer.Find<DataGraph>(app.Main, "GraphStream");
					// The graph must lie wholly inside its parent's client area; on failure the
					// message shows both rectangles.
					Assert.True(graph.Parent.ClientRectangle.Contains(graph.Bounds), graph.Bounds + " outside " + graph.Parent.ClientRectangle);

					// The device's button, pressed, released and pressed again.
					Assert.True(app.Menu("Recorder", "Allow button to start/stop").Checked);
					// Recording is detected from the Recorder menu, which shows a Stop item only
					// while a recording runs.
					Func<bool> recording = () => app.Menu("Recorder").DropDownItems.Cast<ToolStripItem>().Any(i => i.Text == "Stop");
					string button = Path.Combine(device.Folder, "button");
					// Creating the button file presses the device's button and deleting it
					// releases it; the first press starts a recording.
					File.WriteAllText(button, "");
					Assert.True(Priv.WaitFor(recording, 5));
					File.Delete(button);
					// Half a second after the release the recording must still be running, so a
					// release does not toggle it; only the second press stops it.
					Priv.WaitFor(() => false, 0.5);
					Assert.True(recording());
					File.WriteAllText(button, "");
					Assert.True(Priv.WaitFor(() => !recording(), 5));
					File.Delete(button);
					// The menu's Record/Stop run and the button's run each leave one segment, two
					// in total.
					Assert.Equal(2, doc.StreamDataPoints.Count);
					Assert.Empty(app.Popups.Seen);
				}
			}
		}

		[Fact]
		public void Status_ShowsTheDevicesDetailsAndAxes_InTheDeviceInformationDialog()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Recording(device);
				using (App app = new App())
				{
					app.Connect();
					List<StatusList.lineitem> rows = null;
					string[] axes = null;
					bool same = false;
					Answer shown;
					using (shown = Answer.When<DeviceStatus>(dlg =>
					{
						// The rows the dialog makes of the device's answers; what it shows is their picture.
						ttr tt = dlg.tt;
						// MakeInfo is fed the same device answers the dialog reads, which gives
						// the rows as data; the list's picture is then redrawn from those rows and
						// compared with the first one.
						rows = (List<StatusList.lineitem>)Priv.Call(dlg, "MakeInfo", tt.GetPercentBat(), tt.GetDeviceStatus(), tt.GetAlerts(), tt.GetDeviceInfo(), ((sdcomm)tt).Identify(), tt.GetDeviceConfig(), tt.GetDeviceCaps(), tt.GetDevicePassword(), tt.GetScratchPadString());
						// The width may change once the list scrolls; the text stands at the same places.
						StatusList list = Priv.Get<StatusList>(dlg, "lstDetail");
						PictureViewer.Viewer viewer = Priv.Get<PictureViewer.Viewer>(list, "viewer1");
						Bitmap first = (Bitmap)viewer.Image;
						list.UpdateStatus(rows);
						Bitmap made = (Bitmap)viewer.Image;
						int width = Math.Min(first.Width, made.Width);
						// Pixels are compared over the narrower width by walking a flat index:
						// with width 3, i = 7 checks pixel (1, 2). Heights must match exactly.
						same = first.Height == made.Height && Enumerable.Range(0, width * made.Height).All(i => first.GetPixel(i % width, i / width) == made.GetPixel(i % width, i / width));
						axes = new[] { "labX", "labY", "labZ", "labTemp" }.Select(n => Answer.Find<Label>(dlg, n).Text).ToArray();
						return Answer.Click(dlg, "Ok");
					}))
						app.Click("Device", "Status");

					Assert.True(shown.Done);
					Assert.True(same);
					Func<string, string> row = name => rows.First(r => r.name == name).value;
					Assert.Equal(device.Serial, row("Serial Number"));
					Assert.Equal("0.5.3.0", row("Firmware Version"));
					Assert.Equal("Monitoring", row("Tracking Status"));
					Assert.Equal("100%", row("Free Data Memory"));
					Assert.Equal("Bridge 7", row("Mission ID"));
					// X may swing, so only its format is checked, with a magnitude below 0.6 g; Y,
					// Z and temperature have fixed texts.
					Assert.Matches(@"^X: +-?0\.[0-5]g$", axes[0]);
					Assert.Equal(new[] { "Y:   0.0g", "Z:   1.0g", "Temperature:  25.0°C" }, axes.Skip(1));
					Assert.Empty(app.Popups.Seen);
				}
			}
		}

		[Fact]
		public void Disconnect_RemovesTheDevicesMenusAndClosesItsSession_SoItConnectsAgain()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Firmware(device, 0, 5, 3);
				using (App app = new App())
				{
					ToolStripItemCollection toolbar = Priv.Get<ToolStrip>(app.Main, "ts_ToolStrip").Items;
					// The toolbar's texts before connecting, so the test can check that Disconnect
					// takes away exactly what the connection added.
					string[] bare = toolbar.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
					app.Connect();
					ttr tt = Session(app);
					Assert.Contains("Initialize", app.Menu("Device").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
					Assert.Contains("Device Status", toolbar.Cast<ToolStripItem>().Select(i => i.Text));

					app.Click("Device", "Disconnect");
					Assert.Null(app.Device);
					Assert.False(tt.Connected);
					Assert.Equal("No device connected", app.StatusBar);
					Assert.DoesNotContain("Initialize", app.Menu("Device").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
					Assert.Equal(bare, toolbar.Cast<ToolStripItem>().Select(i => i.Text));

					// The stand-in opens a device only while no one holds it.
					app.Connect();
					// The serial read through the new session shows that the same device answers
					// again.
					Assert.Equal(device.Serial, Session(app).GetDeviceInfo().SerialNumber);
					Assert.Empty(app.Popups.Seen);
				}
			}
		}
	}
}
