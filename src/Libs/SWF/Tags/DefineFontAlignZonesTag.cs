/*
 * Reads a DefineFontAlignZones tag by consuming its record header and keeping the whole body as
 * raw bytes without parsing it. GetSizeOf returns that array's length, so ReadData must run first.
 */
using System;

using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    public class DefineFontAlignZonesTag : BaseTag
    {
        public byte[] tagData { get; set; }

        public DefineFontAlignZonesTag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.DefineFontAlignZones;
        }

        public override void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
            RecordHeader recordHeader = new RecordHeader();
            recordHeader.ReadData(binaryReader);

            // Taking exactly TagLength bytes leaves the reader at the next tag.
            tagData = binaryReader.ReadBytes((int)recordHeader.TagLength);

            Console.WriteLine("DefineFontAlignZonesTag: {0}", "test");
               
        }

        public int GetSizeOf(byte version)
        {
            return tagData.Length;
        }
    }
}
