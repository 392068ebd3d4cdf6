using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenvatix.Libs.SWF.Utils
{
    /// <summary>
    /// Little-endian reader over an SWF held in memory, with the SWF string and bit-field reads.
    /// </summary>
    public class BufferedBinaryReader : BinaryReader
    {
        private int bitBuffer;
        private int bitsLeft;

        public BufferedBinaryReader(byte[] data) :
            base(new MemoryStream(data))
        {
        }

        /// <summary>
        /// Reads a zero-terminated UTF-8 string (the SWF STRING type).
        /// </summary>
        public override string ReadString()
        {
            List<byte> bytes = new List<byte>();
            byte b;
            while ((b = ReadByte()) != 0)
            {
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        /// <summary>
        /// Reads an unsigned bit field, most significant bit first.
        /// </summary>
        public uint ReadUBits(int count)
        {
            uint value = 0;
            for (int i = 0; i < count; i++)
            {
                if (bitsLeft == 0)
                {
                    bitBuffer = ReadByte();
                    bitsLeft = 8;
                }
                bitsLeft--;
                value = (value << 1) | (uint)((bitBuffer >> bitsLeft) & 1);
            }
            return value;
        }

        /// <summary>
        /// Reads a signed (two's complement) bit field.
        /// </summary>
        public int ReadSBits(int count)
        {
            int shift = 32 - count;
            return ((int)ReadUBits(count) << shift) >> shift;
        }

        /// <summary>
        /// Drops the bits left in the current byte so that byte reads start at the next byte.
        /// </summary>
        public void SynchBits()
        {
            bitsLeft = 0;
        }
    }
}
