/*
 * Talks to a StandIn device through SensorDevice directly, without the app. The tests cover device
 * memory and password round trips, a tilt download from a flash page built byte by byte, and
 * filter state reset, plus VersionInfo comparisons, which need no device. Each device test
 * connects, acts and disconnects, and data written in one connection is read back in the next.
 */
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
				// ListDevices fills the list passed by ref and returns how many devices it found.
				Assert.Equal(1, sd.ListDevices(ref serials));
				Assert.Equal(new[] { device.Serial }, serials);

				sd.Connect(device.Serial);
				sd.SetScratchPad("notes kept on the device");
				SensorDevice.DevicePassword pw = new SensorDevice.DevicePassword();
				pw.enabled = true;
				pw.password = "opensesame";
				sd.SetDevicePassword(pw);
				sd.Disconnect();

				// A wrong password throws with error code 9 and leaves the device disconnected.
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
		public void SensorDevice_DownloadsAOneAxisTiltPageOfMoreThan86Records()
		{
			using (StandIn device = new StandIn())
			{
				SensorDevice sd = new SensorDevice();
				sd.Connect(device.Serial);
				SensorDevice.DeviceConfig config = new SensorDevice.DeviceConfig();
				config.Mode = SensorDevice.DeviceConfig.MODE_TILT;
				config.AxisMask.Axis = SensorDevice.AxisEnable.AXIS_X;
				sd.SetDeviceConfig(config);

				// One flash page (number 0) of 100 one-byte records, and track info counting it.
				SensorDevice.cmdmaker page = new SensorDevice.cmdmaker();
				// The page holds its number, then its record count of 100, then 258 bytes: record
				// i has value i for the first 100, and the rest are zero.
				page.add_u16(0);
				page.add_u16(100);
				for (int i = 0; i < 258; i++) page.add_u8((byte)(i < 100 ? i : 0));
				Seed.Poke(device, "flash.bin", Seed.DataPage * Seed.PageSize, page.ToArrayCRC());
				SensorDevice.cmdmaker track = new SensorDevice.cmdmaker();
				track.add_u8(1);
				track.add_u8(0);
				track.add_u32(0);
				track.add_u16(1);
				track.add_u16(0);
				// The track bytes are written over the live connection; the download reconnects to
				// read both the page and the track back.
				sd.Fram_Write(0x0500, track.ToArrayCRC());
				sd.Disconnect();

				sd.Connect(device.Serial);
				List<SensorDevice.TiltDataRecord> records = sd.DownloadTiltData(null, null);
				sd.Disconnect();
				Assert.Equal(100, records.Count);
				// Record 99 reads back as X = 99.0, the one-byte value stored at that position.
				Assert.Equal(99.0, records[99].X, 6);
			}
		}

		[Fact]
		public void SensorDevice_FilterSampleReset_StartsTheFilterAfresh()
		{
			using (StandIn device = new StandIn())
			{
				SensorDevice sd = new SensorDevice();
				sd.Connect(device.Serial);
				sd.SetFilters(1.0, 40.0);
				int first = sd.FilterSample_HP(1000);
				// The second sample changes the filter's state; after the reset, the same input of
				// 1000 must give the first output again.
				sd.FilterSample_HP(-500);
				sd.FilterSample_Reset();
				Assert.Equal(first, sd.FilterSample_HP(1000));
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
			// c has no build, so it equals a and is not greater than it, while a and b, with
			// builds 10 and 11, differ.
			Assert.True(a == c);
			Assert.False(c > a);
			Assert.True(new sdcomm.VersionInfo(0, 5, 2) < c);
			Assert.True(new sdcomm.VersionInfo(1, 0, 0) > c);
		}
	}
}
