/*
 * Reads a DefineFont3 tag by consuming its record header and storing the body as raw bytes,
 * without filling the font ID, flags, language or name-length properties. The constructor sets the
 * tag code. ReadData must run before GetSizeOf, because GetSizeOf reads the length of the stored
 * array.
 */
using System;

using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    public class DefineFont3Tag : BaseTag
    {
        public ushort FontID { get; set; }
        public bool FontFlagsHasLayout { get; set; }
        public bool FontFlagsShiftJIS { get; set; }
        public bool FontFlagsSmallText { get; set; }
        public bool FontFlagsANSI { get; set; }
        public bool FontFlagsWideOffsets { get; set; }
        public bool FontFlagsWideCodes { get; set; }
        public bool FontFlagsItalic { get; set; }
        public bool FontFlagsBold { get; set; }
        public byte LanguageCode { get; set; }
        public byte FontNameLen { get; set; }
        public byte[] tagData { get; set; }

        public DefineFont3Tag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.DefineFont3;
        }

        public override void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
            RecordHeader recordHeader = new RecordHeader();
            recordHeader.ReadData(binaryReader);

            // The header's TagLength decides how many bytes are taken, so the reader ends at the
            // start of the next tag.
            tagData = binaryReader.ReadBytes((int)recordHeader.TagLength);

            Console.WriteLine("DefineFont3: {0}", "test");
               
        }

        public int GetSizeOf(byte version)
        {
            return tagData.Length;
        }
    }
}
