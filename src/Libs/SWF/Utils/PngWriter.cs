/*
 * Builds a PNG in memory from a width, a height and top-to-bottom RGBA rows. Encode puts a filter
 * byte before each row and deflates the rows into one IDAT chunk. WriteChunk then frames IHDR,
 * IDAT and IEND, adding each chunk's big-endian length and its CRC.
 */
using System.IO;
using System.Text;

using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Zenvatix.Libs.SWF.Utils
{
    /// <summary>
    /// Encodes 8-bit RGBA pixels as a PNG (colour type 6, no filtering).
    /// </summary>
    internal static class PngWriter
    {
        public static byte[] Encode(int width, int height, byte[] rgba)
        {
            // Each row grows by one byte for its filter type, so a 3-pixel-wide image gives 13
            // bytes per row.
            byte[] rows = new byte[(width * 4 + 1) * height];
            for (int y = 0; y < height; y++)
            {
                // Filter byte 0 (none) before each row
                System.Array.Copy(rgba, y * width * 4, rows, y * (width * 4 + 1) + 1, width * 4);
            }

            MemoryStream idat = new MemoryStream();
            // IsStreamOwner false keeps idat open after disposal so its bytes can still be read,
            // and disposing flushes the last deflate block.
            using (DeflaterOutputStream zlib = new DeflaterOutputStream(idat) { IsStreamOwner = false })
            {
                zlib.Write(rows, 0, rows.Length);
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

            MemoryStream ihdr = new MemoryStream();
            WriteUInt32(ihdr, (uint)width);
            WriteUInt32(ihdr, (uint)height);
            // Bit depth 8, colour type 6 (RGBA), then compression, filter and interlace methods 0.
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);

            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            Crc32 crc = new Crc32();
            crc.Update(typeBytes);
            // The CRC covers the chunk type and data but not the length field.
            crc.Update(data);

            WriteUInt32(png, (uint)data.Length);
            png.Write(typeBytes, 0, 4);
            png.Write(data, 0, data.Length);
            WriteUInt32(png, (uint)crc.Value);
        }

        private static void WriteUInt32(Stream s, uint value)
        {
            s.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }
    }
}
