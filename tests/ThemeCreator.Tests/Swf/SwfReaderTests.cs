/*
 * Builds small SWF files byte by byte in temporary files, reads them back through SwfReader and
 * checks the header, the order and classes of the tags, the symbol names, and the files that image
 * tags write. Tags() gives each tag as its encoded bytes. WriteSwf wraps those bytes in a header
 * and can cut bytes off the end. DecodePng turns the PNG written by a lossless tag back into RGBA,
 * so pixels can be compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Xunit;
using Zenvatix.Libs.SWF;
using Zenvatix.Libs.SWF.Tags;

namespace ThemeCreator.Tests.Swf
{
    public class SwfReaderTests
    {
        /// <summary>
        /// Starts with the JPEG start marker and ends with the end marker; both JPEG tags must
        /// write exactly these bytes back.
        /// </summary>
        static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };

        static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
        static byte[] U16(int v) => new[] { (byte)v, (byte)(v >> 8) };
        static byte[] Str(string s) => Cat(Encoding.UTF8.GetBytes(s), new byte[1]);

        static byte[] Tag(int code, bool longForm, params byte[][] body)
        {
            byte[] b = Cat(body);
            // Tag(43, false, Str("Lib")) has a 4-byte body, so its header word is 43 << 6 | 4 =
            // 2756, written low byte first as C4 0A. The low six bits hold the length, so the
            // short form fits only bodies under 63 bytes; 63 marks the long form, which puts a
            // 32-bit length after the word.
            return longForm ? Cat(U16(code << 6 | 0x3F), BitConverter.GetBytes(b.Length), b) : Cat(U16(code << 6 | b.Length), b);
        }

        static byte[] Zlib(byte[] data)
        {
            var ms = new MemoryStream();
            // Disposing the deflater finishes the zlib stream, and IsStreamOwner false leaves ms
            // open for reading its bytes.
            using (var z = new DeflaterOutputStream(ms) { IsStreamOwner = false }) z.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        static byte[] Inflate(byte[] data)
        {
            var ms = new MemoryStream();
            using (var z = new InflaterInputStream(new MemoryStream(data))) z.CopyTo(ms);
            return ms.ToArray();
        }

        // The tags of an image library as mxmlc writes it, plus code 2, which the reader has no class for
        static List<byte[]> Tags() => new List<byte[]>
        {
            Tag(69, false, BitConverter.GetBytes(8)),
            Tag(77, true, Str("<rdf:RDF/>")),
            Tag(65, false, U16(1000), U16(60)),
            Tag(9, false, new byte[] { 0xFF, 0xFF, 0xFF }),
            Tag(41, false, new byte[26]),
            Tag(43, false, Str("Lib")),
            // format 5, 2x2 premultiplied ARGB
            Tag(36, true, U16(7), new byte[] { 5 }, U16(2), U16(2), Zlib(new byte[] {
                255, 10, 20, 30,   51, 17, 51, 0,
                0, 0, 0, 0,        17, 17, 0, 17 })),
            // format 3, 3x2, two RGBA entries, rows padded with a byte that is no valid index
            Tag(36, true, U16(8), new byte[] { 3 }, U16(3), U16(2), new byte[] { 1 }, Zlib(new byte[] {
                255, 0, 0, 255,   0, 0, 255, 128,
                0, 1, 0, 7,       1, 1, 0, 7 })),
            Tag(21, true, U16(9), new byte[] { 0xFF, 0xD9, 0xFF, 0xD8 }, Jpeg),
            Tag(21, true, U16(10), Jpeg),
            Tag(2, false, U16(11), new byte[5]),
            Tag(82, true, BitConverter.GetBytes(1), Str(""), new byte[70]),
            Tag(76, false, U16(2), U16(7), Str("Lib_img_a"), U16(9), Str("Lib_img_b")),
            Tag(1, false),
            Tag(0, false),
        };

        static string WriteSwf(bool compressed, byte[] tags, int cut = 0)
        {
            // The fixed bytes are the frame rectangle that the header check reads back as 0 to
            // 11000 by 0 to 8000. After them come frame rate 24 as an 8.8 value (low byte 0, high
            // byte 24) and a frame count of 1.
            byte[] rest = Cat(new byte[] { 0x78, 0x00, 0x05, 0x5F, 0x00, 0x00, 0x0F, 0xA0, 0x00 }, U16(24 << 8), U16(1), tags);
            // The length counts the uncompressed file even for CWS, whose compression covers
            // everything after these eight bytes.
            byte[] head = Cat(Encoding.ASCII.GetBytes(compressed ? "CWS" : "FWS"), new byte[] { 10 }, BitConverter.GetBytes(8 + rest.Length));
            byte[] file = Cat(head, compressed ? Zlib(rest) : rest);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, file.Take(file.Length - cut).ToArray());
            return path;
        }

        // Decodes the RGBA PNG the library writes (filter 0 rows), checking each chunk's CRC
        static (int w, int h, byte[] rgba) DecodePng(byte[] png)
        {
            int pos = 8, w = 0, h = 0;
            var idat = new MemoryStream();
            Func<int, int> be = p => png[p] << 24 | png[p + 1] << 16 | png[p + 2] << 8 | png[p + 3];
            while (pos < png.Length)
            {
                int len = be(pos);
                string type = Encoding.ASCII.GetString(png, pos + 4, 4);
                var crc = new Crc32();
                crc.Update(new ArraySegment<byte>(png, pos + 4, len + 4));
                Assert.Equal((uint)crc.Value, (uint)be(pos + 8 + len));
                // Requires bit depth 8, colour type 6 (RGBA) and zero compression, filter and
                // interlace, which is the only layout this decoder unpacks.
                if (type == "IHDR") { w = be(pos + 8); h = be(pos + 12); Assert.Equal(new byte[] { 8, 6, 0, 0, 0 }, png.Skip(pos + 16).Take(5)); }
                if (type == "IDAT") idat.Write(png, pos + 8, len);
                pos += 12 + len;
            }
            byte[] rows = Inflate(idat.ToArray());
            // Each row is one filter byte plus four bytes a pixel, so a 2 by 2 image inflates to
            // (2 × 4 + 1) × 2 = 18 bytes.
            Assert.Equal((w * 4 + 1) * h, rows.Length);
            Assert.All(Enumerable.Range(0, h), y => Assert.Equal(0, rows[y * (w * 4 + 1)]));
            return (w, h, Enumerable.Range(0, h).SelectMany(y => rows.Skip(y * (w * 4 + 1) + 1).Take(w * 4)).ToArray());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadsImageLibrary(bool compressed)
        {
            List<byte[]> tags = Tags();
            string path = WriteSwf(compressed, Cat(tags.ToArray()));
            string outFile = Path.GetTempFileName();
            try
            {
                var reader = new SwfReader(path);
                SwfHeader header = reader.ReadSwfHeader();
                reader.Close();
                // The expected size is 8 for signature, version and length, 9 for the rectangle,
                // and 4 for frame rate and count.
                Assert.Equal((uint)(8 + 9 + 4 + tags.Sum(t => t.Length)), header.FileSize);
                Assert.Equal(new[] { 10, 0, 11000, 0, 8000, 24, 1 }, new[] { header.Version, header.FrameXMin, header.FrameXMax, header.FrameYMin, header.FrameYMax, (int)header.FrameRate, header.FrameCount });

                reader = new SwfReader(path);
                var seen = new List<BaseTag>();
                reader.ReadSwf(seen.Add);
                reader.Close();

                // Each tag's code is read from the first 16-bit word of its bytes, shifted right
                // past the six length bits. TagFileLength must count the header as well as the
                // body.
                Assert.Equal(tags.Select(t => (t[0] | t[1] << 8) >> 6), seen.Select(t => (int)t.GetTagCode()));
                Assert.Equal(tags.Select(t => (uint)t.Length), seen.Select(t => t.TagFileLength));
                Assert.Equal(seen, reader.GetTagList);
                // Eight of the fifteen tags, including code 2 and the end tag, come back as
                // RawTag, so filtering them out leaves these seven classes in file order.
                Assert.Equal(new[] { typeof(FrameLabelTag), typeof(DefineBitsLossLess2Tag), typeof(DefineBitsLossLess2Tag), typeof(DefineBitsJpeg2Tag), typeof(DefineBitsJpeg2Tag), typeof(SymbolClassTag), typeof(ShowFrameTag) },
                    seen.Select(t => t.GetType()).Where(t => t != typeof(RawTag)));
                Assert.IsType<RawTag>(seen[10]);

                var sc = (SymbolClassTag)reader.GetTagList.GetFirstOfType(TagCodeEnum.SymbolClass);
                Assert.Equal(new Dictionary<string, ushort> { ["Lib_img_a"] = 7, ["Lib_img_b"] = 9 }, sc.SymList);
                Assert.Null(reader.GetTagList.GetFirstOfType(TagCodeEnum.DefineFont3));

                var png5 = (DefineBitsLossLess2Tag)seen[6];
                Assert.Equal(7, png5.CharacterId);
                png5.DecompileToFile(outFile);
                var img = DecodePng(File.ReadAllBytes(outFile));
                Assert.Equal((2, 2), (img.w, img.h));
                // Premultiplied ARGB is divided back by alpha: 51, 17, 51, 0 gives red 17 × 255 /
                // 51 = 85, green 255, blue 0 and alpha 51. A fully transparent pixel stays all
                // zero.
                Assert.Equal(new byte[] { 10, 20, 30, 255, 85, 255, 0, 51, 0, 0, 0, 0, 255, 0, 255, 17 }, img.rgba);

                ((DefineBitsLossLess2Tag)seen[7]).DecompileToFile(outFile);
                img = DecodePng(File.ReadAllBytes(outFile));
                Assert.Equal((3, 2), (img.w, img.h));
                // A colour table count of 1 means two entries. Rows of three indices are padded to
                // four bytes, and the padding byte 7 is never looked up. That gives red,
                // half-alpha blue, red, and then blue, blue, red.
                Assert.Equal(new byte[] { 255, 0, 0, 255, 0, 0, 255, 128, 255, 0, 0, 255, 0, 0, 255, 128, 0, 0, 255, 128, 255, 0, 0, 255 }, img.rgba);

                var jpeg = (DefineBitsJpeg2Tag)seen[8];
                Assert.Equal(9, jpeg.CharacterId);
                jpeg.DecompileToFile(outFile);
                // This tag's body begins with an extra FF D9 FF D8 pair, yet the output equals
                // Jpeg, so the reader writes the data without that pair.
                Assert.Equal(Jpeg, File.ReadAllBytes(outFile));
                ((DefineBitsJpeg2Tag)seen[9]).DecompileToFile(outFile);
                Assert.Equal(Jpeg, File.ReadAllBytes(outFile));
            }
            finally
            {
                File.Delete(path);
                File.Delete(outFile);
            }
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 1)]
        [InlineData(false, 20)]
        public void TruncatedFileFails(bool compressed, int cut)
        {
            string path = WriteSwf(compressed, Cat(Tags().ToArray()), cut);
            try
            {
                // Cutting one byte breaks the zlib stream or the final end tag, while cutting
                // twenty leaves the file ending inside an earlier tag; any exception passes.
                Assert.ThrowsAny<Exception>(() => new SwfReader(path).ReadSwf(t => { }));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
