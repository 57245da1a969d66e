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
			return (ttr)app.Device.GetType().GetProperty("ActualDevice").GetValue(app.Device);
		}

		[Fact]
		public void Initialize_WritesTheDialogsSetup_AndTheDeviceRecords()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Factory(device);
				using (App app = new App())
				{
					app.Connect();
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
				Seed.Factory(device);
				using (App app = new App())
				{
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
		public void RealTimeCapture_RecordsSamplesIntoAStreamDocument_AtTheChosenRange()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Factory(device);
				using (App app = new App())
				{
					app.Connect();
					app.Click("Device", "Real Time Data Capture");
					GPxStreamData doc = Assert.IsType<GPxStreamData>(app.Document);
					Assert.Equal(ttr.MonitorState.Streaming, Session(app).GetDeviceStatus().State);

					app.Click("Recorder", "G Ranges", "4");
					Assert.Equal(2, Session(app).GetAccelRange());
					app.Click("Recorder", "Record");
					Priv.WaitFor(() => false, 1);
					app.Click("Recorder", "Stop");

					GPxStreamData.StreamDataSet set = doc.StreamDataPoints.Single();
					Assert.InRange(set.X.Count, 20, 1000);
					Assert.Equal(4.0, set.AccelRange);
					Assert.Equal(new[] { "Stream" }, app.Tabs);
					Assert.Empty(app.Popups.Seen);
				}
			}
		}
	}
}
