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

		private static ttr Connect(string password = "")
		{
			ttr tt = new ttr();
			tt.Connect(tt.ListDevices()[0], password);
			return tt;
		}

		[Fact]
		public void DeviceConfig_ComesBackThroughANewConnection_AndNotValidOnceDamaged()
		{
			using (StandIn device = new StandIn())
			{
				ttr.DeviceConfig config = new ttr.DeviceConfig();
				config.Notes = "Bridge 7";
				config.Epoch = 60;
				config.Data_Enable = true;
				config.Event_Enable = true;
				config.Delayed_Start = 3600;
				config.Accel_Range = 2;
				config.Measurement_Enable.XAxis_Max = true;
				config.Measurement_Enable.VM_ThresholdCount = true;
				config.Measurement_Enable.Peak_Width = true;
				config.Alert_Enable.XAxis_Max = true;
				config.Alert_Enable.Temperature_High = true;
				config.XAS_Alert_Max = 2.5;
				config.ZAS_Set_TC_Min = -1.25;
				config.YAS_Set_Coupling = ttr.DeviceConfig.AxisCoupling.High;
				config.VM_Alert_TC_Count = 40;
				config.ORT_Alert_Correct.ZPositive = true;
				config.PW_Set_SortBy = ttr.DeviceConfig.PW_SortBy.Duration;
				config.PW_Alert_DeltaV = 1234.56;
				config.TEMP_Alert_High = 45.5;
				config.ER_Set_PreTrig_Time = 0.5;

				ttr tt = Connect();
				tt.SetDeviceConfig(config);
				tt.Disconnect();

				ttr other = Connect();
				ttr.DeviceConfig read = other.GetDeviceConfig();
				Assert.True(read.valid);
				config.valid = true;
				Assert.Equal(config.ToString(), read.ToString());

				Seed.Poke(device, "fram.bin", FramConfig + 40, new byte[] { 0x5A });
				Assert.False(other.GetDeviceConfig().valid);
				other.Disconnect();
			}
		}

		[Fact]
		public void Monitor_WaitsForTheTriggerWithRemoteStart_RecordsAndStops()
		{
			using (StandIn device = new StandIn())
			{
				ttr tt = Connect();
				Assert.False(tt.GetDeviceConfig().valid);
				Assert.False(tt.GetMonitorInfo().valid);
				ttr.DeviceConfig config = new ttr.DeviceConfig();
				config.Remote_Start = true;
				tt.SetDeviceConfig(config);

				tt.MonitorEnable(true, 60);
				Assert.Equal(ttr.MonitorState.Wait_Trigger, tt.GetDeviceStatus().State);
				Assert.True(tt.GetMonitorInfo().valid);
				Assert.True(tt.GetInitTime().valid);
				tt.SoftwareTrigger();
				Assert.Equal(ttr.MonitorState.Monitor_Record, tt.GetDeviceStatus().State);
				tt.MonitorDisable();
				Assert.Equal(ttr.MonitorState.Idle, tt.GetDeviceStatus().State);

				tt.SampleStreamingEnable(true);
				Assert.Equal(ttr.MonitorState.Streaming, tt.GetDeviceStatus().State);
				tt.SampleStreamingEnable(false);
				tt.EraseData();
				Assert.False(tt.GetMonitorInfo().valid);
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
				tt.Disconnect();

				ttrbase.TTRDevice dev = tt.ListDevices()[0];
				Assert.True(tt.IsDeviceLocked(dev));
				ttrbase.TTR_Exception e = Assert.Throws<ttrbase.TTR_Exception>(() => tt.Connect(dev, "wrong"));
				Assert.Equal(9, e.ErrorCode);
				Assert.False(tt.Connected);

				tt.Connect(dev, "opensesame");
				Assert.True(tt.GetDevicePassword().enabled);
				tt.Disconnect();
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
					bits.Pack_s32(150 + i, 12);
					bits.Pack_s32(-75, 12);
					bits.Pack_s32(1000 * i, 16);
					bits.Pack_s32(0x04, 7);
					bits.Pack_s32(0x10, 7);
					bits.Pack_s32(128 * 21 + 64, 16);
					bits.Pack_s32(i == 1 ? 1 : 0, 1);
				}
				Seed.Poke(device, "flash.bin", Seed.DataPage * Seed.PageSize, bits.ToArray());
				Seed.MonitorInfo(device, 1, 3, 0, 0);

				List<double> progress = new List<double>();
				List<ttr.EpochDataRecord> records = tt.DownloadEpochData((p, ctx) => { progress.Add(p); return false; }, null);
				DateTime init = tt.GetInitTime().Time_Date;
				tt.Disconnect();

				Assert.Equal(3, records.Count);
				Assert.Equal(new List<double> { 1.0 }, progress);
				for (int i = 0; i < 3; i++)
				{
					ttr.EpochDataRecord r = records[i];
					Assert.True(r.valid);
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
		public void DownloadRawData_GivesOneListPerEvent_AndStopsWhenCancelled()
		{
			using (StandIn device = new StandIn())
			{
				SensorDevice sd = new SensorDevice();
				sd.Connect(device.Serial);
				SensorDevice.DeviceCal cal = new SensorDevice.DeviceCal();
				for (int i = 0; i < 100; i++)
				{
					cal.OffsetX1[i] = 2048;
					cal.SlopeX1[i] = -100;
				}
				sd.SetDeviceCal(cal);
				sd.Disconnect();

				ttr.DeviceConfig config = new ttr.DeviceConfig();
				config.Event_Enable = true;
				config.ER_Set_PreTrig_Time = 0.2;
				ttr tt = Connect();
				tt.SetDeviceConfig(config);
				tt.MonitorEnable(true, 60);

				// Event pages follow the data recorder's: two pages of one event at 100 s, one of
				// another at 500 s.
				int first = Seed.DataPage + config.Data_Flash_Max_Pages;
				Seed.Poke(device, "flash.bin", (long)first * Seed.PageSize, Seed.EventPage(0, 50, 100));
				Seed.Poke(device, "flash.bin", (long)(first + 1) * Seed.PageSize, Seed.EventPage(1, 10, 100));
				Seed.Poke(device, "flash.bin", (long)(first + 2) * Seed.PageSize, Seed.EventPage(2, 5, 500));
				Seed.MonitorInfo(device, 0, 0, 3, 65);

				int calls = 0;
				Assert.Empty(tt.DownloadRawData((p, ctx) => ++calls > 0, null));
				Assert.Equal(1, calls);

				List<List<ttr.RawDataRecord>> events = tt.DownloadRawData(null, null);
				DateTime init = tt.GetInitTime().Time_Date;
				tt.Disconnect();

				Assert.Equal(new[] { 60, 5 }, new[] { events[0].Count, events[1].Count });
				Assert.Equal(init.AddSeconds(100.55), events[0][55].TimeStamp);
				Assert.Equal(init.AddSeconds(500), events[1][0].TimeStamp);
				Assert.Equal(1, events[1][0].DataSet);
				Assert.True(events[0][20].Trigger);
				Assert.False(events[0][21].Trigger);
				Assert.Equal(0.5, events[0][55].X);
			}
		}

		[Fact]
		public void Records_SurviveSerialize_AndAnotherVersionThrowsCode12()
		{
			ttr.DeviceConfig config = new ttr.DeviceConfig();
			config.valid = true;
			config.Notes = "Bridge 7";
			config.Measurement_Enable.ZAxis_Average = true;
			config.Measurement_Enable.Peak_Width = true;
			config.Alert_Enable.Peak_Width = true;
			ttr.InitTime init = new ttr.InitTime();
			init.valid = true;
			init.Time_Date = new DateTime(2024, 3, 15, 13, 45, 1);
			ttr.DeviceCaps caps = new ttr.DeviceCaps();
			caps.valid = true;
			caps.Accelerometer = SensorDevice.DeviceCaps.ACCELEROMETER_MMA7261;
			ttr.DeviceInfo info = new ttr.DeviceInfo();
			info.valid = true;
			info.DateOfManufacture = "01/02/2023";
			ttr.DeviceCal cal = new ttr.DeviceCal();
			cal.valid = true;
			cal.SlopeZ4[99] = -321;
			ttr.DeviceAlerts alerts = new ttr.DeviceAlerts();
			alerts.Full_Event = true;
			sdcomm.DeviceIdentify id = new sdcomm.DeviceIdentify();
			id.DeviceType = 2;
			id.SerialNumber = "DG123456";
			id.FirmwareVersion = new sdcomm.VersionInfo(0, 5, 3, 9);
			ttr.EpochDataRecord rec = new ttr.EpochDataRecord();
			rec.valid = true;
			rec.TimeStamp = init.Time_Date;
			rec.Z_Average = -1.02;
			rec.Peak_Width_DeltaV = 3.5;
			rec.Peak_Width_Near_ZeroG = true;
			rec.Alerts.Peak_Width = true;

			MemoryStream ms = new MemoryStream();
			config.Serialize(ms);
			init.Serialize(ms);
			caps.Serialize(ms);
			info.Serialize(ms);
			cal.Serialize(ms);
			alerts.Serialize(ms);
			id.Serialize(ms);
			rec.Serialize(ms, config);

			ms.Position = 0;
			ttr.DeviceConfig config2 = new ttr.DeviceConfig();
			config2.Deserialize(ms);
			ttr.InitTime init2 = new ttr.InitTime();
			init2.Deserialize(ms);
			ttr.DeviceCaps caps2 = new ttr.DeviceCaps();
			caps2.Deserialize(ms);
			ttr.DeviceInfo info2 = new ttr.DeviceInfo();
			info2.Deserialize(ms);
			ttr.DeviceCal cal2 = new ttr.DeviceCal();
			cal2.Deserialize(ms);
			ttr.DeviceAlerts alerts2 = new ttr.DeviceAlerts();
			alerts2.Deserialize(ms);
			sdcomm.DeviceIdentify id2 = new sdcomm.DeviceIdentify();
			id2.Deserialize(ms);
			ttr.EpochDataRecord rec2 = new ttr.EpochDataRecord();
			rec2.Deserialize(ms, config2);

			Assert.Equal(ms.Length, ms.Position);
			Assert.Equal(config.ToString(), config2.ToString());
			Assert.Equal(init.ToString(), init2.ToString());
			Assert.Equal(caps.ToString(), caps2.ToString());
			Assert.Equal(info.ToString(), info2.ToString());
			Assert.Equal(cal.ToString(), cal2.ToString());
			Assert.Equal(alerts.ToString(), alerts2.ToString());
			Assert.Equal(id.ToString(), id2.ToString());
			Assert.Equal("Dormelia GP2", id2.DeviceTypeName());
			Assert.Equal(new object[] { true, rec.TimeStamp, -1.02, 3.5, true, true },
				new object[] { rec2.valid, rec2.TimeStamp, rec2.Z_Average, rec2.Peak_Width_DeltaV, rec2.Peak_Width_Near_ZeroG, rec2.Alerts.Peak_Width });

			List<Action<Stream>> readers = new List<Action<Stream>> {
				s => config2.Deserialize(s), s => init2.Deserialize(s), s => caps2.Deserialize(s),
				s => info2.Deserialize(s), s => cal2.Deserialize(s), s => alerts2.Deserialize(s),
				s => id2.Deserialize(s), s => rec2.Deserialize(s, config2) };
			foreach (Action<Stream> read in readers)
			{
				ttrbase.TTR_Exception e = Assert.Throws<ttrbase.TTR_Exception>(() => read(new MemoryStream(new byte[] { 1, 0, 0, 0 })));
				Assert.Equal(12, e.ErrorCode);
			}
		}
	}
}
