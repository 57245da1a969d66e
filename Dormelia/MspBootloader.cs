/*
 * Programs and queries a device's serial bootloader through the d2xx driver held in Driver.
 * BSL_Enable(true) drives the TCK and RST pins in bit-bang mode, then sets the port to 9600 baud
 * with even parity; BSL_Enable(false) resets the device and restores normal port settings. Each
 * command passes through BSL_TxRx, which aligns the address and length and builds the header, then
 * BSL_Sync for the handshake, then BSL_ComTxRx for framing, checksum and reply decoding, and
 * BSL_ComRxFrame when the device answers with data. BSL_ProgramDevice parses a hex text image into
 * sections, then mass-erases, switches to 38400 baud, sends the password and writes each section
 * in 200-byte blocks. Every public device command except BSL_ComputeCRC throws NODEVICE while the
 * inherited connected flag is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace Dormelia {
    public class MspBootloader : ttrbase {
        // BSL commands
        const int BAUD_BSL_ENTER = 115200;
        /// <summary>
        /// BSL_Enable sets this rate after the pin sequence, which itself runs at BAUD_BSL_ENTER;
        /// BSL_ChangeBaudRate later moves the link to 38400.
        /// </summary>
        const int BAUD_BSL = 9600;
        /// <summary>
        /// BSL_SYNC and BSL_DATA_FRAME share one value; which one is meant depends only on where
        /// the byte appears (sync handshake or first byte of a frame).
        /// </summary>
        const byte BSL_SYNC = 0x80;
        const byte BSL_DATA_FRAME = 0x80;
        const byte BSL_DATA_ACK = 0x90;
        const byte BSL_DATA_NAK = 0xA0;
        const byte BSL_CMD_FAILED = 0x70;
        const byte BSL_TXPWORD = 0x10;
        const byte BSL_TXBLK = 0x12;
        const byte BSL_RXBLK = 0x14;
        const byte BSL_ERASE = 0x16;
        const byte BSL_MERAS = 0x18;
        const byte BSL_LOADPC = 0x1A;
        const byte BSL_VERSION = 0x1E;
        const byte BSL_ERASCK = 0x1C;
        const byte BSL_BAUD = 0x20;
        /// <summary>
        /// Chunk size for BSL_ReadMemory and BSL_WriteMemory; it stays under the 250-byte limits in
        /// BSL_TxRx and BSL_ComTxRx even after the 4-byte header and up to two alignment bytes are
        /// added.
        /// </summary>
        const ushort BSL_TXRXBLOCK_SIZE = 200;


        /* Data related to programming the device */
        struct ProgramData {
            /// <summary>
            /// Only ever filled from four hex digits, so it stays at or below 0xFFFF, and
            /// BSL_ProgramDevice casts it to ushort.
            /// </summary>
            public UInt32 Address;
            public byte[] Data;
        }


        /// <summary>
        /// Makes up to three attempts: it purges the receive queue so an old byte is not taken as
        /// the answer, sends BSL_SYNC, and returns 1 on BSL_DATA_ACK; any other reply or none waits
        /// 500 ms, and 0 is returned after the third failure. Driver errors are rethrown as
        /// TTR_Exception with ERR_D2XX.
        /// </summary>
        int BSL_Sync() {
            byte[] im_data_out = new byte[1];
            int len;
            int try_num;

            try {
                for ( try_num = 0; try_num < 3; try_num++ ) {
                    Driver.D2xx_Purge(d2xx.FT_PURGE_RX) ;
                    im_data_out[0] = BSL_SYNC;
                    TransmittData(im_data_out, 1);
                    len = ReceiveData(im_data_out);
                    if ( len > 0 ) {
                        if ( im_data_out[0] == BSL_DATA_ACK ) {
                            return 1;
                        }
                    }
                    System.Threading.Thread.Sleep(500);
                }
            } catch (d2xx.D2xx_Exception ex) {
                throw new TTR_Exception("BSL_Sync", TTR_Exception.ERR_D2XX, ex);
            }

            return 0;
        }

        /// <summary>
        /// Reads the whole file into data, looping because Read may return fewer bytes than asked;
        /// a zero or negative read before the end throws EndOfStreamException, and a missing file
        /// throws DirectoryNotFoundException with data left empty.
        /// </summary>
        void ReadFileArray(string filename, ref byte[] data) {
            int   i, len, n;
            FileStream f;

            i = 0;
            data = new byte[0];
            if (File.Exists(filename) == true) {
                using (f = File.OpenRead(filename)) {
                    data = new byte[f.Length];

                    len = data.Length;
                    while (len > 0) {
                        n = f.Read(data, i, len);
                        if (n <= 0) throw new EndOfStreamException(string.Format("End of stream reached with {0} bytes left to read", len));
                        len -= n;
                        i += n;
                    }
                }
            }
            else {
                throw new DirectoryNotFoundException(string.Format("File {0} does not exist", filename));
            }
        }

        /// <summary>
        /// Returns 1 when every character is 0-9, A-F or a-f and 0 at the first other character; an
        /// empty string returns 1.
        /// </summary>
        int ValidateHEX(string data) {
            Char[] data_array = new Char[0];
            int i;

            data_array = data.ToCharArray();

            for ( i = 0; i < data_array.Length; i++ ) {
                if ((( data_array[i] >= '0' ) && ( data_array[i] <= '9' )) || // hex char 0-9
                    (( data_array[i] >= 'A' ) && ( data_array[i] <= 'F' )) || // hex char A-F
                    (( data_array[i] >= 'a' ) && ( data_array[i] <= 'f' )))   // hex char a-f
                {}
                else {
                    return 0;
                }
            }

            return 1;
        }

        void ParseTIText(string filename, ref List<ProgramData> data) {
            byte[] file_data = new byte[0] ;

            ReadFileArray(filename, ref file_data);
            ParseTIText(file_data, ref data);
        }

        void ParseTIText(byte[] file, ref List<ProgramData> data) {
            int i;
            bool Done;
            string tmpStr;
            ASCIIEncoding encoding = new ASCIIEncoding() ;
            int j;
            bool cur_Valid = false;
            ProgramData cur;
            List<byte> buf_data;

            cur = new ProgramData();
            buf_data = new List<byte>();
          
            data.Clear();
            cur.Data = new byte[0];
            buf_data.Clear();
            Done = false;
            for ( i = 0; i < file.Length; i++) {
                if ( file[i] <= ' ' ) {
                    /* Skip over white spaces */
                }
                else {
                    switch ( file[i] ) {
                    case (byte)'q':     /* Stop parsing the file */
                        if ( cur_Valid ) {
                            // Copies the collected bytes into the section, then adds it. Because
                            // ProgramData is a struct, Add stores a copy, and the next '@' gives
                            // cur a fresh Data array.
                            Array.Resize<byte>(ref cur.Data, buf_data.Count);
                            j = 0;
                            foreach ( byte b in buf_data ) {
                                cur.Data[j++] = b;
                            }
                            data.Add(cur);
                            buf_data.Clear();
                        }
                        Done = true;
                        break;

                    case (byte)'@':      /* New section */
                        if ( cur_Valid ) {
                            Array.Resize<byte>(ref cur.Data, buf_data.Count);
                            j = 0;
                            foreach ( byte b in buf_data ) {
                                cur.Data[j++] = b;
                            }
                            data.Add(cur);
                            buf_data.Clear();
                        }

                        // Takes the four characters after '@'; ASCIIEncoding.GetString throws
                        // ArgumentOutOfRangeException when fewer than four bytes remain.
                        tmpStr = encoding.GetString(file, i + 1, 4);
                        if ( ValidateHEX(tmpStr) == 0 )
                            throw new TTR_Exception("ParseTIText: Invalid Address Found", TTR_ERROR.PARAM);
                        cur_Valid = true;
                        cur.Address = Convert.ToUInt16(tmpStr, 16);
                        cur.Data = new byte[0];

                        // Steps past the four address digits; the loop's own increment then moves
                        // past the last one.
                        i += 4;
                        break;

                    default:
                        if (cur_Valid) {
                            // Reads this character and the next as one byte; a pair cut by
                            // whitespace, such as "A ", fails ValidateHEX. The i++ below skips the
                            // second digit.
                            tmpStr = encoding.GetString(file, i, 2);

                            if (ValidateHEX(tmpStr) == 0)
                                throw new TTR_Exception("ParseTIText: Invalid Character Found VH", TTR_ERROR.PARAM);
                            buf_data.Add(Convert.ToByte(tmpStr, 16));
                            i++;
                        }
                        else {
                            throw new TTR_Exception("ParseTIText: Invalid Character Found", TTR_ERROR.PARAM);
                        }
                        break;
                    }

                    if (Done) return ;
                }
            }
        }

        public int BSL_ProgramDevice(string filename) {
            return BSL_ProgramDevice(filename, null, null);
        }

        /// <summary>
        /// Parses the file before the connection is checked, so a bad file throws PARAM even when
        /// no device is connected.
        /// </summary>
        public int BSL_ProgramDevice(string filename, DownloadProgress prog, object ctx) {
            List<ProgramData> program_data = new List<ProgramData>();

            ParseTIText(filename, ref program_data);
            return BSL_ProgramDevice(program_data, prog, ctx);
        }

        public int BSL_ProgramDevice(byte[] file, DownloadProgress prog, object ctx) {
            List<ProgramData> program_data = new List<ProgramData>();

            ParseTIText(file, ref program_data);
            return BSL_ProgramDevice(program_data, prog, ctx);
        }

        /// <summary>
        /// Writes every parsed section and returns the total byte count. The fixed order is mass
        /// erase, then the 38400 baud switch, then the password of 32 bytes of 0xFF, then the
        /// writes. Each section gets offset (bytes already written over the total) and slope (its
        /// share of the total) for DownloadProgress_SO_cb. For sections of 100 and 300 bytes that
        /// is offset 0, slope 0.25, then offset 0.25, slope 0.75.
        /// </summary>
        int BSL_ProgramDevice(List<ProgramData> pl, DownloadProgress prog, object ctx) {
            int size_programmed;
            DownloadProgress_SO_CTX do_ctx = new DownloadProgress_SO_CTX();
            int totalsize;
            byte[] password_all = {
                    0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                    0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                    0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                    0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                    0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                    0xFF, 0xFF
                };

            if (connected == false)
                throw new TTR_Exception("BSL_ProgramDevice: Device not connected", TTR_ERROR.NODEVICE);

            size_programmed = 0;
            do_ctx.ctx = ctx;
            do_ctx.prog = prog;

            BSL_MassErase();
            BSL_ChangeBaudRate();
            BSL_Password(password_all);

            totalsize = 0;
            foreach ( ProgramData pd in pl ) {
                totalsize += pd.Data.Length;
            }

            foreach ( ProgramData pd in pl ) {
                do_ctx.offset = (double) size_programmed / (double)totalsize;
                do_ctx.slope = (double) pd.Data.Length / (double)totalsize;

                // Passes the caller's callback and context inside do_ctx, so
                // DownloadProgress_SO_cb receives this section's fraction along with offset and
                // slope; an abort from the callback surfaces here as ABORTED.
                BSL_WriteMemory((ushort)pd.Address, pd.Data.Length, pd.Data, DownloadProgress_SO_cb, do_ctx);
                size_programmed += pd.Data.Length;
            }

            return size_programmed;
        }


        /* Computes the CRC16 of the application image at 0x4000-0xFFFF.
         * Bytes not present in the file are taken as 0xFF.
         */
        public ushort BSL_ComputeCRC(byte[] file) {
            // The 0xC000-byte buffer covers addresses 0x4000 to 0xFFFF, so the byte at address
            // 0x4002 lands in app_data[2]. No device access is made, so no connection is needed.
            List<ProgramData> program_data = new List<ProgramData>();
            byte[] app_data = new byte[0xC000];
            int index_org;
            
            ParseTIText(file, ref program_data);
            // initial all data with 0xFF
            for (int i=0; i< app_data.Length; i++ ) {
                app_data[i] = 0xFF;
            }
            
            foreach (ProgramData pd in program_data) {
                for ( int j=0; j < pd.Data.Length; j++) {
                    index_org = (int)pd.Address + j;
                    // Bytes outside 0x4000-0xFFFF are silently ignored.
                    if (index_org >= 0x4000 & index_org <=0xFFFF) {
                        app_data[index_org - 0x4000] = pd.Data[j];
                    }
                }
            }
            return SensorDevice.computecrc16(app_data, 0);
        }


        /// <summary>
        /// The BSL_BAUD command is sent at the current rate and must be acknowledged before the
        /// host switches to 38400; the 100 ms pause follows the switch.
        /// </summary>
        public void BSL_ChangeBaudRate() {
            byte[] data_out = new byte[0] ;
            byte[] data_in = new byte[0];
            int ret;

            if (connected == false)
                throw new TTR_Exception("BSL_ChangeBaudRate: Device not connected", TTR_ERROR.NODEVICE);

            // The address and length fields carry BSL_BAUD's arguments here, not a memory range.
            ret = BSL_TxRx(BSL_BAUD, 0x8820, 0x02, data_out , ref data_in);
            if (ret <= 0)
                throw new TTR_Exception("BSL_ChangeBaudRate: TxRx Failed", TTR_ERROR.TXRX);

            try {
                Driver.D2xx_SetBaudRate(38400) ; // Switch baud rate to 38400.
            }
            catch (d2xx.D2xx_Exception ex) {
                throw new TTR_Exception("BSL_ChangeBaudRate", TTR_Exception.ERR_D2XX, ex);
            }

            System.Threading.Thread.Sleep(100);
        }

        public void BSL_MassErase() {
            byte[] data_out = new byte[0];
            byte[] data_in = new byte[0];
            int ret;

            if (connected == false)
                throw new TTR_Exception("BSL_MassErase: Device not connected", TTR_ERROR.NODEVICE);

            // An acknowledgement (1) or a data frame (2) counts as success; NAK (0) and failure
            // (-1) both throw TXRX.
            ret = BSL_TxRx(BSL_MERAS, 0x0000, 0x0000, data_out, ref data_in);
            if ( ret <= 0 )
                throw new TTR_Exception("BSL_MassErase: TxRx Failed", TTR_ERROR.TXRX);
        }

        public void BSL_SegmentErase(ushort address) {
            byte[] data_out = new byte[0];
            byte[] data_in = new byte[0];
            int ret;

            if (connected == false)
                throw new TTR_Exception("BSL_SegmentErase: Device not connected", TTR_ERROR.NODEVICE);

            // 0xA502 goes in the length field; BSL_TxRx skips its 250-byte limit for BSL_ERASE for
            // this reason.
            ret = BSL_TxRx(BSL_ERASE, address, 0xA502, data_out, ref data_in);
            if ( ret <= 0 )
                throw new TTR_Exception("BSL_SegmentErase: TxRx Failed", TTR_ERROR.TXRX);
        }

        /* Address[0,1] ==> Start Address
         * Address[2,3] ==> length
         */
        public int BSL_EraseCheck(ushort address, ushort length) {
            byte[] data_out = new byte[0];
            byte[] data_in = new byte[0];
            int ret;

            if (connected == false)
                throw new TTR_Exception("BSL_EraseCheck: Device not connected", TTR_ERROR.NODEVICE);

            // The length field here is the range size and may exceed 250, so BSL_TxRx skips its
            // block-size limit for BSL_ERASCK.
            ret = BSL_TxRx(BSL_ERASCK, address, length, data_out, ref data_in);
            if ( ret < 0 )
                throw new TTR_Exception("BSL_EraseCheck: TxRx Failed", TTR_ERROR.TXRX);

            // Only a negative result throws: a NAK (0) is returned as 0 and any positive result as
            // 1.
            return (ret == 0) ? 0 : 1;
        }

        public UInt32 BSL_Version() {
            byte[] data_out = new byte[0];
            byte[] data_in = new byte[0];
            int ret;

            if (connected == false)
                throw new TTR_Exception("BSL_Version: Device not connected", TTR_ERROR.NODEVICE);

            // A successful call must return a 16-byte data frame; any other length throws TXRX.
            ret = BSL_TxRx(BSL_VERSION, 0x0000, 0x0000, data_out, ref data_in);
            if (ret <= 0)
                throw new TTR_Exception("BSL_Version: TxRx Failed", TTR_ERROR.TXRX);

            if (data_in.Length != 16)
                throw new TTR_Exception("BSL_Version: Invalid response from Boot Loader", TTR_ERROR.TXRX);

            // Bytes 10 and 11 of the reply form a big-endian word, so bytes 0x01 and 0x60 give
            // 0x0160.
            return (UInt32)data_in[11] | ((UInt32)data_in[10] <<8);
        }


        /// <summary>
        /// Reads NumBytes into a new Data array in blocks of up to 200 bytes. BSL_TxRx widens each
        /// request to an even address and length, so for an odd Address the reply starts one byte
        /// early and data_offs skips it. For example, Address 0x1001 and 5 bytes are sent as
        /// address 0x1000 and length 6, and 5 bytes are copied from offset 1.
        /// </summary>
        public void BSL_ReadMemory(ushort Address, int NumBytes, ref byte[] Data) {
            byte[] data_out = new byte[0];
            byte[] data_in = new byte[0];
            int ret, bytes_remain, data_offs = 0;
            int ind = 0;

            if (this.connected == false)
                throw new TTR_Exception("BSL_ReadMemory: Device not connected", TTR_ERROR.NODEVICE);

            bytes_remain = NumBytes;
            Data = new byte[NumBytes];

            /* Do the work in blocks of BSL_TXRXBLOCK_SIZE. */
            do {
                ret = BSL_TxRx(BSL_RXBLK, Address,  (ushort)( bytes_remain <= BSL_TXRXBLOCK_SIZE ? bytes_remain : BSL_TXRXBLOCK_SIZE ), data_out, ref data_in);
                if (ret <= 0) 
                    throw new TTR_Exception("BSL_ReadMemory: TxRx Failed", TTR_ERROR.TXRX);

                /* Trim off the possibly extra bytes not requested but sent by
                 * the device for it's own reasons.
                 */
                if ( Address % 2 != 0)
                    data_offs = 1;
                else
                    data_offs = 0;

                Array.Copy(data_in, data_offs, Data, ind, (bytes_remain <= BSL_TXRXBLOCK_SIZE) ? bytes_remain : BSL_TXRXBLOCK_SIZE);
                // All three counters step by a full block even on the last partial one;
                // bytes_remain may go negative, which ends the loop.
                Address += BSL_TXRXBLOCK_SIZE;
                bytes_remain -= BSL_TXRXBLOCK_SIZE;
                ind += BSL_TXRXBLOCK_SIZE;
            } while (bytes_remain > 0);

        }

        public void BSL_WriteMemory(ushort Address, int NumBytes, byte[] Data) {
            BSL_WriteMemory(Address, NumBytes, Data, null, null);
        }

        /// <summary>
        /// Writes in blocks of up to 200 bytes copied into the 256-byte block buffer. Address and
        /// NumBytes must be even, so BSL_TxRx never has to pad them. After each block the callback
        /// gets the done fraction, capped at 1, and returning true aborts with ABORTED.
        /// </summary>
        public void BSL_WriteMemory(ushort Address, int NumBytes, byte[] Data, DownloadProgress prog, object ctx) {
            byte[] dataOut = new byte[0];
            byte[] dataIn = new byte[0];
            byte[] block = new byte[256];
            int bytes_remain;
            int data_ind = 0;
            int ret;

            if (this.connected == false)
                throw new TTR_Exception("BSL_WriteMemory: Device not connected", TTR_ERROR.NODEVICE);

            if ( ( Address % 2 ) != 0 ) 
                throw new TTR_Exception("BSL_WriteMemory: Address must be even", TTR_ERROR.PARAM);
            if ( ( NumBytes % 2 ) != 0 ) 
                throw new TTR_Exception("BSL_WriteMemory: NumBytes must be even", TTR_ERROR.PARAM);

            /* Do the work in blocks of BSL_TXRXBLOCK_SIZE. */
            bytes_remain = NumBytes;
            do {
                Array.Copy(Data, data_ind, block, 0, (bytes_remain <= BSL_TXRXBLOCK_SIZE) ? bytes_remain : BSL_TXRXBLOCK_SIZE);
                ret = BSL_TxRx(BSL_TXBLK, Address, (ushort)( bytes_remain <= BSL_TXRXBLOCK_SIZE ? bytes_remain : BSL_TXRXBLOCK_SIZE ), block, ref dataIn);
                if (ret <= 0) 
                    throw new TTR_Exception("BSL_WriteMemory: TxRx Failed", TTR_ERROR.TXRX);

                /* Move along... */
                Address += BSL_TXRXBLOCK_SIZE ;
                bytes_remain -= BSL_TXRXBLOCK_SIZE ;
                data_ind += BSL_TXRXBLOCK_SIZE;

                if (prog != null) {
                    // bytes_remain goes negative after a partial last block, so Math.Min caps the
                    // fraction. For 450 bytes the values are about 0.444, about 0.889, and then
                    // min(1.333, 1) = 1.
                    if (prog(Math.Min((1-(double)bytes_remain/(double)NumBytes),1), ctx)) {
                        throw new TTR_Exception("BSL_WriteMemory: Aborted", TTR_ERROR.ABORTED);
                    }
                }
            } while (bytes_remain > 0);
        }

        /// <summary>
        /// Sends Data as a BSL_TXPWORD payload at address 0 with its length in the length field; a
        /// NAK or failure reply throws TXRX.
        /// </summary>
        public void BSL_Password(byte[] Data) {
            byte[] dataIn = new byte[0];
            int ret;

            if (connected == false) 
                throw new TTR_Exception("BSL_Password: Device not connected", TTR_ERROR.NODEVICE);
            ret = BSL_TxRx(BSL_TXPWORD, 0x0000, (ushort) Data.Length, Data, ref dataIn);
            if (ret <= 0) 
                throw new TTR_Exception("BSL_Password: TxRx Failed", TTR_ERROR.TXRX);
        }


        /* Returns:
         *	>0 for success,
         *      0 for failure, or
         *     <0 for bad address returned.
         * 
         * addr - starting memory address
         * len  - number of bytes
         * blkout - output buffer
         * blkin  - input  buffer
         */
        int BSL_TxRx(byte cmd, ushort addr, ushort len, byte[] blkout, ref byte[] blkin) {
            // A 256-byte work buffer, trimmed below to the 4-byte header plus any payload.
            byte[] d = new byte[256];
            ushort d_len = 0x04;

            // For a write, an odd address is moved down by one with a 0xFF byte placed in front,
            // and an odd length gets a trailing 0xFF. For example, address 0x1001 with 3 bytes
            // becomes address 0x1000 with 4 bytes {0xFF, b0, b1, b2}. The resize acts on the local
            // copy of the reference, so the caller's array is unchanged.
            if ( cmd == BSL_TXBLK ) {
                // BSL requires that TX be at even addresses
                // double that all even Byte TX lengths if
                // the first byte of the transfer is
                // added to the TX buffer
               if ( ( addr % 2 ) != 0 ) { /* Not even */
                  addr -= 1;
                  Array.Resize<byte>(ref blkout, len + 1);
                  Array.Copy(blkout, 0, blkout, 1, len);
                  blkout[0] = 0xFF;
                  len += 1;
               }
               if ( ( len % 2 ) != 0 ) {
                    Array.Resize<byte>(ref blkout, len + 1);
                    blkout[len++] = 0xFF;
               }
            }

            // For a read, only the address and length change: address 0x1001 with length 5 becomes
            // 0x1000 with 6, then stays 6. The caller has to skip the extra leading byte.
            if ( cmd == BSL_RXBLK ) {
                // BSL requires that RX be at even addresses
                // If either length or address must change to make it even,
                // then buffer may not contain correct data at the requested address.
               if ( ( addr % 2 ) != 0 ) { /* Not even */
                   addr -= 1;
                   len  += 1;
               }
               if ( ( len % 2  ) != 0 ) {
                   len += 1;
               }
            }

            // Erase and erase-check put non-size values in the length field (such as 0xA502 or a
            // range size), so only the other commands are held to 250 bytes.
            if (cmd != BSL_ERASE && cmd != BSL_ERASCK) {
                if (len > 250)
                    throw new TTR_Exception("BSL_TxRx: Data block too large", TTR_ERROR.DATASIZE);
            }

            /* Assemble TxRx buffer */
            d[0]  = (byte) (addr & 0xFF);
            // The header is little-endian address then little-endian length; 0x1234 and 200 give
            // 0x34 0x12 0xC8 0x00.
            d[1]  = (byte) ((addr>>8) & 0xFF);
            d[2]  = (byte) (len & 0xFF);
            d[3]  = (byte) ((len>>8) & 0xFF);

            // Only write-block and password carry a payload; all other commands send just the
            // 4-byte header.
            if (cmd == BSL_TXBLK || cmd == BSL_TXPWORD) {
                Array.Copy(blkout, 0, d, 4, len);
                d_len = (ushort)(d_len + len); 
            }
            Array.Resize<byte>(ref d, d_len);

            /* Sync the BSL */
            if (this.BSL_Sync() == 0) 
                throw new TTR_Exception("BSL_TxRx: Unable to sync with Boot Loader", TTR_ERROR.DATASIZE);

            /* Send the packet and get the response */
            return this.BSL_ComTxRx(cmd, d, ref blkin);
        }

        /// <summary>
        /// The checksum XORs little-endian 16-bit words and inverts the result. For the bytes 0x80
        /// 0x10 0x04 0x04, the words 0x1080 and 0x0404 XOR to 0x1484, and the inverted result is
        /// 0xEB7B. An odd length throws DATASIZE.
        /// </summary>
        ushort BSL_CalcChecksum(byte[] data, ushort length) {
            ushort w;
            ushort Checksum = 0;
            int i;

            /* Checksum is computed by XORing the words of the packet together.  Then
             * inverting the result.  Note, the initial XOR is against zero (just
             * initializing condition) and then the last operation is the inversion.
             */
            if ((length % 2) != 0) 
                    throw new TTR_Exception("BSL_CalcChecksum: Checksum data block length must be even", TTR_ERROR.DATASIZE);
            for ( i = 0; i < length; i += 2 ) {
                w = (ushort)(data[i] | (data[i+1] << 8));
                Checksum ^= w;
            }
            return (ushort)(Checksum ^ 0xFFFF);
        }

        /* Returns the following:
         *	0  - BSL indicates packet was not received (or various errors)
         *	1  - BSL received a good packet and does not want to send data (TX should be ok)
         *	2  - BSL received a good packet and send a packet of data
         *	-1 - BSL indicates the operation failed, or sent an unknown response
         */
        int BSL_ComTxRx(byte cmd, byte[] dataOut, ref byte[] dataIn) {
            // The frame is BSL_DATA_FRAME, cmd, length twice, the data, then the checksum low byte
            // and high byte. The 256-byte buffer holds the largest allowed 250-byte payload plus 6
            // bytes.
            byte[] buffer = new byte[256];
            ushort cksum;
            int i; 
            byte[] inch = new byte[1];
            int n; 
            int len_out;

            len_out = dataOut.Length;

            /* The older BSL's would hang if odd byte count was sent, even though the following
             * checksum only considered the first byte of the odd, corrupt frame.
             */
            if ((len_out %2) != 0) {
                Array.Resize(ref dataOut, len_out + 1);
                dataOut[len_out++] = 0xFF;
            }

            if (len_out > 250){
                throw new TTR_Exception("BSL_ComTxRx: Data block too large", TTR_ERROR.DATASIZE);
            }

            /* create the packets to send */
            buffer[0] = BSL_DATA_FRAME;
            buffer[1] = cmd;
            // The length is sent in one byte twice, which the 250 check above keeps in range.
            buffer[2] = (byte)len_out;
            buffer[3] = (byte)len_out;
            Array.Copy(dataOut, 0, buffer, 4, len_out);

            // The checksum covers the 4-byte frame header as well as the data, so its even length
            // depends on len_out having been padded.
            cksum = BSL_CalcChecksum(buffer, (ushort)(len_out + 4));
            buffer[len_out + 4] = (byte)cksum;
            buffer[len_out + 5] = (byte)(cksum >> 8);

            /* send the packet and wait for a response */
            i = 0;
            Purge();
            // Bytes go out one at a time, and sending stops as soon as any byte sits in the
            // receive queue. An early reply from the device therefore cuts the frame short, and so
            // would any stale input left from earlier traffic.
            do {
                TransmittData(buffer[i++]);
                try {
                    n = (int)Driver.D2xx_GetQueueStatus();
                } catch (d2xx.D2xx_Exception ex) {
                    throw new TTR_Exception("BSL_ComTxRx", TTR_Exception.ERR_D2XX, ex);
               } 
            } while (i < (len_out + 6) && n == 0);

            /* initial return variable */
            dataIn = new byte[0];

            /* wait for a response */
            if (ReceiveData(inch) == 0) {
                throw new TTR_Exception("BSL_ComTxRx: Timeout waiting for response from device", TTR_ERROR.TIMEOUT);
            }

            // This maps the reply byte to the documented return codes. An unknown byte falls
            // through to -1 in the same way as BSL_CMD_FAILED.
            switch (inch[0]) {
                case BSL_DATA_ACK:	/* * BSL indicates packet was received */
                    return 1;

                case BSL_DATA_NAK:	/* BSL indicates packet was not received */
                    return 0;

                case BSL_DATA_FRAME:	/* BSL is sending some data */
                    // A frame that fails its header or checksum check returns 0 in the same way as
                    // a NAK; a good one returns 2 with dataIn holding only the payload.
                    return (BSL_ComRxFrame(ref dataIn) == 0) ? 0 : 2;

                case BSL_CMD_FAILED:	/* BSL indicates OP failed (wrong address?) */
                    return -1;
            }
            return -1;
        }

        /// <summary>
        /// Runs after the leading BSL_DATA_FRAME byte has already been read, and reads the other
        /// three header bytes. The header is valid when byte 1 is zero and both length bytes agree.
        /// Then it reads the data plus two checksum bytes and checks them over the whole frame. On
        /// success the payload is moved to the start and the array trimmed to it, returning 1;
        /// otherwise it is set to an empty array and returns 0.
        /// </summary>
        int BSL_ComRxFrame(ref byte[] rxFrame) {
            ushort cksum;
            int dsize, len_remain;
            byte[] tmpRxFrame = new byte[3];

            rxFrame = new byte[256];
            rxFrame[0] = BSL_DATA_FRAME;

            /* get rest of packet header */
            if (ReceiveData(tmpRxFrame, 3) == 0) {
                throw new TTR_Exception("BSL_ComRxFrame: Timeout waiting for response from device", TTR_ERROR.TIMEOUT);
            }
            Array.Copy(tmpRxFrame, 0, rxFrame, 1, 3);
            if ((rxFrame[1] == 0) && (rxFrame[2] == rxFrame[3])) {
                dsize = rxFrame[2];
                len_remain = dsize + 2;
                // A size that makes the rest of the frame longer than 250 bytes throws DATASIZE
                // before any further read.
                if (len_remain > 250){
                    throw new TTR_Exception("BSL_ComRxFrame: Frame too large", TTR_ERROR.DATASIZE);
                } 

                Array.Resize(ref tmpRxFrame, len_remain);              
                if (ReceiveData(tmpRxFrame, len_remain) == 0) {
                    throw new TTR_Exception("BSL_ComRxFrame: Timeout waiting for response from device", TTR_ERROR.TIMEOUT);
                }
                Array.Copy(tmpRxFrame, 0, rxFrame, 4, len_remain);

                // For the 16-byte version reply, 18 bytes are read here and the checksum spans 20.
                // An odd data size makes BSL_CalcChecksum throw.
                cksum = BSL_CalcChecksum(rxFrame, (ushort)(dsize+4));
                if (((rxFrame[dsize+4]   == (byte)cksum) && 
                   (rxFrame[dsize+5] == (byte)(cksum>>8)))) {
                     Array.Copy(rxFrame, 4, rxFrame, 0, dsize);
                    Array.Resize(ref rxFrame, dsize);
                    return 1;
                }
            }

            rxFrame = new byte[0] ;
            return 0;
        }

        /// <summary>
        /// true puts bits 6 and 5 (0x60, the TCK and RST positions used by BSL_SetTCKRST) into
        /// bit-bang output. false uses a 200 ms timeout, returns the pins to input, purges, and
        /// reads whatever arrives into a throwaway buffer. It then sets the timeouts back to 1000
        /// ms.
        /// </summary>
        void EnableBB(bool en) {
            byte[] data = new byte[10000];
            int ret;

            try {
                if (en) {
                    Driver.D2xx_SetBitMode (0x60, 1); /* BBEN|TCK|RST = OUTPUT, BITBANG */
                } else {
                    Driver.D2xx_SetTimeouts(200, 200); /* Set a quick timeout to detect end */
                    Driver.D2xx_SetBitMode (0x00, 0); /* BBEN|TCK|RST = INPUT, MPSSE */
                    Driver.D2xx_Purge(3); /* Clear receive & Transit buffer */
                    ret = ReceiveData(data); /* read junk data from device */
                    Driver.D2xx_SetTimeouts(1000, 1000); /* Set to slow speed again */
                }
            }
            catch (d2xx.D2xx_Exception ex) {
                throw new TTR_Exception("EnableBB", TTR_Exception.ERR_D2XX, ex);
            }
        }

        /// <summary>
        /// Writes a 0 before bit-bang is enabled, then 0x20, then 0x00 after 10 ms, and leaves
        /// bit-bang. In the encoding of BSL_SetTCKRST, 0x20 means RST is 0 and 0x00 means TCK and
        /// RST are both 1.
        /// </summary>
        public void BSL_ResetMSP() {
            byte[] data = new byte[1];
            int num;

            if (connected == false)
                throw new TTR_Exception("BSL_ResetMSP: Device not connected", TTR_ERROR.NODEVICE);

            try {
                /* Pull BBEN Low */
                data[0] = 0;
                num = Driver.D2xx_Write(data, 1);
                if (num != 1)
                    throw new TTR_Exception("BSL_ResetMSP: Did not send all specified data", TTR_ERROR.DATACNT);
                System.Threading.Thread.Sleep(10);
                EnableBB(true);

                /* Pull RST Low */
                data[0] = 0x20;
                num = Driver.D2xx_Write(data, 1);
                if (num != 1)
                    throw new TTR_Exception("BSL_ResetMSP: Did not send all specified data", TTR_ERROR.DATACNT);
                System.Threading.Thread.Sleep(10);

                /* Wiggle the TDI line */
                data[0] = 0x00;
                num = Driver.D2xx_Write(data, 1);
                if (num != 1)
                    throw new TTR_Exception("BSL_ResetMSP: Did not send all specified data", TTR_ERROR.DATACNT);

                EnableBB(false);
            } catch (d2xx.D2xx_Exception ex) {
                throw new TTR_Exception("BSL_Enable", TTR_Exception.ERR_D2XX, ex);
            }
        }

        /// <summary>
        /// Each line's bit is set when that line is requested as 0: tck 0 sets 0x40 and rst 0 sets
        /// 0x20. So (1,1) writes 0x00 and (0,0) writes 0x60.
        /// </summary>
        void BSL_SetTCKRST(int tck, int rst) {
            int num;
            byte[] data = new byte[1];

            try {
                /* BBEN is High (1); TCK = 0 is bit 6; RST is bit 5 */
                data[0] = (byte) ( (tck == 0 ? 0x40 : 0x00) | (rst == 0 ? 0x20 : 0x00) );
                num = Driver.D2xx_Write(data, 1);
                if (num != 1)
                    throw new TTR_Exception("BSL_Enable: Did not send all specified data", TTR_ERROR.DATACNT);
            } catch (d2xx.D2xx_Exception ex) {
                throw new TTR_Exception("BSL_Enable", TTR_Exception.ERR_D2XX, ex);
            }
        }

        /// <summary>
        /// Enabling writes the pin states at BAUD_BSL_ENTER: both lines high, then RST low, then
        /// TCK low-high-low while RST stays low, then RST high with TCK low, then TCK high, 10 ms
        /// apart. After that the port switches to BAUD_BSL with even parity, bit-bang is left, and
        /// a 500 ms wait follows before the first command. Disabling resets the device and returns
        /// to BAUD_TTR with no parity.
        /// </summary>
        public void BSL_Enable(bool enable) {
            if (connected == false)
                throw new TTR_Exception("BSL_Enable: Device not connected", TTR_ERROR.NODEVICE) ;

            try {
                if (enable) {
                    Driver.D2xx_Purge(3); /* Clear receive & Transit buffer */
                    Driver.D2xx_SetBaudRate(BAUD_BSL_ENTER); /* Change to BAUD_BSL_ENTER. */
                    System.Threading.Thread.Sleep(10);
                    
                    /* Set initial pin state.
                     * TCK = 1 (bit6)
                     * RST = 1 (bit5)
                     */
                    BSL_SetTCKRST(1, 1);
                    System.Threading.Thread.Sleep(10);
                    
                    EnableBB(true);
                    System.Threading.Thread.Sleep(10);
                    BSL_SetTCKRST(1, 0);   /* RST = 0 */
                    System.Threading.Thread.Sleep(10);
                    BSL_SetTCKRST(0, 0);   /* TCK = RST = 0 */
                    System.Threading.Thread.Sleep(10);
                    BSL_SetTCKRST(1, 0);   /* TCK = 1, RST = 0 */
                    System.Threading.Thread.Sleep(10);
                    BSL_SetTCKRST(0, 0);   /* TCK = RST = 0 */
                    System.Threading.Thread.Sleep(10);
                    BSL_SetTCKRST(0, 1);   /* TCK = 0, RST = 1 */
                    System.Threading.Thread.Sleep(10);
                    BSL_SetTCKRST(1, 1);   /* TCK = RST = 1 */
                    System.Threading.Thread.Sleep(10);
                    System.Threading.Thread.Sleep(20);
                    
                    Driver.D2xx_SetBaudRate(BAUD_BSL); /* Change baudrate to 9600 */
                    // Even parity is selected for bootloader traffic, and the else branch sets no
                    // parity to go back to normal operation.
                    Driver.D2xx_SetDataCharacteristics(8, 1, d2xx.FT_PARITY_EVEN); /* Set 8 data bits */
                    EnableBB(false);
                    System.Threading.Thread.Sleep(500);
                } else {
                    // BSL_ResetMSP already leaves bit-bang and throws NODEVICE itself; the
                    // EnableBB(false) and purge below run again on the new port settings.
                    BSL_ResetMSP();
                    Driver.D2xx_SetBaudRate(BAUD_TTR); /* Change to 125000 */
                    Driver.D2xx_SetDataCharacteristics(8, 1, d2xx.FT_PARITY_NONE); /* Set 8 data bits */
                    EnableBB(false);
                    Driver.D2xx_Purge(3); /* Clear receive & Transit buffer */
                }
            } catch (d2xx.D2xx_Exception ex) {
                throw new TTR_Exception("BSL_Enable", TTR_Exception.ERR_D2XX, ex);
            }
        }
    }
}
