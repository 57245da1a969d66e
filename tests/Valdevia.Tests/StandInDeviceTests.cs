using System.Collections.Generic;
using System.Text;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	/// <summary>
	/// Dormelia's own classes talking to a fresh device on the stand-in.
	/// </summary>
	public class StandInDeviceTests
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
		public void Bootloader_ProgramsAnImageThatTheDeviceThenReportsAndVerifies()
		{
			using (StandIn device = new StandIn())
			{
				// Code at 0x4000, the version 0.5.3 build 7 where the device keeps it, the reset vector.
				byte[] image = Encoding.ASCII.GetBytes("@4000\n31 40 00 0A\n@FF80\n00 05 03 00 07 00\n@FFFE\n00 40\nq\n");
				ttrbsl bsl = new ttrbsl();
				ushort crc = bsl.BSL_ComputeCRC(image);

				bsl.Connect(new ttrbase.TTRDevice(StandIn.DevID, device.Serial, "Dormelia GP1"));
				bsl.BSL_Enable(true);
				bsl.BSL_ProgramDevice(image, null, null);
				bsl.BSL_WriteMemory(0x1000, 2, new byte[] { (byte)(crc >> 8), (byte)crc });
				bsl.BSL_Enable(false);
				bsl.Disconnect();

				SensorDevice sd = new SensorDevice();
				sd.Connect(device.Serial);
				bool verified;
				Assert.Equal(crc, sd.GetCodeCRC(out verified));
				Assert.True(verified);
				Assert.Equal("0.5.3.7", sd.GetFirmwareVersion().VersionString());
				sd.Disconnect();
			}
		}
	}
}
