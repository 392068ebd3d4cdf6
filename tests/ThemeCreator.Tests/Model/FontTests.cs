using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// Font management and the font library script, on fonts read from TrueType files.
    /// </summary>
    public class FontTests
    {
        /// <summary>
        /// The tests need the DejaVu files at this path.
        /// </summary>
        const string FontDir = "/usr/share/fonts/truetype/dejavu";

        /// <summary>
        /// Install clears the shared installed collection first, so every test starts from these
        /// three fonts.
        /// </summary>
        public FontTests() => Install("DejaVuSans.ttf", "DejaVuSans-Bold.ttf", "DejaVuSerif.ttf");

        /// <summary>
        /// Makes the given DejaVu files the installed fonts.
        /// </summary>
        internal static void Install(params string[] files)
        {
            FontCollection installed = CoreDataSingleton.Instance.InstalledFonts;
            installed.Families.Clear();
            foreach (string file in files)
                installed.Add(new FontInfo(Path.Combine(FontDir, file)));
        }

        /// <summary>
        /// Writes a TrueType file of an empty OS/2 table and a name table of the given records,
        /// their text in ASCII for the Macintosh platform (1) and UTF-16 big-endian otherwise.
        /// </summary>
        static string FontFile(params (int platform, int language, int id, string text)[] names)
        {
            var font = new MemoryStream();
            // This writes big-endian in size bytes, as TrueType needs. For example, Put(44, 4)
            // writes 00 00 00 2C.
            void Put(long value, int size) { for (int i = size - 1; i >= 0; i--) font.WriteByte((byte)(value >> (8 * i))); }
            var strings = new MemoryStream();
            // This is the offset table: version 1.0 as two 16-bit halves, then two tables, then
            // zero search fields.
            foreach (int v in new[] { 1, 0, 2, 0, 0, 0 }) Put(v, 2);
            // The OS/2 table starts at 44, which is the 12-byte header plus two 16-byte records,
            // and it is 78 bytes long.
            font.Write(Encoding.ASCII.GetBytes("OS/2")); Put(0, 4); Put(44, 4); Put(78, 4);
            // The name table starts at 122, which is 44 plus 78. Its length is left at 0.
            font.Write(Encoding.ASCII.GetBytes("name")); Put(0, 4); Put(122, 4); Put(0, 4);
            font.Write(new byte[78]);
            // The string storage offset is 6 + 12n: a 6-byte header, then 12 bytes per record. For
            // example, three names give 42.
            foreach (int v in new[] { 0, names.Length, 6 + 12 * names.Length }) Put(v, 2);
            foreach (var (platform, language, id, text) in names)
            {
                byte[] bytes = (platform == 1 ? Encoding.ASCII : Encoding.BigEndianUnicode).GetBytes(text);
                // The encoding id is 1 only for the Windows platform (3). The last field is each
                // string's offset within storage.
                foreach (long v in new[] { platform, platform == 3 ? 1 : 0, language, id, bytes.Length, strings.Length }) Put(v, 2);
                strings.Write(bytes);
            }
            // Storage follows the records directly, which is where 6 + 12n points.
            strings.WriteTo(font);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, font.ToArray());
            return file;
        }

        static Theme ThemeUsing(string styleFont, string stateFont)
        {
            Theme theme = ProjectTests.NewTheme();
            theme.Styles[0].Font.Name = styleFont;
            theme.Styles[0].States[0].Font.Name = stateFont;
            return theme;
        }

        [Fact]
        public void MissingFamiliesAreCountedAndReplacedEverywhere()
        {
            Theme theme = ThemeUsing("DejaVu Sans", "Missing Font");
            var unused = new ThemeStyle(theme) { UIDAttribute = 8 };
            unused.Font.Name = "Missing Font";
            theme.AddStyle(unused);

            ThemeFontReferenceCollection fonts = theme.EnumerateReferencedFontFamilies();
            Assert.True(fonts.GetFontByName("DejaVu Sans").IsInstalled);
            Assert.False(fonts.GetFontByName("Missing Font").IsInstalled);
            // This counts families, not uses: "Missing Font" is used twice and counts once.
            Assert.Equal(1, theme.CountMissingFonts());

            // The replacement must also reach style 8, which no control uses.
            theme.GlobalReplaceFontFamily("Missing Font", "DejaVu Serif");

            Assert.Equal("DejaVu Serif", theme.Styles[0].States[0].Font.Name);
            Assert.Equal("DejaVu Serif", unused.Font.Name);
            Assert.Equal("DejaVu Sans", theme.Styles[0].Font.Name);
            Assert.Equal(0, theme.CountMissingFonts());
        }

        [Fact]
        public void FontScriptEmbedsEachInstalledStyleWithItsRange()
        {
            Theme theme = ThemeUsing("DejaVu Sans", "DejaVu Sans");

            string as3 = new FontScript(theme, out ThemeFontReferenceCollection fontRef).AS3;

            // With no saved range, a referenced font defaults to Latin.
            Assert.Equal(new[] { FontUnicodeLanguage.Latin }, fontRef.GetFontByName("DejaVu Sans").IncludeUnicodeRange);
            string range = new FontUnicodeSet(fontRef.GetFontByName("DejaVu Sans").IncludeUnicodeRange).ToString();
            Assert.Equal("U+0020-U+007E,U+00A0-U+024F", range);
            foreach (string file in new[] { "DejaVuSans.ttf", "DejaVuSans-Bold.ttf" })
                Assert.Contains($"[Embed(source='{FontDir}/{file}'", as3);
            // The range appears once per embedded face: regular and bold.
            Assert.Equal(2, as3.Split("unicodeRange='" + range + "'").Length - 1);
            Assert.Contains("private var DejaVuSans:Class;", as3);
            Assert.Contains("private var DejaVuSansBold:Class;", as3);
            // DejaVu Serif is installed but not referenced, so it is not embedded.
            Assert.DoesNotContain("DejaVuSerif", as3);
        }

        [Fact]
        public void SavedUnicodeRangesSurviveAnotherPopulate()
        {
            Theme theme = ThemeUsing("DejaVu Sans", "DejaVu Sans");
            // A range saved in font management must win over the Latin default when populating.
            theme.FontManagement.FontNames.Add(new ThemeFontName { Name = "DejaVu Sans", IncludeUnicodeRange = { FontUnicodeLanguage.Cyrillic } });

            ThemeFontReferenceCollection fonts = theme.EnumerateReferencedFontFamilies();
            fonts.PopulateRequiredUnicodeRanges(theme);

            Assert.Equal(new[] { FontUnicodeLanguage.Cyrillic }, fonts.GetFontByName("DejaVu Sans").IncludeUnicodeRange);
            Assert.Equal(new[] { FontUnicodeLanguage.Cyrillic }, theme.FontManagement.GetFontByName("DejaVu Sans").IncludeUnicodeRange);
        }

        [Fact]
        public void NamesAreReadFromUnicodeRecordsAndPastMacVariationNames()
        {
            // The family comes from a Unicode-platform record. The Macintosh record with id 256
            // sits before the subfamily record and must not stop the read.
            string file = FontFile((0, 0, 1, "Test Sans"), (1, 0, 256, "Weight"), (3, 0x409, 2, "Bold"));
            var font = new FontInfo(file);
            File.Delete(file);

            Assert.Equal(("Test Sans", "Bold"), (font.Family, font.SubFamily));
        }

        [Fact]
        public void UnicodeSetMergesLanguagesInOrder()
        {
            var set = new FontUnicodeSet(new() { FontUnicodeLanguage.Arabic, FontUnicodeLanguage.Hebrew, FontUnicodeLanguage.Cyrillic, FontUnicodeLanguage.Hebrew });
            // Ranges come out in code-point order and a duplicate counts once. Hebrew and Arabic
            // are adjacent, so they merge into one range.
            Assert.Equal("U+0400-U+052F,U+0590-U+06FF", set.ToString());
        }
    }
}
