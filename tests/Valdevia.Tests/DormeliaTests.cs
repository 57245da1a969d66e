using System.Collections.Generic;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	public class DormeliaTests
	{
		[Fact]
		public void SensorDevice_KeepsFramRecordsAndRefusesAWrongPassword()
		{
			using (StandIn device = new StandIn())
			{
				List<string> serials = new List<string>();
				SensorDevice sd = new SensorDevice();
				Assert.Equal(1, sd.ListDevices(ref serials));
				Assert.Equal(new[] { device.Serial }, serials);

				sd.Connect(device.Serial);
				sd.SetScratchPad("notes kept on the device");
				SensorDevice.DevicePassword pw = new SensorDevice.DevicePassword();
				pw.enabled = true;
				pw.password = "opensesame";
				sd.SetDevicePassword(pw);
				sd.Disconnect();

				ttrbase.TTR_Exception e = Assert.Throws<ttrbase.TTR_Exception>(() => sd.Connect(device.Serial, "wrong"));
				Assert.Equal(9, e.ErrorCode);
				Assert.False(sd.Connected);

				sd.Connect(device.Serial, "opensesame");
				Assert.Equal("notes kept on the device", sd.GetScratchPadString());
				Assert.True(sd.GetDevicePassword().enabled);
				sd.Disconnect();
			}
		}

		[Fact]
		public void VersionInfo_ComparesBuildOnlyWhenNeitherSideIgnoresIt()
		{
			sdcomm.VersionInfo a = new sdcomm.VersionInfo(0, 5, 3, 10);
			sdcomm.VersionInfo b = new sdcomm.VersionInfo(0, 5, 3, 11);
			Assert.True(a != b);
			Assert.True(b > a);
			sdcomm.VersionInfo c = new sdcomm.VersionInfo(0, 5, 3);
			Assert.True(a == c);
			Assert.False(c > a);
			Assert.True(new sdcomm.VersionInfo(0, 5, 2) < c);
			Assert.True(new sdcomm.VersionInfo(1, 0, 0) > c);
		}
	}
}
