/*
 * Shared base for the device classes: it finds devices through the d2xx driver by matching VIDPID,
 * opens and configures one of them, and moves raw bytes to and from it. DeviceConnect and
 * Disconnect keep connected and _connecteddevice in step, and TransmittData and ReceiveData refuse
 * to run until connected is true. Driver errors arrive as d2xx.D2xx_Exception and are rethrown as
 * TTR_Exception with ERR_D2XX, with the original kept as extra information. The protected helpers
 * print bytes to the console by debug level and decode big-endian numbers, NUL-ended ASCII strings
 * and date strings from reply payloads.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

namespace Dormelia
{
	public class ttrbase 
	{
		#region Public Members

		/// <summary>
		/// Carries one of the ERR_ codes in ErrorCode and, optionally, an extra object whose
		/// ToString is appended on a new line; the driver wrappers here pass the caught
		/// D2xx_Exception this way.
		/// </summary>
		public class TTR_Exception : Exception
		{
			/// <summary>
			/// ERR_NONE also serves as the success return of sdcomm's receive routines.
			/// </summary>
			public const int ERR_NONE = 0;
			public const int ERR_D2XX = 1;
			public const int ERR_TIMEOUT = 2;
			public const int ERR_INVALIDRESPONSE = 3;
			public const int ERR_DEVICENOTFOUND = 4;
			public const int ERR_BSL = 5;
			public const int ERR_INVALIDPARAMETER = 6;
			public const int ERR_CALCRCFAIL = 7;
			public const int ERR_CONFIGCRCFAIL = 8;
			public const int ERR_LOCKED = 9;
			public const int ERR_DATACORRUPT = 10;
			public const int ERR_NOTERASED = 11;
			public const int ERR_UNSUPPORTED = 12;
			public const int ERR_NOTCONNECTED = 13;
			public const int ERR_DEVICEINUSE = 14;
			public const int ERR_VERIFYFAILED = 15;
			public const int ERR_INFOCRCFAIL = 16;
			public const int ERR_INVALIDCONFIG = 17;
			public const int ERR_ABORT = 18;
			
			public int ErrorCode { get { return errcode; } }
			
			public TTR_Exception(string message, int code) : base(message)
			{
				this.extraInfo=null;
				this.errcode=code;
			}
			public TTR_Exception(string message, int code, object extra) : base(message)
			{
				this.extraInfo=extra;
				this.errcode=code;
			}
			public override string ToString()
			{
				// Format is "TTR_Exception: code : message", followed by the extra information on
				// the next line when there is any.
				string s = "TTR_Exception: "+errcode.ToString() +" : "+this.Message;
				if (extraInfo != null) s=s+"\n"+extraInfo.ToString();
				return s;
			}
			#region Private Members

			private object extraInfo;
			private int errcode;
			#endregion
		}
		/// <summary>
		/// The codes SensorDevice throws, by name, mapped onto the ERR_ codes above.
		/// </summary>
		public static class TTR_EXCEPTION_TYPE
		{
			public const int DEVICE_NOT_CONNECTED = TTR_Exception.ERR_NOTCONNECTED;
			public const int INVALID_RESPONSE_LENGTH = TTR_Exception.ERR_INVALIDRESPONSE;
			public const int INVALID_DATA = TTR_Exception.ERR_DATACORRUPT;
			public const int INVALID_PARAMETER_LENGTH = TTR_Exception.ERR_INVALIDPARAMETER;
			public const int INVALID_MODE = TTR_Exception.ERR_INVALIDCONFIG;
			public const int INVALID_CALIBRATION = TTR_Exception.ERR_CALCRCFAIL;
			public const int WRITE_VERIFY_FAILED = TTR_Exception.ERR_VERIFYFAILED;
			public const int INVALID_CONFIGURATION = TTR_Exception.ERR_CONFIGCRCFAIL;
			public const int INVALID_INFO = TTR_Exception.ERR_INFOCRCFAIL;
			public const int DEVICE_NOT_ERASED = TTR_Exception.ERR_NOTERASED;
			public const int FIRMWARE_NOT_SUPPORTED = TTR_Exception.ERR_UNSUPPORTED;
			public const int DEVICE_LOCKED = TTR_Exception.ERR_LOCKED;
		}
		/// <summary>
		/// The codes MspBootloader throws, by name, mapped onto the ERR_ codes above.
		/// </summary>
		public static class TTR_ERROR
		{
			public const int NODEVICE = TTR_Exception.ERR_NOTCONNECTED;
			public const int TXRX = TTR_Exception.ERR_BSL;
			/// <summary>
			/// DATASIZE and PARAM share ERR_INVALIDPARAMETER, so ErrorCode alone cannot tell them
			/// apart.
			/// </summary>
			public const int DATASIZE = TTR_Exception.ERR_INVALIDPARAMETER;
			public const int DATACNT = TTR_Exception.ERR_D2XX;
			public const int TIMEOUT = TTR_Exception.ERR_TIMEOUT;
			public const int PARAM = TTR_Exception.ERR_INVALIDPARAMETER;
			public const int ABORTED = TTR_Exception.ERR_ABORT;
		}
		/// <summary>
		/// The codes the document code throws, by name.
		/// </summary>
		public static class TTR_Exceptions
		{
			public const int BAD_SERIAL_STREAM = TTR_Exception.ERR_UNSUPPORTED;
		}
		/// <summary>
		/// One device as the driver lists it: ID (VID in the high 16 bits, PID in the low),
		/// serial number and description. Two listings of the same device are equal.
		/// </summary>
		public class TTRDevice
		{
			public readonly uint DevID;
			public readonly string SerialNumber;
			public readonly string DeviceName;

			public TTRDevice(uint DevID, string SerialNumber, string DeviceName)
			{
				this.DevID=DevID;
				this.SerialNumber=SerialNumber;
				this.DeviceName=DeviceName;
			}

			/// <summary>
			/// Matches on ID, serial and description; the same reference or two nulls are equal,
			/// and exactly one null is unequal.
			/// </summary>
			static private bool comparequal(TTRDevice D1, TTRDevice D2)
			{
				if (object.ReferenceEquals(D1, D2)) return true;
				if (((object)D1 == null) || ((object)D2 == null)) return false;
				return (D1.DevID==D2.DevID) && (D1.SerialNumber==D2.SerialNumber) && (D1.DeviceName==D2.DeviceName);
			}
			static public bool operator ==(TTRDevice D1, TTRDevice D2)
			{
				return comparequal(D1, D2);
			}
			static public bool operator !=(TTRDevice D1, TTRDevice D2)
			{
				return !comparequal(D1, D2);
			}
			public override bool Equals(object obj)
			{
				// Anything that is not a TTRDevice becomes null here and so compares unequal.
				return comparequal(this, obj as TTRDevice);
			}
			public override int GetHashCode()
			{
				// Null strings hash like empty ones, so hashing never throws, and devices equal
				// under comparequal give equal hashes.
				return DevID.GetHashCode() ^ (SerialNumber ?? "").GetHashCode() ^ (DeviceName ?? "").GetHashCode();
			}
		}
		/// <summary>
		/// Only whether this is above zero matters. In that case TransmittData writes one byte at a
		/// time with a fixed 10 ms pause after each, and the value itself is never used as a
		/// duration. Negative values are stored as 0.
		/// </summary>
		public int ByteGap { get { return bytegap; } set { if (value<0) bytegap=0; else bytegap = value; } }

		public bool Connected { get { return connected; } }
		public string ConnectedDevice { get { return _connecteddevice; } }

		/// <summary>
		/// hexprint prints only when this is at least the level of the call; the code here uses
		/// levels 2 and 3, and negative values are stored as 0.
		/// </summary>
		public int DebugLevel { get { return debuglevel; } set { if (value<0) debuglevel=0; else debuglevel = value; } }


		public delegate bool DownloadProgress(double progress, object ctx);

		/// <summary>
		/// Context that lets one step of a longer job report its own progress from 0 to 1 as a
		/// slice of the overall progress.
		/// </summary>
		protected class DownloadProgress_SO_CTX
		{
			public DownloadProgress prog=null;
			public object ctx=null;
			public double offset=0.0;
			public double slope=0.0;
		}
		/// <summary>
		/// Maps a step's progress p to offset + slope * p, capped at 1.0, and passes it with the
		/// saved context to the saved callback, returning the callback's result. For example,
		/// offset 0.5, slope 0.25 and p 0.8 give 0.7. Returns false when ctx is not this context
		/// type or holds no callback.
		/// </summary>
		protected bool DownloadProgress_SO_cb(double progress, object ctx)
		{
			if (ctx is DownloadProgress_SO_CTX)  //We called the callback
			{
				DownloadProgress_SO_CTX myctx = (DownloadProgress_SO_CTX)ctx;
				if (myctx.prog!=null)
				{
					return myctx.prog(Math.Min((myctx.offset+(myctx.slope*progress)),1.0), myctx.ctx);
				}
			}

			return false;
		}

		/// <summary>
		/// Returns text of the form "Driver:a.b.c - Dll:x.y.z"; any driver failure becomes
		/// ERR_D2XX.
		/// </summary>
		public string D2XXVersion()
		{
			string s="";
			int major = 0;
			int minor = 0;
			int build = 0;
			
			try
			{
				Driver.D2xx_GetDriverVersion(ref major, ref minor, ref build);
				s+=String.Format("Driver:{0}.{1}.{2}",major,minor,build);
				major = 0;
				minor = 0;
				build = 0;
				Driver.D2xx_GetDllVersion(ref major, ref minor, ref build);
				s+=String.Format(" - Dll:{0}.{1}.{2}",major,minor,build);
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("D2XXVersion",TTR_Exception.ERR_D2XX,e);
			}

			return s;
		}

		protected void Purge()
		{
			try
			{
				Driver.D2xx_Purge(3);  //Purge TX And RX Buffers
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("Purge",TTR_Exception.ERR_D2XX,e);
			}

		}

		/// <summary>
		/// Checks the device currently opened: returns 1 when its ID equals VIDPID and its serial
		/// equals SerialNumber, otherwise 0.
		/// </summary>
		private int VerifyDevice(string SerialNumber)
		{
			UInt32 devtype=0;
			UInt32 devid=0;
			string serial="";
			string descref="";

			Driver.D2xx_GetDeviceInfo(ref devtype,ref devid,ref serial,ref descref);

			if ((devid==VIDPID) && (serial==SerialNumber))   //Reject other r_Out device based on PID and Serial Number
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}


		/// <summary>
		/// Connects to the first matching serial that ListDevices reports, in the driver's list
		/// order.
		/// </summary>
		public void Connect()
		{
			List<string> devices = new List<string>();
			int res=0;
			res = ListDevices(ref devices);
			if (res==0)
				throw new TTR_Exception("Connect: No TTR Devices Found", TTR_Exception.ERR_DEVICENOTFOUND);

			Connect(devices[0]);
		}
		public virtual void Connect(string Device)
		{
			DeviceConnect(Device);
		}
		/// <summary>
		/// Reconnecting to the same serial is a no-op; another serial disconnects first. connected
		/// is set only after every setup step succeeds, so a failure leaves it false and closes
		/// the device again.
		/// </summary>
		protected void DeviceConnect(string Device)
		{

			try
			{
				if (connected)
				{
					if (_connecteddevice==Device) return;  //Dotn reconnect if already connected
					Disconnect();   //Need to disconnect to do something else
				}
				Driver.D2xx_Connect(Device);
				if (VerifyDevice(Device)==0)
				{
					// The TTR_Exception thrown next is not a D2xx_Exception, so the catch below
					// does not handle it; the device is therefore closed here before throwing.
					Driver.D2xx_Disconnect();
					throw new TTR_Exception("Connect: Invalid TTR Device",TTR_Exception.ERR_DEVICENOTFOUND);
				}

				//Reset our device to known state, and configure device for operation
				Driver.D2xx_ResetDevice();   //Reset the device to defaults
				Driver.D2xx_SetBaudRate(BAUD_TTR);
				Driver.D2xx_SetDataCharacteristics(8,1,d2xx.FT_PARITY_NONE);
				Driver.D2xx_SetFlowControl(d2xx.FT_FLOW_NONE, 0x00, 0x00);   //No Flow Control for r_Out
				Driver.D2xx_SetChars(0xF2,0,0xFF,0);
				// Read and write timeouts. ReceiveData's one-byte read waits on the read timeout,
				// and ReceiveFrame treats a read that returns nothing as the end of waiting.
				Driver.D2xx_SetTimeouts(1000, 1000);
				Driver.D2xx_SetLatencyTimer(1);  //Min allowed value
				Driver.D2xx_SetUSBParameters(4096,4096);    //Max 64k
				Driver.D2xx_SetBitMode(0x00, 0x00);   //Disabled Bit-Bang Mode
				Driver.D2xx_Purge(3);  //Purge TX And RX Buffers

				this._connecteddevice = Device;
				this.connected = true;
			}
			catch (d2xx.D2xx_Exception e)
			{
				Driver.D2xx_Disconnect();
				throw new TTR_Exception("Connect",TTR_Exception.ERR_D2XX,e);
			}
			
		}
		/// <summary>
		/// Clears the connection state only if the driver call succeeds; on failure, connected
		/// stays as it was.
		/// </summary>
		public virtual void Disconnect()
		{
			try
			{
				Driver.D2xx_Disconnect();
				this._connecteddevice = "";
				this.connected = false;
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("Disconnect",TTR_Exception.ERR_D2XX,e);
			}
		}

		/// <summary>
		/// Keeps reading until count bytes have arrived, with count capped at Data.Length, each
		/// read asking only for what is still missing. For example, with count 10, a read of 4
		/// leaves a 6-byte request for the next read. Any read of zero returns 0, even if some
		/// bytes were already copied into Data.
		/// </summary>
		public int ReceiveData(byte[] Data, int count)   //Receives lesser of (Data.Length, count)
		{
			if (Data.Length < count) count=Data.Length;
			byte[] data = new byte[count];
			int ret=0;
			int retsize=0;

			do
			{
				ret = ReceiveData(data);
				if (ret==0) return 0;  //Did not return what we wanted.
				Array.Copy(data,0, Data, retsize, ret);
				retsize+=ret;
				Array.Resize<byte>(ref data,count-retsize);
			} while (retsize<count);

			return retsize;
		}

		/// <summary>
		/// Takes whatever the driver already holds, up to Data.Length, without waiting. If nothing
		/// is queued, it does a one-byte read, which may wait, then copies any further queued bytes
		/// into the rest of Data. Returns the byte count, where 0 means nothing arrived; an empty
		/// Data returns 0 at once.
		/// </summary>
		public int ReceiveData(byte[] Data)
		{
			int ret;
			byte[] data=new byte[1];
			int idx;
			int retsize = 0;

			if (!this.connected) throw new TTR_Exception("ReceiveData: Device not connected",TTR_Exception.ERR_NOTCONNECTED);

			if (Data.Length < 1) return 0;
			try
			{
				ret = (int)Driver.D2xx_GetQueueStatus();
				if (ret>0) 
				{
					if (ret > Data.Length) ret = Data.Length;
					ret=Driver.D2xx_Read(Data, ret);
					retsize+=ret;
				}
				else
				{
					ret=Driver.D2xx_Read(data);
					retsize+=ret;
					if (ret>0)
					{
						Data[0]=data[0];
						if (Data.Length>1)
						{
							ret = (int)Driver.D2xx_GetQueueStatus();
							if (ret>0) 
							{
								if (ret > Data.Length-1) ret = Data.Length-1;
								data = new byte[ret];
								ret=Driver.D2xx_Read(data);
								retsize+=ret;
								for (idx=0; idx<ret; idx++)
								{
									Data[idx+1]=data[idx];
								}
							}
						}
					}
				}
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("ReceiveData",TTR_Exception.ERR_D2XX,e);
			}
			hexprint(3,"ReceiveData",Data,retsize);
			return retsize;
		}

		public int TransmittData(byte Data)
		{
			byte[] data = new byte[1];
			data[0]=Data;
			return TransmittData(data, 1);
		}
		public int TransmittData(byte[] Data)
		{
			return TransmittData(Data, Data.Length);
		}

		/// <summary>
		/// Picks the paced or the plain path by ByteGap; both throw ERR_D2XX when fewer than count
		/// bytes are written.
		/// </summary>
		public int TransmittData(byte[] Data, int count)
		{
			int ret = 0;

			if (!this.connected) throw new TTR_Exception("TransmittData: Device not connected",TTR_Exception.ERR_NOTCONNECTED);

			if (this.bytegap > 0)
			{
				ret = TransmittData_b(Data, count);
			}
			else
			{
				ret = TransmittData_p(Data, count);
			}
			return ret;
		}

		/// <summary>
		/// A single write of count bytes. Its short-write TTR_Exception is not a D2xx_Exception, so
		/// it passes through the catch unchanged.
		/// </summary>
		private int TransmittData_p(byte[] Data, int count)
		{
			int ret = 0;
			try
			{
				hexprint(3,"TransmittData",Data,count);
				ret=Driver.D2xx_Write(Data, count);
				if ((ret!=count))
				{
					throw new TTR_Exception("TransmittData: Did not send all specified data",TTR_Exception.ERR_D2XX);
				}
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("TransmittData",TTR_Exception.ERR_D2XX,e);
			}
			return ret;
		}

		/// <summary>
		/// Writes byte by byte with a 10 ms sleep after each, so a 12-byte frame takes at least 120
		/// ms; its dump uses level 2, where the plain path uses level 3.
		/// </summary>
		private int TransmittData_b(byte[] Data, int count)
		{
			int ret = 0;
			int outcount = 0;
			try
			{
				hexprint(2,"TransmittData",Data,count);
				byte[] data = new byte[1];
				for (int i=0; i<count; i++)
				{
					data[0] = Data[i];
					ret=Driver.D2xx_Write(data,1);
					if ((ret!=1))
					{
						throw new TTR_Exception("TransmittData: Did not send all specified data",TTR_Exception.ERR_D2XX);
					}
					outcount++;
					System.Threading.Thread.Sleep(10);
				}

				if ((outcount != count))
				{
					throw new TTR_Exception("TransmittData: Did not send all specified data",TTR_Exception.ERR_D2XX);
				}
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("TransmittData",TTR_Exception.ERR_D2XX,e);
			}
			return outcount;
		}


		/// <summary>
		/// Counts the matching devices and discards their serials.
		/// </summary>
		public int ListDevices()
		{
			List<string> devices = new List<string>();
			return ListDevices(ref devices);
		}

		/// <summary>
		/// Appends the serial of each device whose ID equals VIDPID to devices, without clearing
		/// the list first, and returns how many were added. When the driver reports no devices, its
		/// count is returned as it is.
		/// </summary>
		public int ListDevices(ref List<string> devices)
		{
			int ret=0;
			List<d2xx.D2xx_DeviceList> devs = new List<d2xx.D2xx_DeviceList>();
			try
			{
				ret = Driver.D2xx_GetDeviceList(ref devs);
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("ListDevices",TTR_Exception.ERR_D2XX,e);
			}

			if (ret>0)
			{
				ret=0;
				foreach (d2xx.D2xx_DeviceList d in devs)
				{
					if (d.ID == VIDPID)
					{
						devices.Add(d.SerialNumber);
						ret++;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// The devices with the expected ID, as TTRDevice entries (for the drivers' device lists).
		/// </summary>
		protected List<TTRDevice> ListTTRDevices()
		{
			// Unlike ListDevices, this filters whatever list the driver filled and does not use
			// the driver's returned count.
			List<TTRDevice> devices = new List<TTRDevice>();
			List<d2xx.D2xx_DeviceList> devs = new List<d2xx.D2xx_DeviceList>();
			try
			{
				Driver.D2xx_GetDeviceList(ref devs);
			}
			catch (d2xx.D2xx_Exception e)
			{
				throw new TTR_Exception("ListDevices",TTR_Exception.ERR_D2XX,e);
			}

			foreach (d2xx.D2xx_DeviceList d in devs)
			{
				if (d.ID == VIDPID)
				{
					devices.Add(new TTRDevice(d.ID, d.SerialNumber, d.Description));
				}
			}
			return devices;
		}
		#endregion

		#region Protected Members
		/// <summary>
		/// The single driver instance through which all device access in this class goes.
		/// </summary>
		protected d2xx Driver = new d2xx();
		protected string _connecteddevice="";
		protected bool connected = false;
		private int bytegap = 0;
		private int debuglevel = 0;
		protected const uint VIDPID=0x0403B938;   //The VID and PID to look for.
		protected const int BAUD_TTR=125000;
		protected void hexprint(int dbl, string function, byte[] Data)
		{
			hexprint(dbl, function , Data , 0, Data.Length);
		}
		protected void hexprint(int dbl, string function, byte[] Data, int count)
		{
			hexprint(dbl, function , Data , 0, count);
		}

		/// <summary>
		/// Prints "function(count): " and then count bytes as two-digit hex starting at Data[idx],
		/// and only when DebugLevel is at least dbl.
		/// </summary>
		protected void hexprint(int dbl, string function, byte[] Data, int idx, int count)
		{
			if (this.debuglevel>=dbl)
			{
				Console.Write("{0}({1}): ",function,count);
				for (int i=0; i<count; i++)
				{
					Console.Write("{0:X2} ",Data[idx+i]);
				}
				Console.Write("\n");
			}
		}

		/// <summary>
		/// Parses a NUL-trimmed ASCII field in the exact form MM/dd/yyyy HH:mm:ss under en-US
		/// rules; returns false, with dt left at its default, when the text does not match.
		/// </summary>
		protected static bool ExtractDateTime(byte[] Data, int index, int length, out DateTime dt)
		{
			string dtstr = ExtractString(Data,index,length);
			return DateTime.TryParseExact(dtstr, "MM/dd/yyyy HH:mm:ss", new CultureInfo("en-US", false), DateTimeStyles.None, out dt);
		}
		/// <summary>
		/// Decodes length bytes as ASCII and cuts at the first NUL. With no NUL, all length
		/// characters are kept, so a full 32-byte serial field stays 32 characters long.
		/// </summary>
		protected static string ExtractString(byte[] Data, int index, int length)
		{
			string str;
			int fsep = 0;
			ASCIIEncoding ascii = new ASCIIEncoding();

			str = ascii.GetString(Data,index,length);
			fsep = str.IndexOfAny(new char[] {'\0'});
			if (fsep >= 0)
			{
				str = str.Substring(0,fsep);
			}
			return str;
		}
		/// <summary>
		/// Copies length bytes starting at index into a new array of that size.
		/// </summary>
		protected static byte[] ExtractArray(byte[] Data, int index, int length)
		{
			byte[]ret=new byte[length];
			Array.Copy(Data,index,ret,0,length);
			return ret;
		}
		/// <summary>
		/// Any nonzero byte reads as true.
		/// </summary>
		protected static bool ExtractBoolU8(byte[] Data, int index)
		{
			UInt16 data;
			bool ret;
			data = Data[index];
			if (data == 0x00)
				ret = false;
			else
				ret = true;



			return ret;
		}
		/// <summary>
		/// Reads a big-endian 16-bit value as two's complement; FF FE gives -2.
		/// </summary>
		protected static short ExtractS16(byte[] Data, int index)
		{
			UInt16 data;
			data = (UInt16)(Data[index + 0] << 8 | Data[index + 1] << 0);
			return (short)data;
		}
		/// <summary>
		/// Big-endian, high byte first; 01 02 gives 258.
		/// </summary>
		protected static UInt16 ExtractU16(byte[] Data, int index)
		{
			return (UInt16)(Data[index + 0] << 8 |
							 Data[index + 1] << 0);
		}
		/// <summary>
		/// Big-endian, most significant byte first; 00 00 01 00 gives 256.
		/// </summary>
		protected static UInt32 ExtractU32(byte[] Data, int index)
		{
			return (UInt32)(Data[index + 0] << 24 |
							 Data[index + 1] << 16 |
							 Data[index + 2] << 8 |
							 Data[index + 3] << 0);

		}
		#endregion
	}
}
