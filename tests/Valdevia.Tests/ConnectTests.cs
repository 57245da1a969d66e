/*
 * Drives the Connect dialog against a StandIn device whose firmware revision is seeded first. One
 * test checks the listed name and which firmware enables OK; the other calls the private firmware
 * update directly. Private controls and methods are reached through Priv and reflection, and every
 * test ends by checking that no popup appeared.
 */
using System;
using System.Windows.Forms;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	/// <summary>
	/// The Connect dialog on a stand-in device, with the firmware package from the program folder.
	/// </summary>
	public class ConnectTests
	{
		[Theory]
		[InlineData(3, true)]
		[InlineData(4, false)]
		public void Connect_ListsTheDevice_AndConnectsOnlyTheFirmwareItSupports(int revision, bool supported)
		{
			using (StandIn device = new StandIn())
			using (Popups popups = new Popups())
			using (Connect dlg = new Connect())
			{
				Seed.Firmware(device, 0, 5, revision);
				ListBox list = Priv.Get<ListBox>(dlg, "lstDevice");
				Button ok = Priv.Get<Button>(dlg, "btnOK");
				Button update = Priv.Get<Button>(dlg, "btnUpdate");
				dlg.Show();
				// SelectedIndex becomes 0 only once the dialog has listed the device, so the
				// checks below wait for that rather than running straight after Show.
				Assert.True(Priv.WaitFor(() => list.SelectedIndex == 0));

				Assert.Equal("Dormelia GP1 - " + device.Serial, list.Items[0].ToString());
				// Revision 3 (firmware 0.5.3) enables OK and revision 4 does not; Update stays
				// disabled in both cases.
				Assert.Equal(supported, ok.Enabled);
				Assert.False(update.Enabled);
				if (supported)
				{
					ok.PerformClick();
					Assert.Equal(DialogResult.OK, dlg.DialogResult);
					Assert.True(dlg.ConnectedDevice.Connected);
					Assert.Equal(device.Serial, dlg.ConnectedDevice.Identify().SerialNumber);
					dlg.ConnectedDevice.Disconnect();
				}
				Assert.Empty(popups.Seen);
			}
		}

		[Fact]
		public void UpdateDeviceFirmware_BringsA052DeviceTo053_WithThePackagesCRC()
		{
			using (StandIn device = new StandIn())
			using (Popups popups = new Popups())
			using (Connect dlg = new Connect())
			{
				Seed.Firmware(device, 0, 5, 2);
				ttr tt = new ttr();
				ttrbase.TTRDevice dev = tt.ListDevices()[0];
				object[] args = { Priv.Call(dlg, "GetSNF"), null, null };
				// Load_SNF takes the GetSNF result and fills its two out parameters into args, so
				// the CRC is read from args[2] after the call.
				typeof(Connect).GetMethod("Load_SNF", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(dlg, args);
				ushort crc = (ushort)args[2];

				// Seeded at revision 2, the device must end at 0.5.3 with the same code CRC the
				// package gave.
				Assert.True((bool)Priv.Call(dlg, "UpdateDeviceFirmware", dev));
				Assert.Empty(popups.Seen);
				Assert.Equal("0.5.3.0", tt.GetFirmwareVersion(dev).VersionString());
				Assert.Equal(crc, tt.GetCodeCRC(dev));
			}
		}
	}
}
