/*
 * Runs the Downloader program's DoDownload by reflection against a StandIn device and checks its
 * exit code, the popups it raised and the file it saved. The dialogs the program opens, a password
 * prompt and a save dialog, are answered by Answer hooks set before the call. A subclass of its
 * Download dialog checks how a failing job ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	/// <summary>
	/// The Downloader program's download of a 0.5.2 device, as Connect's backup runs it.
	/// </summary>
	public class DownloaderTests
	{
		private static int DoDownload(string serial, string password)
		{
			Type program = Type.GetType("Downloader.Downloader, Downloader", true);
			// DoDownload is private and static, so it is found by name and invoked with
			// StandIn.DevID, the serial and the password; its int result is the code the tests
			// check.
			return (int)program.GetMethod("DoDownload", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] { StandIn.DevID, serial, password });
		}

		/// <summary>
		/// Types the name into Mono's save dialog and presses Save.
		/// </summary>
		private static Answer SaveAs(string file)
		{
			return Answer.When<Form>(f =>
			{
				// Only the form titled Save Data is filled; the file name box is the plain
				// ComboBox whose text shows no filter pattern.
				if (f.Text != "Save Data") return false;
				Answer.AllControls(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(*.")).Text = file;
				return Answer.Click(f, "Save");
			});
		}

		[Fact]
		public void DoDownload_OfALocked052Device_UnlocksIt_AndSavesAFileValdeviaOpens()
		{
			// The file gets a GUID name in the temp folder, and the finally block removes it even
			// when an assertion fails.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".snr");
			try
			{
				using (StandIn device = new StandIn())
				using (Popups popups = new Popups())
				{
					Seed.Recording(device, 2);
					ttr tt = new ttr();
					// The password is set over a connection opened with an empty one. DoDownload
					// is then called with an empty password, so it must ask through the Passwd
					// dialog.
					tt.Connect(tt.ListDevices()[0], "");
					ttr.DevicePassword pw = new ttr.DevicePassword();
					pw.enabled = true;
					pw.password = "opensesame";
					tt.SetDevicePassword(pw);
					tt.Disconnect();

					Answer asked, saved;
					int code;
					using (asked = Answer.When<Passwd>(dlg =>
					{
						Answer.Find<TextBox>(dlg, "txtPassword").Text = "opensesame";
						return Answer.Click(dlg, "OK");
					}))
					using (saved = SaveAs(file))
						code = DoDownload(device.Serial, "");

					Assert.Equal(0, code);
					Assert.True(asked.Done);
					// The only popup expected is the notice that the device holds data.
					Assert.StartsWith("This device contains data", popups.Seen.Single());
					// Its session stays open until the program ends, so the password record is read
					// from the device's memory: enabled is the byte after the CRC.
					Assert.Equal(0, File.ReadAllBytes(Path.Combine(device.Folder, "fram.bin"))[0x0902]);
					GP1EpochData doc = new GP1EpochData();
					// The saved file must open as a GP1EpochData carrying the recorded data.
					Assert.True(doc.CanOpenFile(file));
					Assert.True(doc.OpenFile(file));
					Assert.Equal(new[] { 1.50, 1.51, 1.52 }, doc.RecordData.Select(r => r.X_Max));
					Assert.Equal(new[] { 60, 5 }, doc.EventData.Select(e => e.Count));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		private class FailingDownload : Downloader.Download
		{
			/// <summary>
			/// DownloadData fails here with an IOException, a failure that does not come from the
			/// device.
			/// </summary>
			protected override void DownloadData() { throw new IOException("Disk full"); }
		}

		[Fact]
		public void DownloadDialog_EndsInAbortWithTheError_WhenTheWorkFailsOtherThanTheDevice()
		{
			using (FailingDownload dlg = new FailingDownload())
			{
				// The dialog ends in Abort and keeps the thrown exception in except.
				Assert.Equal(DialogResult.Abort, dlg.ShowDialog());
				Assert.Equal("Disk full", dlg.except.Message);
			}
		}

		/// <summary>
		/// An unknown serial and revision 3 firmware each end in code 1 with one popup; revision 2
		/// with nothing recorded ends in 0 with no popup.
		/// </summary>
		[Theory]
		[InlineData("NOSUCH", 2, 1, "Could not connect to device: 403B938 - NOSUCH :: Device not found")]
		[InlineData(null, 3, 1, "Could not connect to device: Unsupported firmware version - v0.5.3.0")]
		[InlineData(null, 2, 0, null)]
		public void DoDownload_RefusesAnUnknownSerialAndOtherFirmware_AndAnEmptyDeviceIsNoData(string serial, int revision, int code, string popup)
		{
			using (StandIn device = new StandIn())
			using (Popups popups = new Popups())
			{
				Seed.Firmware(device, 0, 5, revision);
				Assert.Equal(code, DoDownload(serial ?? device.Serial, ""));
				Assert.Equal(popup == null ? new string[0] : new[] { popup }, popups.Seen);
			}
		}
	}
}
