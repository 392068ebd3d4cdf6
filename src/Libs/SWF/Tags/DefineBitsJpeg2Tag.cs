/*
 * Holds a JPEG image tag's character id and its encoded bytes, read once from the stream, and
 * writes those bytes out as a file, dropping a leading four-byte marker sequence when present.
 */
using System.IO;

using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    public class DefineBitsJpeg2Tag : BaseTag
    {
        private byte[] imageData;

        public ushort CharacterId { get; private set; }

        public DefineBitsJpeg2Tag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.DefineBitsJpeg2;
        }

        public override void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
            RecordHeader recordHeader = new RecordHeader();
            recordHeader.ReadData(binaryReader);

            CharacterId = binaryReader.ReadUInt16();
            // The body after the 2-byte character id is the image itself, so a 1000-byte body
            // gives 998 image bytes.
            imageData = binaryReader.ReadBytes((int)recordHeader.TagLength - 2);
        }

        /// <summary>
        /// Writes the JPEG as stored, less the erroneous FF D9 FF D8 header older files carry.
        /// </summary>
        public void DecompileToFile(string path)
        {
            int skip = 0;
            if (imageData[0] == 0xFF && imageData[1] == 0xD9 && imageData[2] == 0xFF && imageData[3] == 0xD8)
            {
                skip = 4;
            }

            using (FileStream file = File.Create(path))
            {
                file.Write(imageData, skip, imageData.Length - skip);
            }
        }
    }
}
