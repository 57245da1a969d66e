using System;
using System.Collections.Generic;
using System.IO;
using Dormelia;
using ObdaLin;
using Xunit;

namespace Valdevia.Tests
{
	/// <summary>
	/// The GP1 driver ttr on a fresh stand-in device. What a recording would leave on the device
	/// is put straight into the stand-in's memory files.
	/// </summary>
	public class TtrTests
	{
		private const int FramConfig = 0x0A00;

		/// <summary>
		/// Takes the first listed device, so a StandIn must exist before this call.
		/// </summary>
		private static ttr Connect(string password = "")
		{
			ttr tt = new ttr();
			tt.Connect(tt.ListDevices()[0], password);
			return tt;
		}

		[Fact]
		public void DeviceConfig_WithADamagedByte_ReadsAsNotValid()
		{
			using (StandIn device = new StandIn())
			{
				ttr tt = Connect();
				tt.SetDeviceConfig(new ttr.DeviceConfig { Notes = "Bridge 7" });
				Assert.True(tt.GetDeviceConfig().valid);
				// One changed byte, 40 bytes into the stored config, is enough for the next read
				// to report valid as false.
				Seed.Poke(device, "fram.bin", FramConfig + 40, new byte[] { 0x5A });
				Assert.False(tt.GetDeviceConfig().valid);
				tt.Disconnect();
			}
		}

		[Fact]
		public void Connect_WithTheWrongPasswordToALockedDevice_ThrowsCode9()
		{
			using (StandIn device = new StandIn())
			{
				ttr tt = Connect();
				ttr.DevicePassword pw = new ttr.DevicePassword();
				pw.enabled = true;
				pw.password = "opensesame";
				tt.SetDevicePassword(pw);
				// Disconnects so that the lock is seen on a fresh listing and connect.
				tt.Disconnect();

				ttrbase.TTRDevice dev = tt.ListDevices()[0];
				Assert.True(tt.IsDeviceLocked(dev));
				ttrbase.TTR_Exception e = Assert.Throws<ttrbase.TTR_Exception>(() => tt.Connect(dev, "wrong"));
				Assert.Equal(9, e.ErrorCode);
				// A refused connect leaves the driver disconnected.
				Assert.False(tt.Connected);
			}
		}

		[Fact]
		public void DownloadEpochData_UnpacksTheEnabledMeasurements_StampedFromTheInitTime()
		{
			using (StandIn device = new StandIn())
			{
				ttr.DeviceConfig config = new ttr.DeviceConfig();
				config.Data_Enable = true;
				config.Epoch = 60;
				config.Measurement_Enable.XAxis_Max = true;
				config.Measurement_Enable.XAxis_Min = true;
				config.Measurement_Enable.VM_ThresholdCount = true;
				config.Measurement_Enable.Orientation = true;
				config.Measurement_Enable.Temperature = true;
				config.Alert_Enable.XAxis_Max = true;
				ttr tt = Connect();
				tt.SetDeviceConfig(config);
				tt.MonitorEnable(true, 60);

				// Three records of 12 + 12 + 16 + 7 + 7 + 16 + 1 = 71 bits, back to back.
				BitPacker bits = new BitPacker();
				for (int i = 0; i < 3; i++)
				{
					// The fields go in the order of the enabled measurements: X max and X min in
					// hundredths, then VM threshold count, first and last orientation,
					// temperature, and one alert bit. For example, 150 + i reads back as 1.50,
					// 1.51 and 1.52, and -75 as -0.75.
					bits.Pack_s32(150 + i, 12);
					bits.Pack_s32(-75, 12);
					bits.Pack_s32(1000 * i, 16);
					bits.Pack_s32(0x04, 7);
					bits.Pack_s32(0x10, 7);
					// Temperature is packed in 128ths of a degree, so 128 * 21 + 64 is read as
					// 21.5.
					bits.Pack_s32(128 * 21 + 64, 16);
					// Only the second record has its alert bit set, which the last assert expects
					// as XAxis_Max.
					bits.Pack_s32(i == 1 ? 1 : 0, 1);
				}
				Seed.Poke(device, "flash.bin", Seed.DataPage * Seed.PageSize, bits.ToArray());
				Seed.MonitorInfo(device, 1, 3, 0, 0);

				List<double> progress = new List<double>();
				// The callback returns false on each call, so the download runs to the end; it
				// reports progress once, at 1.0.
				List<ttr.EpochDataRecord> records = tt.DownloadEpochData((p, ctx) => { progress.Add(p); return false; }, null);
				DateTime init = tt.GetInitTime().Time_Date;
				tt.Disconnect();

				Assert.Equal(3, records.Count);
				Assert.Equal(new List<double> { 1.0 }, progress);
				for (int i = 0; i < 3; i++)
				{
					ttr.EpochDataRecord r = records[i];
					Assert.True(r.valid);
					// Records are stamped from the init time in steps of the 60 s Epoch.
					Assert.Equal(init.AddSeconds(60 * i), r.TimeStamp);
					Assert.Equal((150 + i) / 100.0, r.X_Max);
					Assert.Equal(-0.75, r.X_Min);
					Assert.Equal(1000 * i, r.VM_ThresholdCount);
					Assert.Equal("Z+ ", r.First_Orientation.OrtString());
					Assert.Equal("X- ", r.Orientation.OrtString());
					Assert.Equal(21.5, r.Temperature);
					Assert.Equal(i == 1, r.Alerts.XAxis_Max);
				}
			}
		}

		[Fact]
		public void DownloadRawData_StopsWhenCancelled()
		{
			using (StandIn device = new StandIn())
			{
				Seed.Recording(device);
				ttr tt = Connect();
				int calls = 0;
				// ++calls > 0 is true on the first call, which stops the download at once; it
				// returns an empty list after exactly one callback.
				Assert.Empty(tt.DownloadRawData((p, ctx) => ++calls > 0, null));
				Assert.Equal(1, calls);
				tt.Disconnect();
			}
		}

		[Fact]
		public void ReceiveData_ForMoreThanTheBufferHolds_FillsOnlyTheBuffer()
		{
			using (StandIn device = new StandIn())
			{
				ttr tt = Connect();
				tt.SendCommand(new byte[] { 0x01, 0x00, 0x00 });  // ping; the answer is 7 bytes
				byte[] data = new byte[4];
				// 64 bytes are asked for, but only the 4 the buffer holds are written and counted.
				Assert.Equal(4, tt.ReceiveData(data, 64));
				Assert.Equal(0xF4, data[0]);
				tt.Disconnect();
			}
		}

		[Fact]
		public void Records_OfAnotherSerializeVersion_ThrowCode12()
		{
			ttr.DeviceConfig config = new ttr.DeviceConfig();
			List<Action<Stream>> readers = new List<Action<Stream>> {
				s => config.Deserialize(s), s => new ttr.InitTime().Deserialize(s), s => new ttr.DeviceCaps().Deserialize(s),
				s => new ttr.DeviceInfo().Deserialize(s), s => new ttr.DeviceCal().Deserialize(s), s => new ttr.DeviceAlerts().Deserialize(s),
				s => new sdcomm.DeviceIdentify().Deserialize(s), s => new ttr.EpochDataRecord().Deserialize(s, config) };
			foreach (Action<Stream> read in readers)
			{
				// Each reader is given the same four bytes of another serialize version and must
				// throw code 12, including EpochDataRecord, which also takes the config.
				ttrbase.TTR_Exception e = Assert.Throws<ttrbase.TTR_Exception>(() => read(new MemoryStream(new byte[] { 1, 0, 0, 0 })));
				Assert.Equal(12, e.ErrorCode);
			}
		}
	}
}
