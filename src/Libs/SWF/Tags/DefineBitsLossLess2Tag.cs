using System.IO;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Lossless bitmap with alpha: format 3 (colour table of RGBA entries, one index byte per
    /// pixel, rows padded to 4 bytes) or format 5 (premultiplied ARGB), zlib-compressed.
    /// </summary>
    public class DefineBitsLossLess2Tag : BaseTag
    {
        private byte bitmapFormat;
        private ushort bitmapWidth;
        private ushort bitmapHeight;
        private int colorTableSize;
        private byte[] zlibBitmapData;

        public ushort CharacterId { get; private set; }

        public DefineBitsLossLess2Tag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.DefineBitsLossLess2;
        }

        public override void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
            RecordHeader recordHeader = new RecordHeader();
            recordHeader.ReadData(binaryReader);

            CharacterId = binaryReader.ReadUInt16();
            bitmapFormat = binaryReader.ReadByte();
            bitmapWidth = binaryReader.ReadUInt16();
            bitmapHeight = binaryReader.ReadUInt16();
            // Character id, format, width and height take 7 body bytes, and format 3 adds the
            // colour table size byte.
            int fixedLength = 7;
            if (bitmapFormat == 3)
            {
                // The stored byte is the entry count less one, so 255 means 256 entries.
                colorTableSize = binaryReader.ReadByte() + 1;
                fixedLength = 8;
            }
            zlibBitmapData = binaryReader.ReadBytes((int)recordHeader.TagLength - fixedLength);
        }

        /// <summary>
        /// Writes the bitmap as an RGBA PNG.
        /// </summary>
        public void DecompileToFile(string path)
        {
            byte[] data;
            using (MemoryStream bitmap = new MemoryStream())
            using (InflaterInputStream zlib = new InflaterInputStream(new MemoryStream(zlibBitmapData)))
            {
                zlib.CopyTo(bitmap);
                data = bitmap.ToArray();
            }

            byte[] rgba = new byte[bitmapWidth * bitmapHeight * 4];
            // Rounds the width up to a multiple of 4: width 5 gives (5+3)&~3 = 8 bytes per row.
            int rowLength = (bitmapWidth + 3) & ~3;
            for (int y = 0; y < bitmapHeight; y++)
            {
                for (int x = 0; x < bitmapWidth; x++)
                {
                    // Output and format 5 input both use 4 unpadded bytes per pixel, so one offset
                    // serves both.
                    int o = (y * bitmapWidth + x) * 4;
                    if (bitmapFormat == 3)
                    {
                        // Colour table entries are already RGBA
                        System.Array.Copy(data, data[colorTableSize * 4 + y * rowLength + x] * 4, rgba, o, 4);
                    }
                    else
                    {
                        // ARGB with the colour premultiplied by alpha
                        int a = data[o];
                        for (int c = 0; c < 3; c++)
                        {
                            // Undoes premultiplication with rounding: alpha 128 and stored 64 give
                            // (64*255+64)/128 = 128. Min caps results above 255, and alpha 0 gives
                            // black.
                            rgba[o + c] = a == 0 ? (byte)0 : (byte)System.Math.Min(255, (data[o + 1 + c] * 255 + a / 2) / a);
                        }
                        rgba[o + 3] = (byte)a;
                    }
                }
            }

            File.WriteAllBytes(path, PngWriter.Encode(bitmapWidth, bitmapHeight, rgba));
        }
    }
}
