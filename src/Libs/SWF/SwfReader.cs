using System.IO;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Zenvatix.Libs.SWF.Tags;
using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF
{
    /// <summary>
    /// Reads an SWF file (FWS, or CWS with a zlib body). The whole file is read, and inflated,
    /// in the constructor, so the file itself is not held open.
    /// </summary>
    public class SwfReader
    {
        private BufferedBinaryReader binaryReader;
        private BaseTagCollection tagList = new BaseTagCollection();

        public SwfReader(string path)
        {
            byte[] data = File.ReadAllBytes(path);

            if (data[0] == 'C')
            {
                // The 8-byte header is not compressed; positions then match the uncompressed file
                MemoryStream swf = new MemoryStream();
                swf.Write(data, 0, 8);
                using (InflaterInputStream zlib = new InflaterInputStream(new MemoryStream(data, 8, data.Length - 8)))
                {
                    zlib.CopyTo(swf);
                }
                data = swf.ToArray();
            }

            binaryReader = new BufferedBinaryReader(data);
        }

        /// <summary>
        /// Tags read by ReadSwf, in file order.
        /// </summary>
        public BaseTagCollection GetTagList
        {
            get { return tagList; }
        }

        public SwfHeader ReadSwfHeader()
        {
            SwfHeader header = new SwfHeader();
            header.ReadData(binaryReader);
            return header;
        }

        /// <summary>
        /// Reads the header and then every tag up to and including End, calling tagAdded for each
        /// in file order.
        /// </summary>
        public void ReadSwf(TagAddedEvent tagAdded)
        {
            SwfHeader header = ReadSwfHeader();
            Stream stream = binaryReader.BaseStream;
            BaseTag tag;

            do
            {
                long start = stream.Position;
                RecordHeader recordHeader = new RecordHeader();
                recordHeader.ReadData(binaryReader);
                long end = stream.Position + recordHeader.TagLength;

                tag = CreateTag(recordHeader.TagCode);

                // Each tag reads its own record header again
                stream.Position = start;
                tag.ReadData(header.Version, binaryReader);
                stream.Position = end;

                tag.TagFileLength = (uint)(end - start);
                tagList.Add(tag);
                tagAdded(tag);
            }
            while (tag.GetTagCode() != TagCodeEnum.End);
        }

        public void Close()
        {
            binaryReader.Close();
        }

        private static BaseTag CreateTag(int tagCode)
        {
            switch ((TagCodeEnum)tagCode)
            {
                case TagCodeEnum.ShowFrame:
                    return new ShowFrameTag();
                case TagCodeEnum.DefineBitsJpeg2:
                    return new DefineBitsJpeg2Tag();
                case TagCodeEnum.DefineBitsLossLess2:
                    return new DefineBitsLossLess2Tag();
                case TagCodeEnum.FrameLabel:
                    return new FrameLabelTag();
                case TagCodeEnum.DefineFontAlignZones:
                    return new DefineFontAlignZonesTag();
                case TagCodeEnum.DefineFont3:
                    return new DefineFont3Tag();
                case TagCodeEnum.SymbolClass:
                    return new SymbolClassTag();
                case TagCodeEnum.DefineFontName:
                    return new DefineFontNameTag();
                default:
                    return new RawTag(tagCode);
            }
        }
    }
}
