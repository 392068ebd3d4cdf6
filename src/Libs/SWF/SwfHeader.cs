using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF
{
    /// <summary>
    /// The SWF file header (signature, version, length, frame size, rate and count).
    /// </summary>
    public class SwfHeader
    {
        public byte Version { get; private set; }

        /// <summary>
        /// Length of the whole file once uncompressed, header included.
        /// </summary>
        public uint FileSize { get; private set; }

        /// <summary>
        /// Frame rectangle in twips.
        /// </summary>
        public int FrameXMin { get; private set; }
        public int FrameXMax { get; private set; }
        public int FrameYMin { get; private set; }
        public int FrameYMax { get; private set; }

        public float FrameRate { get; private set; }
        public ushort FrameCount { get; private set; }

        public void ReadData(BufferedBinaryReader binaryReader)
        {
            // Signature (FWS or CWS); the reader has already inflated a CWS body
            binaryReader.ReadBytes(3);
            Version = binaryReader.ReadByte();
            FileSize = binaryReader.ReadUInt32();

            int bits = (int)binaryReader.ReadUBits(5);
            FrameXMin = binaryReader.ReadSBits(bits);
            FrameXMax = binaryReader.ReadSBits(bits);
            FrameYMin = binaryReader.ReadSBits(bits);
            FrameYMax = binaryReader.ReadSBits(bits);
            binaryReader.SynchBits();

            // 8.8 fixed point
            FrameRate = binaryReader.ReadUInt16() / 256f;
            FrameCount = binaryReader.ReadUInt16();
        }
    }
}
