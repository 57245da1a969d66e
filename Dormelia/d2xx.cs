/*
 * Wraps the FTD2XX native library for one USB serial device: a d2xx instance holds one native
 * handle and a connected flag, both set by a D2xx_Connect overload and cleared by D2xx_Disconnect.
 * Nearly every public method first checks the connected flag, then passes the stored handle to its
 * native call, and turns any nonzero status into a D2xx_Exception that carries that status. Device
 * listing is the exception: D2xx_GetDeviceList works without an open handle. Text from the device
 * comes back in fixed byte buffers and is cut at the first zero byte before ASCII decoding. EEPROM
 * contents move as 64 sixteen-bit words, packed low byte first into 128-byte arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

/// <summary>
/// Holds at most one open device per instance; open another d2xx object to work with a second
/// device at the same time.
/// </summary>
public class d2xx {
    /// <summary>
    /// Flag values passed to FT_OpenEx to choose how its key string is matched; only the
    /// serial-number flag is used in this class.
    /// </summary>
    public const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
    public const uint FT_OPEN_BY_DESCRIPTION = 2;
    public const uint FT_OPEN_BY_LOCATION = 4;

    /// <summary>
    /// Byte codes accepted by D2xx_SetDataCharacteristics for its StopBits and Parity arguments.
    /// </summary>
    public const byte FT_STOP_BITS_1 = 0;
    public const byte FT_STOP_BITS_1_5 = 1;
    public const byte FT_STOP_BITS_2 = 2;

    public const byte FT_PARITY_NONE = 0;
    public const byte FT_PARITY_ODD = 1;
    public const byte FT_PARITY_EVEN = 2;
    public const byte FT_PARITY_MARK = 3;
    public const byte FT_PARITY_SPACE = 4;

    /// <summary>
    /// Flow-control modes for D2xx_SetFlowControl; they are 16-bit values, matching the Int16
    /// parameter of the native import.
    /// </summary>
    public const Int16 FT_FLOW_NONE = 0x0000;
    public const Int16 FT_FLOW_RTS_CTS = 0x0100;
    public const Int16 FT_FLOW_DTR_DSR = 0x0200;
    public const Int16 FT_FLOW_XON_XOFF = 0x0400;

    /// <summary>
    /// Masks for D2xx_Purge; they can be ORed, so 3 selects both receive and transmit.
    /// </summary>
    public const uint FT_PURGE_RX = 1;
    public const uint FT_PURGE_TX = 2;

    /// <summary>
    /// One row filled by D2xx_GetDeviceList; Index is the position used by D2xx_Connect(int), and
    /// Handle is the raw value reported by the library, narrowed to uint.
    /// </summary>
    public struct D2xx_DeviceList {
        public uint Flags;
        public uint Type;
        public uint ID;
        public uint LocID;
        public String Description;
        public String SerialNumber;
        public uint Handle;
        public uint Index;
    }

    /// <summary>
    /// The native imports below all return a status word where 0 means success; the wrappers treat
    /// any other value as an error code.
    /// </summary>
    [DllImport("FTD2XX.dll", EntryPoint = "FT_CreateDeviceInfoList")]
    static extern uint FT_CreateDeviceInfoList(
        ref uint NumDevs
        );

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetDeviceInfoDetail")]

    static extern uint FT_GetDeviceInfoDetail(
        uint Index, ref uint Flags, ref uint Type, ref uint ID,
        ref uint LocID, byte[] SerialNumber, byte[] Description,
        ref uint Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_OpenEx")]
    static extern uint FT_OpenEx(
        [MarshalAs(UnmanagedType.LPStr)] string key,
        uint Flags, ref System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_Open")]
    static extern uint FT_Open(
        int Index, ref System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_Close")]
    static extern uint FT_Close(
        System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_Write")]
     static extern uint FT_Write(
            System.IntPtr Handle,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Buffer,
            int BufferSize,
            ref int BytesWritten);

     [DllImport("FTD2XX.dll", EntryPoint = "FT_Read")]
     static extern uint FT_Read(
         System.IntPtr Handle,
         [MarshalAs(UnmanagedType.LPArray)] byte[] Buffer,
         int BufferSize,
         ref int lpBytesReturned);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetBaudRate")]
     static extern uint FT_SetBaudRate(
          System.IntPtr Handle,
          uint BaudRate);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetDataCharacteristics")]
     static extern uint FT_SetDataCharacteristics(
          System.IntPtr Handle,
          byte WordLength,
          byte StopBits,
          byte Parity);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetFlowControl")]
     static extern uint FT_SetFlowControl(
          System.IntPtr Handle,
          Int16 FlowControl,
          byte XonChar,
          byte XoffChar);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_ResetDevice")]
     static extern uint FT_ResetDevice(
         System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetDtr")]
     static extern uint FT_SetDtr(
          System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_ClrDtr")]
     static extern uint FT_ClrDtr(
          System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetRts")]
     static extern uint FT_SetRts(
          System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_ClrRts")]
     static extern uint FT_ClrRts(
          System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetModemStatus")]
     static extern uint FT_GetModemStatus(
          System.IntPtr Handle,
          ref uint ModemStatus);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetChars")]
     static extern uint FT_SetChars(
       System.IntPtr Handle,
       byte EventChar,
       byte EventCharEnabled,
       byte ErrorChar,
       byte ErrorCharEnabled);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_Purge")]
     static extern uint FT_Purge(
      System.IntPtr Handle,
      uint Mask);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetTimeouts")]
    static extern uint FT_SetTimeouts(
        System.IntPtr Handle,
        uint ReadTimeout,
        uint WriteTimeout);
        
    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetLatencyTimer")]
    static extern uint FT_SetLatencyTimer(
        System.IntPtr Handle,
        byte Latency);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetLatencyTimer")]
    static extern uint FT_GetLatencyTimer(
        System.IntPtr Handle,
        ref byte Latency);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetBitMode")]
     static extern uint FT_SetBitMode(
       System.IntPtr Handle,
       byte Mask,
       byte Mode);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetBitMode")]
     static extern uint FT_GetBitMode(
       System.IntPtr Handle,
       ref byte Mode);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_SetUSBParameters")]
     static extern uint FT_SetUSBParameters(
       System.IntPtr Handle,
       uint InTransferSize,
       uint OutTransferSize);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetQueueStatus")]
     static extern uint FT_GetQueueStatus(
      System.IntPtr Handle,
      ref uint RxBytes);

     /// <summary>
     /// The last argument is always passed as 0 by D2xx_GetDeviceInfo.
     /// </summary>
     [DllImport("FTD2XX.dll", EntryPoint = "FT_GetDeviceInfo")]
     static extern uint FT_GetDeviceInfo(
         System.IntPtr Handle,
         ref uint Type,
         ref uint ID,
         [MarshalAs(UnmanagedType.LPArray)] byte[] SerialNumber,
         [MarshalAs(UnmanagedType.LPArray)] byte[] Description,
         int Dummy);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetStatus")]
     static extern uint FT_GetStatus(
      System.IntPtr Handle,
      ref uint RxBytes,
      ref uint TxBytes,
      ref uint EventDWord);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetDriverVersion")]
     static extern uint FT_GetDriverVersion(
      System.IntPtr Handle,
      ref uint DriverVersion);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_GetLibraryVersion")]
     static extern uint FT_GetLibraryVersion(
      System.IntPtr Handle,
      ref uint DllVersion);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_ReadEE")]
    static extern uint FT_ReadEE(
      System.IntPtr Handle,
      uint Offset,
      ref ushort Value);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_WriteEE")]
    static extern uint FT_WriteEE(
      System.IntPtr Handle,
      uint Offset,
      ushort Value);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_EraseEE")]
    static extern uint FT_EraseEE(
      System.IntPtr Handle);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_EE_UASize")]
     static extern uint FT_EE_UASize(
      System.IntPtr Handle,
      ref uint Size);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_EE_UAWrite")]
     static extern uint FT_EE_UAWrite(
      System.IntPtr Handle,
      [MarshalAs(UnmanagedType.LPArray)] byte[] Data,
      int DataLen);

    [DllImport("FTD2XX.dll", EntryPoint = "FT_EE_UARead")]
     static extern uint FT_EE_UARead(
      System.IntPtr Handle,
      [MarshalAs(UnmanagedType.LPArray)] byte[] Data,
      int DataLen,
      ref uint BytesRead);

    /// <summary>
    /// Carries a native status or a local error, plus an optional extra object that ToString
    /// appends on its own line.
    /// </summary>
    public class D2xx_Exception : Exception {
        object extraInfo;
        int errcode;
        public int ErrorCode {
            get { return errcode; }
        }

        /// <summary>
        /// Position in this table equals the status code, so index 0 is success and the last entry,
        /// 18, is the catch-all used by ToString for out-of-range codes.
        /// </summary>
        string[] errors = new string[] {
            "FT_OK",
            "FT_INVALID_HANDLE",
            "FT_DEVICE_NOT_FOUND",
            "FT_DEVICE_NOT_OPENED",
            "FT_IO_ERROR",
            "FT_INSUFFICIENT_RESOURCES",
            "FT_INVALID_PARAMETER",
            "FT_INVALID_BAUD_RATE",
            "FT_DEVICE_NOT_OPENED_FOR_ERASE",
            "FT_DEVICE_NOT_OPENED_FOR_WRITE",
            "FT_FAILED_TO_WRITE_DEVICE",
            "FT_EEPROM_READ_FAILED",
            "FT_EEPROM_WRITE_FAILED",
            "FT_EEPROM_ERASE_FAILED",
            "FT_EEPROM_NOT_PRESENT",
            "FT_EEPROM_NOT_PROGRAMMED",
            "FT_INVALID_ARGS",
            "FT_NOT_SUPPORTED",
            "FT_OTHER_ERROR" };

        /// <summary>
        /// Takes the uint status straight from a native call and stores it as int for ErrorCode.
        /// </summary>
        public D2xx_Exception(string message, uint code)
            : base(message) {
            extraInfo = null;
            errcode = (int)code;
        }

        public D2xx_Exception(string message, int code)
            : base(message) {
            extraInfo = null;
            errcode = code;
        }

        public D2xx_Exception(string message, int code, object extra)
            : base(message) {
            extraInfo = extra;
            errcode = code;
        }

        /// <summary>
        /// Builds "D2xx_Exception: code : name : message". The printed number is the raw code, but
        /// the table lookup is clamped, so code 25 or -1 prints its own number followed by the name
        /// at index 18.
        /// </summary>
        public override string ToString() {
            int ecode = errcode;
            string mystring = "D2xx_Exception: " + errcode.ToString() + " : ";
            if (ecode < 0) ecode = 18;
            if (ecode > 18) ecode = 18;
            mystring = mystring + errors[ecode] + " : " + base.Message;
            if (extraInfo != null)
                mystring = mystring + "\n" + extraInfo.ToString();
            return mystring;
        }
    }

    /// <summary>
    /// Guards every handle-based wrapper; becomes true only after a successful open and false only
    /// after a successful close.
    /// </summary>
    bool connected = false;
    IntPtr handle;

    public bool D2xx_IsConnected() {
        return connected;
    }

    /// <summary>
    /// Reads type, ID, serial number and description of the open device; both strings come back
    /// through 100-byte buffers.
    /// </summary>
    public void D2xx_GetDeviceInfo(
        ref uint Type,
        ref uint ID,
        ref String SerialNumber,
        ref String Description) {
        uint status = 0;
        byte[] pSN = new byte[100];
        byte[] pDesc = new byte[100];
        int length;
        System.Text.ASCIIEncoding enc =
          new System.Text.ASCIIEncoding();

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetDeviceInfo(
          handle, ref Type, ref ID, pSN, pDesc, 0);
        if (status != 0)
            throw new D2xx_Exception("FT_GetQueueStatus", status);

        // Counts bytes up to the first zero, or the whole buffer if none, so a 100-byte buffer
        // holding "AB" then a zero yields length 2 and the string "AB".
        length = 0;
        foreach (byte b in pSN) {
            if (b != 0)
                length++;
            else
                break;
        }
        SerialNumber = enc.GetString(pSN, 0, length);
        length = 0;
        foreach (byte b in pDesc) {
            if (b != 0)
                length++;
            else
                break;
        }
        Description = enc.GetString(pDesc, 0, length);
    }

    /// <summary>
    /// Returns the receive and transmit queue counts and the event word in one call through the ref
    /// arguments.
    /// </summary>
    public void D2xx_GetStatus(
        ref uint RxBytes,
        ref uint TxBytes,
        ref uint EventDWord) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetStatus(handle, ref RxBytes, ref TxBytes, ref EventDWord);
        if (status != 0)
            throw new D2xx_Exception("D2xx_GetStatus", status);
    }

    /// <summary>
    /// Unpacks a version word with one byte per field; for example 0x00020812 gives major 2, minor
    /// 8, build 0x12 (18), and the top byte is ignored. The raw word is also written to the console
    /// in hexadecimal.
    /// </summary>
    public void D2xx_GetDriverVersion(
        ref int VersionMajor,
        ref int VersionMinor,
        ref int VersionBuild) {
        uint status;
        uint ver = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetDriverVersion(handle, ref ver);
        if (status != 0)
            throw new D2xx_Exception("D2xx_GetDriverVersion", status);
        Console.WriteLine("Driver = {0:X8}", ver);
        VersionMajor = (int)(ver >> 16) & 0xFF;
        VersionMinor = (int)(ver >> 8) & 0xFF;
        VersionBuild = (int)(ver & 0xFF);
    }

    /// <summary>
    /// Same byte unpacking as D2xx_GetDriverVersion, applied to the library version and echoed to
    /// the console with a "Dll" label.
    /// </summary>
    public void D2xx_GetDllVersion(
        ref int VersionMajor,
        ref int VersionMinor,
        ref int VersionBuild) {
        uint status;
        uint ver = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetLibraryVersion(handle, ref ver);
        if (status != 0)
            throw new D2xx_Exception("D2xx_GetDllVersion", status);
        Console.WriteLine("Dll = {0:X8}", ver);
        VersionMajor = (int)(ver >> 16) & 0xFF;
        VersionMinor = (int)(ver >> 8) & 0xFF;
        VersionBuild = (int)(ver & 0xFF);
    }

    /// <summary>
    /// Returns the size, in bytes as reported by the library, of the EEPROM user area; converting
    /// to int assumes the value fits.
    /// </summary>
    public int D2xx_EE_UASize() {
        uint status;
        uint size = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_EE_UASize(handle, ref size);
        if (status != 0)
            throw new D2xx_Exception("D2xx_EE_UASize", status);
        return (int)size;
    }

    /// <summary>
    /// Writes the whole array; Data.Length is sent as the byte count, so a null array throws before
    /// the native call.
    /// </summary>
    public void D2xx_EE_UAWrite(byte[] Data) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_EE_UAWrite(handle, Data, Data.Length);
        if (status != 0)
            throw new D2xx_Exception("D2xx_EE_UAWrite", status);
    }

    /// <summary>
    /// Reads into a 128-byte buffer and then resizes the array to the count the library reports, so
    /// the caller gets exactly the bytes returned.
    /// </summary>
    public byte[] D2xx_EE_UARead() {
        uint status = 0;
        byte[] Data = new byte[128];
        uint n = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_EE_UARead(handle, Data, Data.Length, ref n);
        if (status != 0)
            throw new D2xx_Exception("D2xx_EE_UAWrite", status);
        Array.Resize(ref Data, (int)n);
        return Data;
    }

    /// <summary>
    /// Reads EEPROM words 0 to 63 one native call at a time; any failing word aborts with an
    /// exception and no partial array is returned.
    /// </summary>
    public byte[] D2xx_ReadEE() {
        byte[] Data = new byte[128];
        ushort myShort;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        for (int i = 0; i < 128; i++)
            Data[i] = (byte)i;
        for (int i = 0; i < 64; i++)
        {
            myShort = D2xx_ReadEE((uint)i);
            // Stores each word low byte first: word 0x1234 at address 3 lands as Data[6] = 0x34
            // and Data[7] = 0x12.
            Data[i * 2] = (byte)(myShort & 0x00FF);
            Data[i * 2 + 1] = (byte)((myShort >> 8) & 0x00FF);
        }
        return Data;
    }
    /// <summary>
    /// Reads one 16-bit word; address counts words, not bytes.
    /// </summary>
    public UInt16 D2xx_ReadEE(uint address) {
        uint status = 0;
        UInt16 myShort = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_ReadEE(handle, address, ref myShort);
        if (status != 0)
            throw new D2xx_Exception("FT_ReadEE", status);

        return myShort;
    }

    /// <summary>
    /// Inverse of D2xx_ReadEE(): packs data[2i] as low byte and data[2i+1] as high byte into word i
    /// for i = 0 to 63. The array needs at least 128 bytes or the loop throws
    /// IndexOutOfRangeException, possibly after earlier words were already written.
    /// </summary>
    public void D2xx_WriteEE(byte[] data) {
        UInt16 myShort;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        for (int i = 0; i < 64; i++)
        {
            myShort = data[i * 2];
            myShort |= (UInt16)(data[i * 2 + 1] << 8);
            D2xx_WriteEE((uint)i, myShort);
        }
    }

    /// <summary>
    /// Writes one 16-bit word at a word address; the byte-array overload calls this once per word
    /// in ascending order.
    /// </summary>
    public void D2xx_WriteEE(uint address, UInt16 data) {
        uint status = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_WriteEE(handle, address, data);
        if (status != 0)
            throw new D2xx_Exception("D2xx_WriteEE", status);
    }

    /// <summary>
    /// Erases the EEPROM through a single native call; a nonzero status becomes an exception.
    /// </summary>
    public void D2xx_EraseEE() {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);

        status = FT_EraseEE(handle);
        if (status != 0)
            throw new D2xx_Exception("D2xx_EraseEE", status);
    }

    /// <summary>
    /// Returns only the number of bytes waiting in the receive queue; use D2xx_GetStatus to get the
    /// transmit count and event word as well.
    /// </summary>
    public uint D2xx_GetQueueStatus() {
        uint status = 0;
        uint rx = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetQueueStatus(handle, ref rx);
        if (status != 0)
            throw new D2xx_Exception("FT_GetQueueStatus", status);

        return rx;
    }
    
    public byte D2xx_GetBitMode() {
        uint status = 0;
        byte mode = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetBitMode(handle, ref mode);
        if (status != 0)
            throw new D2xx_Exception("FT_GetBitMode", status);

        return mode;
    }
    
    public byte D2xx_GetLatencyTimer() {
        uint status = 0;
        byte mode = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetLatencyTimer(handle, ref mode);
        if (status != 0)
            throw new D2xx_Exception("FT_GetLatencyTimer", status);

        return mode;
    }

    /// <summary>
    /// Pass FT_PURGE_RX, FT_PURGE_TX or both ORed together as the mask.
    /// </summary>
    public void D2xx_Purge(uint Mask) {
        uint status = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_Purge(handle, Mask);
        if (status != 0)
            throw new D2xx_Exception("FT_Purge", status);
    }

    /// <summary>
    /// Returns the modem status bits as a raw word without decoding them.
    /// </summary>
    public uint D2xx_GetModemStatus() {
        uint status = 0;
        uint mask = 0;

        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_GetModemStatus(handle, ref mask);
        if (status != 0)
            throw new D2xx_Exception("FT_GetModemStatus", status);

        return mask;
    }

    public void D2xx_ClrDtr() {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_ClrDtr(handle);
        if (status != 0) 
            throw new D2xx_Exception("FT_ClrDtr", status);
    }

    public void D2xx_SetRts() {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetRts(handle);
        if (status != 0) 
            throw new D2xx_Exception("FT_SetRts", status);
    }

    public void D2xx_ClrRts() {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_ClrRts(handle);
        if (status != 0) 
            throw new D2xx_Exception("FT_ClrRts", status);
    }

    public void D2xx_SetDtr() {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetDtr(handle);
        if (status != 0) 
            throw new D2xx_Exception("FT_SetDtr", status);
    }

    public void D2xx_ResetDevice() {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_ResetDevice(handle);
        if (status != 0) 
            throw new D2xx_Exception("FT_ResetDevice", status);
    }

    /// <summary>
    /// Mask and Mode go to the native call unchanged; D2xx_GetBitMode reads back a single mode
    /// byte.
    /// </summary>
    public void D2xx_SetBitMode(byte Mask, byte Mode) {
		uint status = 0;
		if (!connected) throw new D2xx_Exception("Not connected to device", 0);
		status = FT_SetBitMode(handle, Mask, Mode);
		if (status != 0) 
			throw new D2xx_Exception("FT_SetBitMode", status);
	}
    
    public void D2xx_SetUSBParameters(uint InTransferSize, uint OutTransferSize) {
		uint status = 0;
		if (!connected) throw new D2xx_Exception("Not connected to device", 0);
		status = FT_SetUSBParameters(handle, InTransferSize, OutTransferSize);
		if (status != 0) 
			throw new D2xx_Exception("FT_SetUSBParameters", status);
	}
	
    public void D2xx_SetLatencyTimer(byte Latency) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetLatencyTimer(handle, Latency);
        if (status != 0) 
            throw new D2xx_Exception("FT_SetLatencyTimer", status);
    }
    
    /// <summary>
    /// Both timeouts go to the native call unchanged; they affect later D2xx_Read and D2xx_Write
    /// calls on this handle.
    /// </summary>
    public void D2xx_SetTimeouts(uint ReadTimeout, uint WriteTimeout) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetTimeouts(handle, ReadTimeout, WriteTimeout);
        if (status != 0) 
            throw new D2xx_Exception("FT_SetTimeouts", status);
    }

    public void D2xx_SetChars(
      byte EventChar,
      byte EventCharEnabled,
      byte ErrorChar,
      byte ErrorCharEnabled) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetChars(handle, EventChar,
          EventCharEnabled, ErrorChar, ErrorCharEnabled);
        if (status != 0) throw new D2xx_Exception("FT_SetChars", status);
    }

    /// <summary>
    /// FlowControl should be one of the FT_FLOW_ constants; the Xon and Xoff bytes are passed along
    /// for the native call to use.
    /// </summary>
    public void D2xx_SetFlowControl(
      Int16 FlowControl,
      byte XonChar,
      byte XoffChar) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetFlowControl(handle, FlowControl, XonChar, XoffChar);
        if (status != 0) 
            throw new D2xx_Exception("FT_SetFlowControl", status);
    }

    /// <summary>
    /// StopBits and Parity take the FT_STOP_BITS_ and FT_PARITY_ constants; NumBits is the word
    /// length in bits.
    /// </summary>
    public void D2xx_SetDataCharacteristics(
      byte NumBits,
      byte StopBits,
      byte Parity) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetDataCharacteristics(handle, NumBits, StopBits, Parity);
        if (status != 0) throw 
            new D2xx_Exception("FT_SetDataCharacteristics", status);
    }

    public void D2xx_SetBaudRate(uint BaudRate) {
        uint status = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_SetBaudRate(handle, BaudRate);
        if (status != 0) 
            throw new D2xx_Exception("FT_SetBaudRate", status);
    }

    /// <summary>
    /// Returns the byte count the library reports as written, which the caller should compare with
    /// count; count must not exceed Buffer.Length.
    /// </summary>
    public int D2xx_Write(byte[] Buffer, int count) {
        uint status = 0;
        int bytesWritten = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_Write(handle, Buffer, count, ref bytesWritten);
        if (status != 0) 
            throw new D2xx_Exception("FT_Write", status);

        return bytesWritten;
    }

    /// <summary>
    /// Returns how many bytes were actually placed in Buffer, which may be fewer than count, for
    /// example when a read timeout expires first.
    /// </summary>
    public int D2xx_Read(byte[] Buffer, int count) {
        uint status = 0;
        int bytesReturned = 0;
        if (!connected) throw new D2xx_Exception("Not connected to device", 0);
        status = FT_Read(handle, Buffer, count, ref bytesReturned);
        if (status != 0) throw new D2xx_Exception("FT_Read", status);

        return bytesReturned;
    }

    /// <summary>
    /// Asks for as many bytes as the buffer can hold.
    /// </summary>
    public int D2xx_Read(byte[] Buffer) {
        return D2xx_Read(Buffer, Buffer.Length);
    }

    /// <summary>
    /// Does nothing when not connected. If FT_Close fails, the exception leaves connected true, so
    /// the handle is still treated as open.
    /// </summary>
    public void D2xx_Disconnect() {
        uint status = 0;

        if (connected) {
            status = FT_Close(handle);
            if (status != 0) 
                throw new D2xx_Exception("FT_Close", status);
            connected = false;
        }
    }

    /// <summary>
    /// Opens the first device, index 0.
    /// </summary>
    public void D2xx_Connect() {
        D2xx_Connect(0);
    }

    /// <summary>
    /// Opens by list position; an open is skipped entirely if this instance is already connected,
    /// even to a different device.
    /// </summary>
    public void D2xx_Connect(int index) {
        uint status = 0;

        if (!connected) {
            status = FT_Open(index, ref handle);
            if (status != 0) 
                throw new D2xx_Exception("FT_Open", status);
            // Set only after a successful open, so a failed open leaves the instance disconnected
            // and the handle unused.
            connected = true;
        }
    }

    /// <summary>
    /// Opens the device whose serial number equals the given string, using
    /// FT_OPEN_BY_SERIAL_NUMBER; like the index overload, it does nothing when already connected.
    /// </summary>
    public void D2xx_Connect(string SerialNumber) {
        uint status = 0;

        if (!connected) {
            status = FT_OpenEx(SerialNumber, FT_OPEN_BY_SERIAL_NUMBER, ref handle);
            if (status != 0) 
                throw new D2xx_Exception("FT_OpenEx", status);
            connected = true;
        }
    }

    /// <summary>
    /// Appends one entry per device to the caller's list without clearing it first, and returns the
    /// device count. It never checks or changes the connected flag, so it can run before any
    /// D2xx_Connect.
    /// </summary>
    public int D2xx_GetDeviceList(
        ref List<D2xx_DeviceList> devices) {
        uint status = 0;
        uint numDevices = 0;

        uint Flags = 0;
        uint Type = 0;
        uint ID = 0;
        uint LocID = 0;

        byte[] pDesc;
        byte[] pSN;
        uint hdl = 0;

        int length = 0;
        uint i;

        D2xx_DeviceList newDevice = new D2xx_DeviceList();

        System.Text.ASCIIEncoding enc =
          new System.Text.ASCIIEncoding();

        // Both 64-byte buffers are reused for every device, so each string read is bounded by 64
        // bytes.
        pSN = new byte[64];
        pDesc = new byte[64];

        pSN.Initialize();
        pDesc.Initialize();

        // get number of connected serial devices
        status = FT_CreateDeviceInfoList(ref numDevices);
        if (status != 0)
            throw new D2xx_Exception("FT_CreateDeviceInfoList", status);
        // Indexes run from 0 to numDevices - 1; a failure on any index throws, leaving earlier
        // entries already added to the list.
        for (i = 0; i < numDevices; i++) {
            // get device info
            status = FT_GetDeviceInfoDetail(
              i, ref Flags, ref Type, ref ID, ref LocID,
              pSN, pDesc, ref hdl);
            if (status != 0)
                throw new D2xx_Exception("FT_GetDeviceInfoDetail", status);

            // The same struct variable is refilled on each pass; because it is a value type,
            // devices.Add stores a copy, so earlier entries are not overwritten.
            newDevice.Flags = Flags;
            newDevice.Type = Type;
            newDevice.ID = ID;
            newDevice.LocID = LocID;
            newDevice.Handle = hdl;
            newDevice.Index = i;

            // Same first-zero cut as in D2xx_GetDeviceInfo, applied here to the 64-byte buffers.
            length = 0;
            foreach (byte b in pSN)
                if (b != 0) length++;
                else break;
            newDevice.SerialNumber = enc.GetString(pSN, 0, length);

            length = 0;
            foreach (byte b in pDesc)
                if (b != 0) length++;
                else break;
            newDevice.Description = enc.GetString(pDesc, 0, length);

            devices.Add(newDevice);

        }
        // Returns the count reported by FT_CreateDeviceInfoList, which matches the number of
        // entries added by this call, not the list's total length.
        return (int)numDevices;
    }
}
