/*
 * Tests the images pane's purge and the theme's rename of an image against a theme set as the
 * CoreDataSingleton context. The project path points into a temp folder, and the test creates the
 * Images folder beside the project file for the purge to clean. Dispose puts back the previous
 * context and project path and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// The images pane's purge and the theme's side of a rename in the Images folder.
    /// </summary>
    public class ImageTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temporary folder.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("tc").FullName;
        readonly Theme oldTheme = CoreDataSingleton.Instance.ThemeContext;
        readonly string oldPath = CoreDataSingleton.Instance.ThemeContextFilePath;

        public void Dispose()
        {
            CoreDataSingleton.Instance.ThemeContext = oldTheme;
            CoreDataSingleton.Instance.ThemeContextFilePath = oldPath;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// NewTheme's style (red.png) plus a second style whose states use green.png and red.png.
        /// </summary>
        static Theme TwoStyleTheme()
        {
            Theme theme = ProjectTests.NewTheme();
            var style = new ThemeStyle(theme) { UIDAttribute = 8, NameAttribute = "Green" };
            style.States.Add(new ThemeStyleState(style) { UIDAttribute = 0, NameAttribute = "Up", ImageFilename = "green.png" });
            style.States.Add(new ThemeStyleState(style) { UIDAttribute = 1, NameAttribute = "Down", ImageFilename = "red.png" });
            theme.AddStyle(style);
            return theme;
        }

        [Fact]
        public void PurgeDeletesOnlyImagesNoStateOrPreviewUses()
        {
            Theme theme = TwoStyleTheme();
            theme.PreviewImageFilename = "preview.png";
            string images = Directory.CreateDirectory(Path.Combine(dir, "Images")).FullName;
            // blue.png and red.png.bak are used by no state and not by the preview. red.png.bak
            // shows that a name starting with a used name still counts as unused.
            foreach (string name in new[] { "red.png", "green.png", "preview.png", "blue.png", "red.png.bak" })
                File.WriteAllBytes(Path.Combine(images, name), new byte[1]);
            CoreDataSingleton.Instance.ThemeContext = theme;
            CoreDataSingleton.Instance.ThemeContextFilePath = Path.Combine(dir, "Blue.sgproj");

            new ProjectImagesViewModel().PurgeUnusedImages();

            // Sorted ordinally because Directory.GetFiles returns files in no set order.
            Assert.Equal(new[] { "green.png", "preview.png", "red.png" }, Directory.GetFiles(images).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void RenameUpdatesEveryStateOfTheOldNameOnly()
        {
            Theme theme = TwoStyleTheme();

            theme.UpdateProjectImageReference("red.png", "crimson.png");

            // red.png is used by style 7's "Pressed" and style 8's "Down"; both are renamed, while
            // "Up" keeps green.png.
            Assert.Equal(new[] { "crimson.png", "green.png", "crimson.png" }, theme.Styles.SelectMany(s => s.States).Select(s => s.ImageFilename));
        }
    }
}
