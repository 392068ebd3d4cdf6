using System;

using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    public class DefineFontNameTag : BaseTag
    {
        public ushort FontID { get; set; }
        public string FontName { get; set; }
        public string FontCopyright { get; set; }

        public DefineFontNameTag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.DefineFontName;
        }

        public override void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
            RecordHeader recordHeader = new RecordHeader();
            recordHeader.ReadData(binaryReader);

            FontID = binaryReader.ReadUInt16();
            FontName = binaryReader.ReadString();
            FontCopyright = binaryReader.ReadString();
            Console.WriteLine("DefineFontNameTag: {0}", FontName);
               
        }

        public int GetSizeOf(byte version)
        {
            // Two bytes for FontID, the character counts of both strings, then two more; both
            // strings must be set first or this throws.
            return 2 + FontName.Length + FontCopyright.Length + 2;
        }
    }
}
