/*
 * Round-trips themes through ThemeWriter and ThemeReader in a per-test temporary folder. It also
 * checks the project services around saving: template cloning, ThemeFingerprint change detection,
 * the recent-files list kept in Settings, and CoreDataSingleton's version comparison and
 * newer-version lookup. NewTheme is internal and static so the other test classes can start from
 * the same base theme.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Properties;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// Saving, opening, templating, the dirty check, recent files and version order.
    /// </summary>
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, which Dispose deletes along with its contents.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("tc").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// A theme of one style with one state, used by one control slot that also lists an id no
        /// style has.
        /// </summary>
        internal static Theme NewTheme()
        {
            var theme = new Theme();
            var style = new ThemeStyle(theme) { UIDAttribute = 7, NameAttribute = "Red" };
            style.Font.Name = "Verdana";
            var state = new ThemeStyleState(style) { UIDAttribute = 0, NameAttribute = "Pressed", ImageFilename = "red.png" };
            state.Font.Name = "Tahoma";
            style.States.Add(state);
            theme.AddStyle(style);
            // Id 99 has no matching style. The save and reopen test expects it to be gone after
            // the round trip.
            var slot = new ThemeControlStyle("button") { TitleAttribute = "Button", DefaultStyleID = 7 };
            slot.StyleIDs.AddRange(new uint[] { 7, 99 });
            var control = new ThemeControl { NameAttribute = "Advanced Button", CategoryAttribute = "Buttons" };
            control.ControlStyles.Add(slot);
            theme.Controls.Add(control);
            return theme;
        }

        /// <summary>
        /// Both steps must succeed, and the reader's message is shown as the failure text.
        /// </summary>
        Theme SaveAndOpen(Theme theme, string file)
        {
            string path = Path.Combine(dir, file);
            Assert.True(new ThemeWriter().Write(path, theme, out _));
            Assert.True(new ThemeReader().Read(path, out Theme opened, out string msg), msg);
            return opened;
        }

        [Fact]
        public void SavedProjectOpensWithItsContent()
        {
            Theme opened = SaveAndOpen(NewTheme(), "Blue.sgproj");

            // NewTheme sets no name, so the expected "Blue" matches the file name Blue.sgproj.
            Assert.Equal("Blue", opened.Name);
            ThemeStyle style = opened.Styles.Single();
            Assert.Equal((7u, "Red", "Verdana"), (style.UIDAttribute, style.NameAttribute, style.Font.Name));
            ThemeStyleState state = style.States.Single();
            Assert.Equal(("Pressed", "red.png", "Tahoma"), (state.NameAttribute, state.ImageFilename, state.Font.Name));
            ThemeControlStyle slot = opened.Controls.Single().ControlStyles.Single();
            // The unmatched id 99 is not present after reopening.
            Assert.Equal(new uint[] { 7 }, slot.StyleIDs);
            Assert.Equal(7u, slot.DefaultStyleID);
            // The families come from both the style (Verdana) and its state (Tahoma). They are
            // sorted because their order is not part of the check.
            Assert.Equal(new[] { "Tahoma", "Verdana" }, opened.EnumerateReferencedFontFamilies().FontNames.Select(f => f.Name).OrderBy(n => n));
        }

        [Fact]
        public void ReaderAndWriterReportEachCallOnItsOwn()
        {
            var writer = new ThemeWriter();
            var reader = new ThemeReader();
            string path = Path.Combine(dir, "Blue.sgproj");

            // A null theme fails, but the next write on the same writer still succeeds; the same
            // holds for the reader after a missing file.
            Assert.False(writer.Write(path, null, out _));
            Assert.True(writer.Write(path, NewTheme(), out _));
            Assert.False(reader.Read(Path.Combine(dir, "None.sgproj"), out _, out _));
            Assert.True(reader.Read(path, out _, out string msg), msg);
        }

        [Fact]
        public void TemplateGivesStylesWithoutStatesOrId()
        {
            Theme theme = NewTheme();
            theme.ThemeId = Theme.NewId();
            // A control's clone copies its thumbnail, a WPF bitmap that cannot load here.
            theme.Controls.Clear();

            // The template is cloned from the theme and saved with the .sgtmpl extension.
            Theme opened = SaveAndOpen(theme.CloneAsTemplate(), "Mine.sgtmpl");

            // The template has an empty id and a style with no states. The source theme still has
            // its one state afterwards.
            Assert.Equal(string.Empty, opened.ThemeId);
            Assert.Equal("Red", opened.Styles.Single().NameAttribute);
            Assert.Empty(opened.Styles.Single().States);
            Assert.Single(theme.Styles.Single().States);
        }

        [Fact]
        public void FingerprintSeesEditsOnly()
        {
            Theme theme = NewTheme();
            var saved = new ThemeFingerprint(theme);

            // An unchanged theme produces an equal fingerprint, and a single image name change
            // makes them differ.
            Assert.False(saved != new ThemeFingerprint(theme));
            theme.Styles[0].States[0].ImageFilename = "blue.png";
            Assert.True(saved != new ThemeFingerprint(theme));
        }

        [Fact]
        public void RecentFilesKeepOrderWithoutDuplicatesWithinLimit()
        {
            // The list lives in shared settings, so it is cleared first to start from nothing.
            Settings.Default.MRUList = "";
            var mru = new MRUManager(3);
            // With a limit of 3, adding a, b, c, a, d gives d, a, c. The newest comes first,
            // re-adding a moves it to the front without duplicating it, and b drops off.
            foreach (string file in new[] { "a", "b", "c", "a", "d" })
                mru.AddMRUEntry(file);
            mru.StoreMRU();

            // A new manager reads the list back from what StoreMRU saved.
            var reloaded = new MRUManager(3);
            Assert.Equal(new[] { "d", "a", "c" }, reloaded.MRUFileList);
            Assert.Equal("d", reloaded.GetMostRecentFilepath());
        }

        [Fact]
        public void AppVersionOrdersFourPartVersions()
        {
            var core = CoreDataSingleton.Instance;
            Assert.Matches(@"^1\.0\.0\.\d+$", core.AppVersion);
            Assert.Equal(0, core.CompareAppVersionTo(core.AppVersion));
            Assert.True(core.CompareAppVersionTo("1.0.0.0") > 0);
            Assert.True(core.CompareAppVersionTo("0.99.99.99999") > 0);
            Assert.True(core.CompareAppVersionTo("1.0.1.0") < 0);
            // A string that is not a version compares as older than the app version.
            Assert.True(core.CompareAppVersionTo("not a version") > 0);
        }

        [Fact]
        public void VersionCheckAnswersOnlyANewerVersion()
        {
            var core = CoreDataSingleton.Instance;
            string file = Path.Combine(dir, "version.txt");
            // A file URI lets the version check read a local file instead of a web address.
            string address = new Uri(file).AbsoluteUri;

            File.WriteAllText(file, "9.0.0.0\n");
            // The trailing newline is not part of the answer. A version equal to the app's gives
            // null, and so does a missing file.
            Assert.Equal("9.0.0.0", core.GetNewerAppVersion(address));
            File.WriteAllText(file, core.AppVersion);
            Assert.Null(core.GetNewerAppVersion(address));
            File.Delete(file);
            Assert.Null(core.GetNewerAppVersion(address));
        }
    }
}
