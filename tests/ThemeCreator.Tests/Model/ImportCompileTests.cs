using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;
using Zenvatix.Apps.ThemeCreator.Properties;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// The compile job's model half (image and font scripts, the rules its XML rests on) and the
    /// import job's reading of the XML the compile writes.
    /// </summary>
    public class ImportCompileTests : IDisposable
    {
        readonly string dir = Directory.CreateTempSubdirectory("tc").FullName;
        readonly string lastProject = Settings.Default.LastProjectFilepath;
        readonly Theme lastContext = CoreDataSingleton.Instance.ThemeContext;
        readonly string imageDir;

        public ImportCompileTests()
        {
            // The program joins the project folder and "Images" with a backslash (Windows paths).
            // On Linux that names one folder, "proj\Images", beside the project's folder; it is
            // made under that exact name so the code finds the project's images there.
            Settings.Default.LastProjectFilepath = Path.Combine(dir, "proj", "Blue.sgproj");
            imageDir = Path.Combine(dir, "proj") + "\\Images";
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(imageDir).FullName, "red.png"), "");

            FontTests.Install("DejaVuSans.ttf", "DejaVuSerif.ttf");
        }

        public void Dispose()
        {
            Settings.Default.LastProjectFilepath = lastProject;
            CoreDataSingleton.Instance.ThemeContext = lastContext;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// ProjectTests' theme (style 7, state image red.png, used by an included control) plus a
        /// referenced nine-slice style 8 whose states show a missing image, no image and red.png
        /// again, and an unreferenced style 9 with a missing image and another font.
        /// </summary>
        static Theme CompiledTheme()
        {
            Theme theme = ProjectTests.NewTheme();
            theme.Styles[0].Font.Name = "DejaVu Sans";
            theme.Styles[0].States[0].Font.Name = "DejaVu Serif";
            var nine = new ThemeStyle(theme) { UIDAttribute = 8, NameAttribute = "Panel", FillType = new ThemeStyleFillTypeNineSlice(1, 2, 30, 40) };
            nine.Font.Name = "DejaVu Sans";
            nine.States.Add(new ThemeStyleState(nine) { UIDAttribute = 0, NameAttribute = "Normal", ImageFilename = "gone.png" });
            nine.States.Add(new ThemeStyleState(nine) { UIDAttribute = 1, NameAttribute = "Off" });
            nine.States.Add(new ThemeStyleState(nine) { UIDAttribute = 2, NameAttribute = "On", ImageFilename = "red.png" });
            theme.AddStyle(nine);
            var unused = new ThemeStyle(theme) { UIDAttribute = 9, NameAttribute = "Spare" };
            unused.Font.Name = "DejaVu Serif";
            unused.States.Add(new ThemeStyleState(unused) { NameAttribute = "Normal", ImageFilename = "spare.png" });
            theme.AddStyle(unused);
            theme.Controls[0].ControlStyles[0].StyleIDs.Remove(99);
            var panel = new ThemeControl { NameAttribute = "Panel", CategoryAttribute = "Panels" };
            panel.ControlStyles.Add(new ThemeControlStyle("panel") { TitleAttribute = "Panel", StyleIDs = { 8 }, DefaultStyleID = 8 });
            panel.ControlStyles.Add(new ThemeControlStyle("empty") { TitleAttribute = "Unused" });
            theme.Controls.Add(panel);
            theme.Controls.Add(new ThemeControl { NameAttribute = "Off", WillCompile = false, ControlStyles = { new ThemeControlStyle("x") { StyleIDs = { 7 } } } });
            return theme;
        }

        [Fact]
        public void ImageScriptEmbedsFoundImagesAndOnePlaceholderForMissingOnes()
        {
            Theme theme = CompiledTheme();

            string as3 = new ImageScript(theme, out List<ThemeImageReference> refs).AS3;

            string logo = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Images\\zenvatix-logo.png";
            Assert.Equal(new[] { ("red.png", true), (logo, false) }, refs.Select(r => (r.ImageFilename, r.ImageExists)));
            Assert.Matches("^img_red[0-9a-f]{12}$", refs[0].ImageClassNoPrefix);
            // (On Windows img_zenvatix_logo + suffix; here the backslashed folder stays in the name.)
            Assert.Matches("^img_.*zenvatix_logo[0-9a-f]{12}$", refs[1].ImageClassNoPrefix);
            Assert.Contains($"[Embed(source='{imageDir.Replace("\\", "\\\\")}\\\\red.png')]\nprivate var {refs[0].ImageClassNoPrefix}:Class;", as3);
            Assert.Contains($"[Embed(source='{refs[1].ImageFilename.Replace("\\", "\\\\")}')]\nprivate var {refs[1].ImageClassNoPrefix}:Class;", as3);
            Assert.Equal(2, as3.Split("[Embed").Length - 1);

            // The missing images the compile reports: only referenced styles' named images.
            var affected = new List<ThemeStyle>();
            Assert.Equal(new[] { "gone.png" }, theme.GenerateMissingImages(ref affected));
            Assert.Equal(new uint[] { 8 }, affected.Select(s => s.UIDAttribute));
        }

        /// <summary>
        /// The compile's XML as CompileTheme writes it: the scripts give the font and image
        /// references, then each section comes from CompileThemeViewModel's own writer in
        /// WriteThemeXML's order. WriteThemeXML itself cannot run here (it measures the preview
        /// with a WPF BitmapImage), so its two inline elements are written as it writes them.
        /// </summary>
        string CompileXml(Theme theme, out List<ThemeImageReference> images)
        {
            new FontScript(theme, out ThemeFontReferenceCollection fonts);
            new ImageScript(theme, out images);
            var app = (ApplicationViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ApplicationViewModel));
            var compile = (CompileThemeViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CompileThemeViewModel));
            compile.refApp = app;
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(CompileThemeViewModel).GetField("fontRefs", flags).SetValue(compile, fonts);
            typeof(CompileThemeViewModel).GetField("imageRefs", flags).SetValue(compile, images);
            List<ThemeCategory> categories = theme.GenerateStyleListByCategory();
            string xml = Path.Combine(dir, "Blue.xml");
            app.CurrentTheme = theme;
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { Indent = true }))
            {
                void Write(string section, params object[] args) =>
                    typeof(CompileThemeViewModel).GetMethod("XMLWrite" + section, flags).Invoke(compile, args.Prepend(writer).ToArray());
                writer.WriteStartDocument();
                writer.WriteStartElement("Theme");
                Write("MetaData");
                Write("ProjectPreviewImageReference", theme.PreviewImageFilename, 800, 480);
                Write("FontReferences");
                writer.WriteElementString("ImageIdPrefix", theme.ImageIdPrefix);
                Write("ImageLibraries");
                Write("CategoryList", categories);
                writer.WriteElementString("DefaultStyles", null);
                Write("ControlStyles");
                Write("Styles", categories);
                Write("StylesByCategory", categories);
                Write("FontInfo");
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return xml;
        }

        [Fact]
        public void ImportReadsTheCompiledXml()
        {
            Theme theme = CompiledTheme();
            theme.ThemeId = "00FF";
            theme.Name = "Blue";
            theme.ThemeGroup = "Mine";
            theme.Version = 3;
            theme.CompileDate = "1/2/2025 3:04:05 PM";
            theme.PreviewImageFilename = "shot.jpg";
            theme.Metadata.OriginalSourceApp = "Imported from: X";
            string xml = CompileXml(theme, out List<ThemeImageReference> images);

            var classes = new List<ImportImageClass>();
            var fontInfo = new CrestronThemeFontInfo();
            Theme read = new ThemeXmlReader().ReadTheme(xml, fontInfo, classes);

            Assert.Equal(("00FF", "Blue", "Imported Theme: Mine", 3u, true), (read.ThemeId, read.Name, read.ThemeGroup, read.Version, read.IsSwitchable));
            Assert.Equal(("Imported from: X", "Zenvatix Theme Creator", theme.CompileDate), (read.Metadata.OriginalSourceApp, read.Metadata.LastSavedByApp, read.CompileDate));
            Assert.Equal("Theme Preview Image.jpg", read.PreviewImageFilename);
            Assert.Equal(("Blue_image.swf", "Blue.swf"), (read.ImportImageSWF, read.ImportFontSWF));

            // Only referenced styles are compiled, each with its fill type, states and fonts.
            Assert.Equal(new uint[] { 7, 8 }, read.Styles.Select(s => s.UIDAttribute));
            Assert.Equal(theme.Styles.Take(2).Select(s => s.GUIDAttribute), read.Styles.Select(s => s.GUIDAttribute));
            Assert.IsType<ThemeStyleFillTypeStretch>(read.Styles[0].FillType);
            var nine = Assert.IsType<ThemeStyleFillTypeNineSlice>(read.Styles[1].FillType);
            Assert.Equal((1u, 30u, 2u, 40u), (nine.x1, nine.x2, nine.y1, nine.y2));
            Assert.Equal(new[] { "Pressed", "Normal", "Off", "On" }, read.Styles.SelectMany(s => s.States).Select(s => s.NameAttribute));
            Assert.Equal(("DejaVu Sans", "DejaVu Serif", "DejaVu Sans"), (read.Styles[0].Font.Name, read.Styles[0].States[0].Font.Name, read.Styles[1].States[0].Font.Name));
            // The compiled font info reaches the import.
            Assert.Equal(new[] { "DejaVu Sans", "DejaVu Serif" }, fontInfo.Families.Select(f => f.Name));

            // One image class per state: found images by their own class, missing ones (named or
            // not) by the placeholder's, each with the id prefix the import looks up in the SWF.
            Assert.Equal(read.Styles.SelectMany(s => s.States), classes.Select(c => c.refState));
            Assert.Equal(new[] { images[0], images[1], images[1], images[0] }.Select(i => "ThemeEditorImgLib_" + i.ImageClassNoPrefix), classes.Select(c => c.className));

            // Controls left out of the theme are not written; slots keep their ids and defaults.
            Assert.Equal(new[] { ("Advanced Button", "Buttons"), ("Panel", "Panels") }, read.Controls.Select(c => (c.NameAttribute, c.CategoryAttribute)));
            Assert.Equal(new[] { ("button", "Button", "7", 7u), ("panel", "Panel", "8", 8u), ("empty", "Unused", "", 0u) },
                read.Controls.SelectMany(c => c.ControlStyles).Select(s => (s.StyleEntity, s.TitleAttribute, string.Join(",", s.StyleIDs), s.DefaultStyleID)));
        }

        [Fact]
        public void ImportReadsXmlWithoutWhitespaceAndSkipsDefaultStyles()
        {
            string xml = Path.Combine(dir, "Compact.xml");
            File.WriteAllText(xml, "<Theme><Description/><Name>Blue</Name><DefaultStyles><Style uid=\"1\"/></DefaultStyles>" +
                "<Styles><Style uid=\"7\"><Font><Name>DejaVu Sans</Name><Size>14</Size><IsBold>true</IsBold></Font></Style></Styles>" +
                "<ImageIdPrefix>Lib_</ImageIdPrefix></Theme>");

            Theme read = new ThemeXmlReader().ReadTheme(xml, new CrestronThemeFontInfo(), null);

            Assert.Equal(("Blue", "Lib_"), (read.Name, read.ImageIdPrefix));
            ThemeFontStyle font = read.Styles.Single().Font;
            Assert.Equal(("DejaVu Sans", 14u, true), (font.Name, font.Size, font.IsBold));
        }

        [Fact]
        public void FontScriptSubstitutesAMissingFamilyOnlyWithAnInstalledOne()
        {
            Theme theme = CompiledTheme();
            theme.Styles[0].States[0].Font.Name = "Missing Font";

            // A substitute that is not installed: the family stays, with nothing embedded.
            string as3 = new FontScript(theme, out ThemeFontReferenceCollection fonts, "No Such Font").AS3;
            Assert.Equal(new[] { ("DejaVu Sans", true), ("Missing Font", false) }, fonts.FontNames.Select(f => (f.Name, f.IsInstalled)));
            Assert.Equal(1, as3.Split("[Embed").Length - 1);
            Assert.DoesNotContain("Missing", as3);

            as3 = new FontScript(theme, out fonts, "DejaVu Serif").AS3;
            Assert.Equal(new[] { "DejaVu Sans", "DejaVu Serif" }, fonts.FontNames.Select(f => f.Name));
            Assert.Contains("DejaVuSerif.ttf'\n,fontFamily  ='DejaVu Serif'", as3);
        }

        [Fact]
        public void CategoriesAndCountsFollowTheControlsInTheTheme()
        {
            var theme = new Theme();
            void Control(string name, string category, bool compile, params uint[] ids)
            {
                var slot = new ThemeControlStyle("slot");
                slot.StyleIDs.AddRange(ids);
                theme.Controls.Add(new ThemeControl { NameAttribute = name, CategoryAttribute = category, WillCompile = compile, ControlStyles = { slot } });
            }
            Control("List", "Z Lists", true, 5, 3);
            Control("Toggle", "Buttons", true, 3, 2, 3);
            Control("Button", "Buttons", false);
            Control("Old", "Deprecated", true, 9);
            Control("Loose", null, true, 8);
            Control("Off", "Hidden", false, 4);
            Control("Empty", "Empty", true);

            // "Button" is always compiled; others only when set to compile and given styles.
            Assert.Equal(new[] { true, true, true, true, true, false, false }, theme.Controls.Select(c => c.IncludeInTheme()));
            // Sorted by element name, without null or "Deprecated" categories, each id once.
            Assert.Equal(new[] { ("Buttons", "Buttons", "3,2"), ("Z Lists", "Z_Lists", "5,3") },
                theme.GenerateStyleListByCategory().Select(c => (c.nameAttribute, c.CategoryEntity, string.Join(",", c.StyleID))));
            // Every listed id counts, of every control.
            Assert.Equal(8, theme.CountReferencedStyles());
        }
    }
}
