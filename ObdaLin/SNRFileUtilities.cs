using System;
using System.IO;

namespace ObdaLin
{
    /// <summary>
    /// Device types named in an .snr header.
    /// </summary>
    public enum DeviceType : uint
    {
        GP1 = 1
    }

    /// <summary>
    /// File types named in an .snr header. 1 is the legacy epoch file (GP1Legacy) and 4 the GPx
    /// stream file, so the GP1 epoch document takes another number.
    /// </summary>
    public enum DormeliaFileType : uint
    {
        GP1EpochData = 2
    }

    /// <summary>
    /// File type versions named in an .snr header: major in the high byte, minor in the low.
    /// </summary>
    public enum FileTypeVersion : uint
    {
        GP1EpochData_1_1 = 0x0101,
        GP1EpochData_1_2 = 0x0102
    }

    /// <summary>
    /// Reads and writes the header at the start of every .snr file: the letters S, N, R, then
    /// either the legacy layout (big-endian UInt32 version, device and file type; its first byte
    /// is always 0) or the current one (a format byte 1, then device, file type and version as
    /// BinaryWriter UInt32s and the description as a BinaryWriter string).
    /// </summary>
    public static class SNRFileUtilities
    {
        private const byte HeaderFormat = 1;

        public class SNRHeader
        {
            public uint Device = 0;
            public uint FileType = 0;
            public uint FileTypeVersion = 0;
            public string Description = "";

            public bool Compare(uint device, uint fileType, uint fileTypeVersion)
            {
                return Device == device && FileType == fileType && FileTypeVersion == fileTypeVersion;
            }
        }

        /// <summary>
        /// The header of the named file. It never throws: a file that is missing, short or not an
        /// .snr file gives an empty header (all 0), which matches no document type.
        /// </summary>
        public static SNRHeader Read_SNR_FileHeader(string fileName)
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return Read_SNR_Header(new BinaryReader(fs));
                }
            }
            catch (Exception)
            {
                return new SNRHeader();
            }
        }

        /// <summary>
        /// Reads the header and not one byte more, so the caller can read on from the same
        /// stream. Throws SNR_Exception when the stream holds no .snr header.
        /// </summary>
        public static SNRHeader Read_SNR_Header(BinaryReader r)
        {
            SNRHeader h = new SNRHeader();
            byte[] magic = r.ReadBytes(4);
            if (magic.Length != 4 || magic[0] != 'S' || magic[1] != 'N' || magic[2] != 'R')
                throw new SNR_Exception("Not an SNR file", SNR_Exception.ERR_INVALIDFILE);
            if (magic[3] == 0)
            {
                // legacy: the 0 just read is the high byte of the version
                h.FileTypeVersion = ReadUInt32BE(r, 3);
                h.Device = ReadUInt32BE(r, 4);
                h.FileType = ReadUInt32BE(r, 4);
            }
            else if (magic[3] == HeaderFormat)
            {
                h.Device = r.ReadUInt32();
                h.FileType = r.ReadUInt32();
                h.FileTypeVersion = r.ReadUInt32();
                h.Description = r.ReadString();
            }
            else
                throw new SNR_Exception("Unsupported SNR header format", SNR_Exception.ERR_INVALIDFORMAT);
            return h;
        }

        public static void Write_SNR_Header(BinaryWriter w, uint device, uint fileType, uint fileTypeVersion, string description)
        {
            w.Write((byte)'S');
            w.Write((byte)'N');
            w.Write((byte)'R');
            w.Write(HeaderFormat);
            w.Write(device);
            w.Write(fileType);
            w.Write(fileTypeVersion);
            w.Write(description);
        }

        private static uint ReadUInt32BE(BinaryReader r, int count)
        {
            byte[] b = r.ReadBytes(count);
            if (b.Length != count)
                throw new EndOfStreamException();
            uint v = 0;
            foreach (byte x in b)
                v = (v << 8) | x;
            return v;
        }
    }
}
