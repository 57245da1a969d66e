using System.Collections.Generic;

namespace ObdaLin
{
    /// <summary>
    /// Packs values of any width up to 32 bits one after another, each most significant bit
    /// first, into bytes filled from their high bit. BitExtractor reads them back in the same
    /// order.
    /// </summary>
    public class BitPacker
    {
        private List<byte> mBytes = new List<byte>();
        private int mBitCount = 0;

        /// <summary>
        /// Packs the low bits of the value, two's complement for a negative one.
        /// </summary>
        public void Pack_s32(int value, int bits)
        {
            PackBits((uint)value, bits);
        }

        public void Pack_u16(ushort value, int bits)
        {
            PackBits(value, bits);
        }

        /// <summary>
        /// The packed bytes; the last one is padded with 0 bits.
        /// </summary>
        public byte[] ToArray()
        {
            return mBytes.ToArray();
        }

        private void PackBits(uint value, int bits)
        {
            for (int i = bits - 1; i >= 0; i--)
            {
                if ((mBitCount & 7) == 0)
                    mBytes.Add(0);
                if (((value >> i) & 1) != 0)
                    mBytes[mBytes.Count - 1] |= (byte)(0x80 >> (mBitCount & 7));
                mBitCount++;
            }
        }
    }

    /// <summary>
    /// Reads back, in order, the values a BitPacker packed.
    /// </summary>
    public class BitExtractor
    {
        private byte[] mData;
        private int mBitPos = 0;

        public BitExtractor(byte[] data)
        {
            mData = data;
        }

        /// <summary>
        /// The next bits as a signed value: the top bit read is the sign.
        /// </summary>
        public int Extract_s32(int bits)
        {
            uint v = ExtractBits(bits);
            if (bits < 32 && (v & (1u << (bits - 1))) != 0)
                v |= ~0u << bits;
            return (int)v;
        }

        public ushort Extract_u16(int bits)
        {
            return (ushort)ExtractBits(bits);
        }

        private uint ExtractBits(int bits)
        {
            uint v = 0;
            for (int i = 0; i < bits; i++)
            {
                v = (v << 1) | (uint)((mData[mBitPos >> 3] >> (7 - (mBitPos & 7))) & 1);
                mBitPos++;
            }
            return v;
        }
    }
}
