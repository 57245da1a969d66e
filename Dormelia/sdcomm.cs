/*
 * Implements a framed request and reply protocol on top of the raw byte link that ttrbase
 * provides. ExecuteFunction wraps a payload in a function byte and a 16-bit length header.
 * SendCommand then adds start and stop bytes, byte stuffing and a 16-bit word-sum checksum, keeps
 * the frame in LastFrame and transmits it. ReceiveResponse reads the reply through ReceiveFrameWS
 * and ReceiveFrame, resending LastFrame when no valid frame arrives. Received bytes sit in
 * rxbuffer, with rxhead and rxcount carried across calls, and every send clears those indices.
 * Identify, Protocol, Annonunce and Ping are thin commands built on this, and the nested
 * VersionInfo and DeviceIdentify types hold and compare the decoded identity.
 */
using System;
using System.IO;

namespace Dormelia
{
	public class sdcomm : ttrbase
	{
		#region Public Members

		/// <summary>
		/// A four-part version whose IgnoreBuild flag, when set on either operand, drops the build
		/// number from ==, !=, &lt;, &gt;, &lt;= and &gt;=.
		/// </summary>
		[Serializable]
		public class VersionInfo 
		{
			public int VersionMajor;
			public int VersionMinor;
			public int VersionRevision;
			public int VersionBuild;
			/// <summary>
			/// Only the constructors or a direct assignment set this; SetVersion leaves it
			/// unchanged, which is why Deserialize restores it in a separate step.
			/// </summary>
			public bool IgnoreBuild;

			public VersionInfo(int Major, int Minor, int Revision)
			{
				this.SetVersion(Major, Minor, Revision,0);
				this.IgnoreBuild=true;
			}
			public VersionInfo(int Major, int Minor, int Revision, int Build)
			{
				this.SetVersion(Major, Minor, Revision, Build);
				this.IgnoreBuild=false;
			}
			public VersionInfo()
			{
				this.SetVersion(0,0,0,0);
				this.IgnoreBuild=false;
			}

			public void SetVersion(int Major, int Minor, int Revision, int Build)
			{
				VersionMajor=Major;
				VersionMinor=Minor;
				VersionRevision=Revision;
				VersionBuild=Build;
			}

			/// <summary>
			/// Null-aware equality shared by == and !=. The same reference, including two nulls, is
			/// equal and exactly one null is unequal. Otherwise major, minor and revision must
			/// match, and build must match too unless either side ignores it.
			/// </summary>
			static private bool comparequal(VersionInfo V1, VersionInfo V2) {
				if (object.ReferenceEquals(V1, V2)) return true;
				if (((object)V1 == null) || ((object)V2 == null)) return false;
				bool IgnoreBuild = (V1.IgnoreBuild||V2.IgnoreBuild);

				if (V1.VersionMajor!=V2.VersionMajor) return false;
				if (V1.VersionMinor!=V2.VersionMinor) return false;
				if (V1.VersionRevision!=V2.VersionRevision) return false;
				if (!IgnoreBuild)
					if (V1.VersionBuild!=V2.VersionBuild) return false;
				return true;
			}

			static public bool operator ==(VersionInfo V1, VersionInfo V2)
			{
				return comparequal(V1, V2);
			}
			static public bool operator !=(VersionInfo V1, VersionInfo V2)
			{
				return !comparequal(V1, V2);
			}
			static public bool operator >(VersionInfo V1, VersionInfo V2)
			{
				bool IgnoreBuild = (V1.IgnoreBuild || V2.IgnoreBuild);

				if (V1.VersionMajor>V2.VersionMajor) return true;
				if (V1.VersionMajor<V2.VersionMajor) return false;
				if (V1.VersionMinor>V2.VersionMinor) return true;			
				if (V1.VersionMinor<V2.VersionMinor) return false;			
				if (V1.VersionRevision>V2.VersionRevision) return true;			
				if (V1.VersionRevision<V2.VersionRevision) return false;			
				if (!IgnoreBuild) {
					if (V1.VersionBuild>V2.VersionBuild) return true;
					if (V1.VersionBuild<V2.VersionBuild) return false;
				}
				return false;
			}
			/// <summary>
			/// Mirror image of &gt;, with the same part order and the same handling of IgnoreBuild.
			/// </summary>
			static public bool operator <(VersionInfo V1, VersionInfo V2)
			{ 
				bool IgnoreBuild = (V1.IgnoreBuild || V2.IgnoreBuild);

				if (V1.VersionMajor<V2.VersionMajor) return true;
				if (V1.VersionMajor>V2.VersionMajor) return false;
				if (V1.VersionMinor<V2.VersionMinor) return true;			
				if (V1.VersionMinor>V2.VersionMinor) return false;			
				if (V1.VersionRevision<V2.VersionRevision) return true;			
				if (V1.VersionRevision>V2.VersionRevision) return false;			
				if (!IgnoreBuild) {
					if (V1.VersionBuild<V2.VersionBuild) return true;
					if (V1.VersionBuild>V2.VersionBuild) return false;
				}
				return false;
			}
			static public bool operator >=(VersionInfo V1, VersionInfo V2)
			{
				return ( (V1 > V2) || (V1 == V2) );
			}
			static public bool operator <=(VersionInfo V1, VersionInfo V2)
			{
				return ( (V1 < V2) || (V1 == V2) );
			}
			/// <summary>
			/// Defers to ==, so it shares the IgnoreBuild rule; a null argument is unequal.
			/// </summary>
			public override bool Equals(object obj) {
				if (obj == null) return false;
				return (this == (VersionInfo)obj);
			}
			/// <summary>
			/// Leaves the build out, as Equals may ignore it, so equal versions hash alike.
			/// </summary>
			public override int GetHashCode() {
				return (VersionMajor<<16) ^ (VersionMinor<<8) ^ VersionRevision;
			}
			/// <summary>
			/// Multi-line field dump, each line ending in a newline; DeviceIdentify.ToString embeds
			/// it as is.
			/// </summary>
			public override string ToString()
			{
				string s="";
				s += String.Format("VersionMajor    = {0}\n",VersionMajor);
				s += String.Format("VersionMinor    = {0}\n",VersionMinor);
				s += String.Format("VersionRevision = {0}\n",VersionRevision);
				s += String.Format("VersionBuild    = {0}\n",VersionBuild);
				s += String.Format("IgnoreBuild     = {0}\n",IgnoreBuild);
				return s;
			}
			/// <summary>
			/// Always prints all four parts even when IgnoreBuild is set; new VersionInfo(1,2,3)
			/// prints as 1.2.3.0.
			/// </summary>
			public string VersionString()
			{
				return String.Format("{0}.{1}.{2}.{3}",VersionMajor,VersionMinor,VersionRevision,VersionBuild);
			}
		}
		/// <summary>
		/// Identity the device reports in reply to CMD_IDENTIFY; ParseDeviceIdentify fills it from
		/// the wire, and Serialize and Deserialize save and restore it.
		/// </summary>
		[Serializable]
		public class DeviceIdentify
		{
			public int DeviceType;
			public int DeviceRevision;
			public VersionInfo FirmwareVersion;
			public string SerialNumber;

			public DeviceIdentify()
			{
				this.DeviceType=0;
				this.DeviceRevision=0;
				this.FirmwareVersion=new VersionInfo();
				this.SerialNumber="";
			}
			public override string ToString()
			{
				string s="";
				s += String.Format("DeviceType     = {0}\n",DeviceType);
				s += String.Format("DeviceRevision = {0}\n",DeviceRevision);
				s+=FirmwareVersion.ToString();
				s += String.Format("SerialNumber   = {0}\n",SerialNumber);
				return s;
			}
			public string DeviceTypeName()
			{
				switch (this.DeviceType)
				{
				case 1: return "Dormelia GP1";
				case 2: return "Dormelia GP2";
				default: return "Unknow Device";
				}
			}
			/// <summary>
			/// .snr form: a UInt16 version (0) first, then the fields. The writer is flushed, not
			/// closed, so the caller's stream stays open.
			/// </summary>
			public void Serialize(Stream stream)
			{
				BinaryWriter w = new BinaryWriter(stream);
				w.Write((UInt16)0);
				w.Write(DeviceType);
				w.Write(DeviceRevision);
				w.Write(FirmwareVersion.VersionMajor);
				w.Write(FirmwareVersion.VersionMinor);
				w.Write(FirmwareVersion.VersionRevision);
				w.Write(FirmwareVersion.VersionBuild);
				w.Write(FirmwareVersion.IgnoreBuild);
				w.Write(SerialNumber);
				w.Flush();
			}
			/// <summary>
			/// Reads the fields in the same order Serialize writes them. A leading version other
			/// than 0 throws BAD_SERIAL_STREAM before any field changes. The reader is not closed,
			/// so the stream stays open.
			/// </summary>
			public void Deserialize(Stream stream)
			{
				BinaryReader r = new BinaryReader(stream);
				if (r.ReadUInt16() != 0)
					throw new TTR_Exception("Deserialize: Unsupported serial stream", TTR_Exceptions.BAD_SERIAL_STREAM);
				DeviceType = r.ReadInt32();
				DeviceRevision = r.ReadInt32();
				// Arguments are evaluated left to right, so the four Int32 values land in the
				// order major, minor, revision, build.
				FirmwareVersion.SetVersion(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32());
				FirmwareVersion.IgnoreBuild = r.ReadBoolean();
				SerialNumber = r.ReadString();
			}
			public void ParseDeviceIdentify(byte[] data)
			{
				this.ParseDeviceIdentify(data, 0);
			}
			/// <summary>
			/// Decodes the 40-byte identify block starting at idx. Offset 0 holds the big-endian
			/// U16 device type, offsets 2 to 4 hold one byte each for major, minor and revision,
			/// and offset 5 holds the big-endian U16 build. Offset 7 holds the device revision and
			/// offsets 8 to 39 a 32-byte ASCII serial, cut at its first NUL. IgnoreBuild is left as
			/// it was.
			/// </summary>
			public void ParseDeviceIdentify(byte[] data, int idx)
			{
				// At least 40 bytes must remain from idx on; for example, a 45-byte array allows
				// idx values up to 5.
				if ((data.Length-idx-40)<0)
					throw new TTR_Exception("ParseDeviceStatus: Invalid Parameter data length",TTR_Exception.ERR_INVALIDPARAMETER);

				this.DeviceType=ExtractU16(data,idx+0);
				this.FirmwareVersion.VersionMajor=data[idx+2];
				this.FirmwareVersion.VersionMinor=data[idx+3];
				this.FirmwareVersion.VersionRevision=data[idx+4];
				this.FirmwareVersion.VersionBuild=ExtractU16(data,idx+5);
				this.DeviceRevision=data[idx+7];
				this.SerialNumber=ExtractString(data,idx+8,32);
			}
		}

		/// <summary>
		/// Number of receive attempts ReceiveResponse makes; negative values are stored as 0, and 0
		/// still gives one attempt.
		/// </summary>
		public int NumRetries { get { return numretries; } set { if (value<0) numretries=0; else numretries = value; } }

		/// <summary>
		/// Sends CMD_IDENTIFY with no payload and requires exactly 40 payload bytes back, which
		/// ParseDeviceIdentify then decodes.
		/// </summary>
		public virtual DeviceIdentify Identify()
		{
			byte[] Response = new byte[0];
			byte[] sendframe = new byte[0];
			DeviceIdentify di= new DeviceIdentify();

			if (!this.connected) throw new TTR_Exception("Identify: Device not connected",TTR_Exception.ERR_NOTCONNECTED);
			this.ExecuteFunction(CMD_IDENTIFY, sendframe, ref Response);
			hexprint(2,"Identify",Response);
			if (Response.Length!=40)
				throw new TTR_Exception("Identify: Invalid response length", TTR_Exception.ERR_INVALIDRESPONSE);
			di.ParseDeviceIdentify(Response);
			return di;
		}

		/// <summary>
		/// The two payload bytes become Major and Minor. For example, a reply carrying 06 00 02 01
		/// 03 yields 1 and 3 once ExecuteFunction has removed the three header bytes.
		/// </summary>
		public void Protocol(out int Major, out int Minor)
		{
			byte[] Response = new byte[0];
			byte[] sendframe = new byte[0];

			if (!this.connected) throw new TTR_Exception("Protocol: Device not connected",TTR_Exception.ERR_NOTCONNECTED);
			this.ExecuteFunction(CMD_PROTOCOL, sendframe, ref Response);
			hexprint(2,"Protocol",Response);
			if (Response.Length!=2)
				throw new TTR_Exception("Protocol: Invalid response length", TTR_Exception.ERR_INVALIDRESPONSE);
			Major = Response[0];
			Minor = Response[1];
		}

		/// <summary>
		/// Succeeds only when the device answers with an empty payload.
		/// </summary>
		public void Annonunce()
		{
			byte[] Response = new byte[0];
			byte[] sendframe = new byte[0];

			if (!this.connected) throw new TTR_Exception("Annonunce: Device not connected",TTR_Exception.ERR_NOTCONNECTED);
			this.ExecuteFunction(CMD_ANNOUNCE, sendframe, ref Response);
			hexprint(2,"Annonunce",Response);
			if (Response.Length!=0)
				throw new TTR_Exception("Annonunce: Invalid response length", TTR_Exception.ERR_INVALIDRESPONSE);
		}

		/// <summary>
		/// Sends an empty CMD_PING and looks at the reply only as far as ExecuteFunction's own
		/// header checks go.
		/// </summary>
		public void Ping()
		{
			if (!this.connected) throw new TTR_Exception("Ping: Device not connected",TTR_Exception.ERR_NOTCONNECTED);
			this.ExecuteFunction(CMD_PING);
		}

		/// <summary>
		/// Echo test: the reply payload must equal testdata in length and in every byte, otherwise
		/// ERR_INVALIDRESPONSE is thrown.
		/// </summary>
		public void Ping(byte[] testdata)
		{
			byte[] Response = new byte[0];

			if (!this.connected) throw new TTR_Exception("Ping: Device not connected",TTR_Exception.ERR_NOTCONNECTED);
			this.ExecuteFunction(CMD_PING, testdata, ref Response);
			hexprint(2,"Ping",Response);
			if (Response.Length!=testdata.Length)
				throw new TTR_Exception("Ping: Response length did not match sent data length", TTR_Exception.ERR_INVALIDRESPONSE);
			for (int i=0; i<testdata.Length; i++)
			{
				if (Response[i]!=testdata[i])
					throw new TTR_Exception("Ping: Response data did not match sent data", TTR_Exception.ERR_INVALIDRESPONSE);
			}
		}

		/// <summary>
		/// These overloads fill in an empty payload or a throwaway reply buffer and all end in the
		/// three-argument ExecuteFunction.
		/// </summary>
		public void ExecuteFunction(byte function, ref byte[] outpara)
		{
			ExecuteFunction(function, new byte[0] , ref outpara);
		}
		public void ExecuteFunction(byte function, byte[] inpara)
		{
			byte[] dummy=new byte[0];
			ExecuteFunction(function, inpara , ref dummy);
		}
		public void ExecuteFunction(byte function)
		{
			byte[] inpara = new byte[0];
			byte[] outpara = new byte[0];
			ExecuteFunction(function, inpara , ref outpara);
		}

		/// <summary>
		/// Builds the request as function byte, length high byte, length low byte, then payload,
		/// sends it and waits for one reply frame. The reply must be at least three bytes long and
		/// start with the same function byte. The three header bytes are then shifted out in place,
		/// leaving only the payload in outpara.
		/// </summary>
		public void ExecuteFunction(byte function, byte[] inpara, ref byte[] outpara)
		{
			byte[] sendframe = new byte[inpara.Length+3];

			if (!this.connected) throw new TTR_Exception("ExecuteFunction: Device not connected",TTR_Exception.ERR_NOTCONNECTED);

			sendframe[0] = function;
			// Only the low 16 bits of the payload length fit in the header; a 300-byte payload
			// gives the header bytes 01 2C.
			sendframe[1] = (byte)(inpara.Length>>8);
			sendframe[2] = (byte)(inpara.Length);
			Array.Copy(inpara,0,sendframe,3,inpara.Length);
			SendCommand(sendframe);
			ReceiveResponse(ref outpara);
			if (outpara.Length < 3)
				throw new TTR_Exception("ExecuteFunction: Device Send Invalid Response(Short Frame)",TTR_Exception.ERR_INVALIDRESPONSE);
			if (outpara[0] != function)
				throw new TTR_Exception("ExecuteFunction: Device Send Invalid Response(function mismatch)",TTR_Exception.ERR_INVALIDRESPONSE);
			Array.Copy(outpara,3,outpara,0,outpara.Length-3);
			Array.Resize<byte>(ref outpara,outpara.Length-3);
		}



		/// <summary>
		/// Makes up to numretries receive attempts, pausing 333 ms and resending LastFrame between
		/// them. With the default of 3, the first failure leaves tries at 2 and resends, and the
		/// second leaves 1 and resends. The third failure leaves 0 and ends the loop, so three
		/// attempts and two resends come before the timeout exception.
		/// </summary>
		public void ReceiveResponse(ref byte[] Response)
		{
			int tries  = numretries;
			int ret=0;

			if (!this.connected) throw new TTR_Exception("ReceiveResponse: Device not connected",TTR_Exception.ERR_NOTCONNECTED);

			do 
			{
				ret = ReceiveFrameWS(ref Response);

				if (ret==TTR_Exception.ERR_NONE) break;

				// Decrements before testing, so no resend follows the last failed attempt.
				if ((--tries)>0)
				{
					System.Threading.Thread.Sleep(333);
					// SendLastCommand also resets rxhead and rxcount, so bytes left over from the
					// failed attempt are dropped.
					this.SendLastCommand();
				}

			} while (tries>0);


			if (ret!=TTR_Exception.ERR_NONE)
				throw new TTR_Exception("ReceiveResponse: Timeout waiting for response from device",TTR_Exception.ERR_TIMEOUT);  //Retries Ran Out !

		}


		/// <summary>
		/// Returns the first complete frame whose first byte is neither CMD_WORKING nor CMD_LOCKED.
		/// Frames that start with CMD_WORKING are skipped and reading continues, so the device can
		/// keep the host waiting without using up retries. A CMD_LOCKED frame throws ERR_LOCKED at
		/// once and is not retried. A receive failure is passed up as ReceiveFrame's nonzero code.
		/// </summary>
		private int ReceiveFrameWS(ref byte[] Frame)
		{
			int ret;

			bool loop = true;

			while (loop)
			{
				ret = ReceiveFrame(ref Frame);
				this.hexprint(2,"ReceiveFrameWS",Frame);
				if (ret != TTR_Exception.ERR_NONE)
				{
					return ret;
				}

				switch (Frame[0])
				{
				case CMD_LOCKED: //Check If Locked
					throw new TTR_Exception("Device Locked, unlock with proper password",TTR_Exception.ERR_LOCKED);

				case CMD_WORKING:					
					break;

				default:
					loop = false;
					break;
				}
			}

			return TTR_Exception.ERR_NONE;
		}

		/// <summary>
		/// Decodes one response frame from rxbuffer, refilling it through ReceiveData when its
		/// bytes run out. Returns ERR_NONE with the unstuffed payload minus its checksum, 1 when a
		/// refill brings no data, or 2 for a malformed frame or checksum mismatch. rxhead is left
		/// on the current byte when returning from inside the scan. Bytes after a STOP_BYTE are
		/// therefore scanned by the next call, starting with that STOP_BYTE, which is ignored
		/// outside a frame.
		/// </summary>
		private int ReceiveFrame(ref byte[] Frame)
		{
			int i;
			bool inframe = false;
			bool stuffed = false;
			int fidx = 0;
			int fmax = 1000;
			UInt16 wscount=0;

			Frame = new byte[fmax];

			for (;;)
			{
				i = rxhead;
				for (; i < rxcount; i++, rxhead++)
				{
					switch (rxbuffer[i])
					{
					// A new start byte restarts the frame; bytes gathered before it are dropped.
					case START_BYTE_RESP:
						inframe = true;
						stuffed = false;
						wscount = 0;
						fidx = 0;
						break;

					// A stuff byte marks the next byte as carrying the low nibble of a value from
					// 240 to 255; two stuff bytes in a row are malformed.
					case STUFF_BYTE:
						if (inframe)
						{
							if (stuffed)  //start now being stuffed
							{
								Frame = new byte[0];
								return 2;  //There is an issue with the structure of the frame
							}
							stuffed = true;
						}
						else
						{
							stuffed = false;   //A stray Frame Stuff Byte so ignore it
						}
						break;

					case STOP_BYTE:
						if (inframe)   //If we are in a frame and we are stuffed we have an issue, otherwise a stop
						{
							if (stuffed || fidx < 2)  //Stop can not be stuffed, nor end a frame too short for its word sum
							{
								Frame = new byte[0];
								return 2;  //There is an issue with the structure of the frame
							}
							// wscount has summed every data byte, including the two checksum
							// bytes, so their sum is taken back out. That leaves the 16-bit
							// payload sum to compare with the big-endian checksum. For example, 01
							// 00 02 00 03 sums to 6, minus 3 gives 3, which matches 00 03.
							wscount -= (UInt16)(Frame[fidx-1]+Frame[fidx-2]);
							if (wscount == ((Frame[fidx-2]<<8 | Frame[fidx-1])&0xFFFF)) //check Word Sumb CRC
							{
								Array.Resize<byte>(ref Frame,fidx-2);  //Remove Word Sum CRC bytes from end of Frame
								return TTR_Exception.ERR_NONE;
							}
							else  //WSCRC Failed
							{
								Frame = new byte[0];
								return 2;  //There is an issue with the structure of the frame
							}
						}
						else	//Got Stop without Start so reset state and continue...
						{
							inframe = false;
						}
						break;

					default:
						if (inframe)
						{
							// Inside a frame, raw bytes of 240 and up other than the three framing
							// bytes, START_BYTE_CMD among them, are malformed.
							if (rxbuffer[i] >= 240)   //Only characters 0 to 239 are valid...
							{
								Frame = new byte[0];
								return 2;  //There is an issue with the structure of the frame
							}
							else
							{
								if (stuffed)  //The byte was upper nibble stuffed (> 239)
								{
									// For example, STUFF_BYTE followed by 02 restores 0xF2.
									Frame[fidx] = (byte)(rxbuffer[i]|0xF0);
									stuffed = false;
								}
								else
								{
									Frame[fidx] = rxbuffer[i];
								}
								// The checksum adds the restored value, not the bytes as they came
								// over the wire.
								wscount += Frame[fidx];
								fidx++;
								if (fidx == fmax)  //Grow frame by another 1000 if 1000 characters filled
								{
									fmax += 1000;
									Array.Resize<byte>(ref Frame,fmax);
								}
							}
						}
						break;
					}
				}
				// The whole buffer has been scanned, so it is reset and refilled. A refill of zero
				// bytes ends the wait with code 1 and discards any partial frame.
				rxcount = 0;   //Since we have processed the buffer, = 0
				rxhead = 0;
				rxcount=ReceiveData(rxbuffer);
				this.hexprint(2,"ReceiveFrame",rxbuffer, rxcount);

				if (rxcount==0)
				{
					Frame = new byte[0];
					return 1;  //Ran Out Of Time, No More Data
				}
			}
		}

		public void SendCommand(byte[] Command)
		{
			this.SendCommand(Command, Command.Length);
		}

		/// <summary>
		/// Frames the first size bytes as START_BYTE_CMD, the stuffed bytes, the stuffed big-endian
		/// 16-bit sum of the unstuffed bytes, then STOP_BYTE. The frame is kept in LastFrame so
		/// ReceiveResponse can resend it, then transmitted.
		/// </summary>
		public void SendCommand(byte[] Command, int size)
		{
			int idx = 0; 
			UInt16 wscrc = 0;
			byte sendbyte;

			if (!this.connected) throw new TTR_Exception("SendCommand: Device not connected",TTR_Exception.ERR_NOTCONNECTED);
			LastFrame = new byte[size*2+6];  //Roon for Worst case of every character stuffed plus framing characters

			LastFrame[idx++]=START_BYTE_CMD;
			for (int i=0; i<size; i++)
			{
				// The sum wraps at 65536 and covers the bytes before stuffing, matching what
				// ReceiveFrame rebuilds.
				wscrc+=Command[i];
				idx += StuffByte(LastFrame, idx, Command[i]);
			}
			sendbyte = (byte)(wscrc>>8);
			idx += StuffByte(LastFrame, idx, sendbyte);
			sendbyte = (byte)(wscrc);
			idx += StuffByte(LastFrame, idx, sendbyte);
			LastFrame[idx++]=STOP_BYTE;

			// Trims LastFrame to the bytes used; for example, the command 06 00 00 sums to 6 and
			// becomes F1 06 00 00 00 06 F2.
			Array.Resize<byte>(ref LastFrame,idx);

			this.SendLastCommand();

		}

		/// <summary>
		/// Writes Data at index, or for values from 240 to 255 writes STUFF_BYTE and the low
		/// nibble, and returns how many bytes it used; 0xF4 becomes F3 04. The receiver rebuilds
		/// the value by OR-ing 0xF0.
		/// </summary>
		private int StuffByte(byte[] Frame, int index, byte Data)
		{
			if (Data >= 240)
			{
				Frame[index+0]=STUFF_BYTE;
				Frame[index+1]=(byte)(Data&0x0F);
				return 2;
			}
			else
			{
				Frame[index+0]=Data;
				return 1;
			}
		}

		/// <summary>
		/// Resets the receive indices before transmitting, so no bytes already held in rxbuffer are
		/// taken as part of the reply.
		/// </summary>
		private void SendLastCommand()
		{
			this.hexprint(2,"SendLastCommand",LastFrame);
			rxcount=0;
			rxhead=0;
			TransmittData(LastFrame);
		}
		#endregion

		#region Private Members

		/// <summary>
		/// All framing bytes are 240 or above, the range StuffByte keeps out of frame contents.
		/// </summary>
		private const byte START_BYTE_CMD = 0xF1;  //241
		private const byte START_BYTE_RESP = 0xF4;  //244
		private const byte STOP_BYTE = 0xF2;	//242
		private const byte STUFF_BYTE = 0xF3;  //243
		private byte[] LastFrame = new byte[1];

		/// <summary>
		/// Shared receive buffer: ReceiveData fills it, rxcount holds how many bytes it got, and
		/// rxhead is the next byte ReceiveFrame will scan.
		/// </summary>
		private byte[] rxbuffer = new byte[1000];
		private int rxhead = 0;
		private int rxcount = 0;

		/// <summary>
		/// Function codes sent in the header's first byte; CMD_WORKING and CMD_LOCKED are handled
		/// by ReceiveFrameWS when they start a reply.
		/// </summary>
		private const byte CMD_WORKING = 0x00;
		private const byte CMD_PING = 0x01;
		private const byte CMD_IDENTIFY = 0x02;
		private const byte CMD_PROPERTIES = 0x03;
		private const byte CMD_ANNOUNCE = 0x04;
		private const byte CMD_LOCKED = 0x05;
		private const byte CMD_PROTOCOL = 0x06;

		private int numretries=3;

		#endregion
	}
}
