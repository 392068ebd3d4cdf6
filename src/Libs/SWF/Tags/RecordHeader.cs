using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Tag record header: code and length in one 16-bit word, or a 32-bit length after it when the
    /// short length is 0x3F (long form).
    /// </summary>
    public class RecordHeader
    {
        public int TagCode { get; private set; }

        /// <summary>
        /// Length of the tag body, without the header.
        /// </summary>
        public uint TagLength { get; private set; }

        public void ReadData(BufferedBinaryReader binaryReader)
        {
            ushort codeAndLength = binaryReader.ReadUInt16();

            TagCode = codeAndLength >> 6;
            TagLength = (uint)(codeAndLength & 0x3F);
            if (TagLength == 0x3F)
            {
                TagLength = binaryReader.ReadUInt32();
            }
        }
    }
}
