using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// What the style document's drop handler does to the style: images dropped as states, and
    /// states reordered.
    /// </summary>
    public class StyleDocumentTests
    {
        /// <summary>
        /// A style whose states are named and uid'd in order, each with the image "name.png".
        /// </summary>
        static ThemeStyle NewStyle(params string[] names)
        {
            var style = new ThemeStyle();
            foreach (string name in names)
                style.States.Add(new ThemeStyleState(style) { NameAttribute = name, ImageFilename = name + ".png" });
            style.ReorderStateUIDs();
            return style;
        }

        /// <summary>
        /// Project images as the images pane drags them.
        /// </summary>
        static List<ProjectImage> Images(params string[] paths) => paths.Select(path => new ProjectImage(path)).ToList();

        static void AssertStates(ThemeStyle style, params (string Name, string Image)[] expected)
        {
            Assert.Equal(expected, style.States.Select(s => (s.NameAttribute, s.ImageFilename)));
            Assert.Equal(Enumerable.Range(0, style.States.Count).Select(i => (uint)i), style.States.Select(s => s.UIDAttribute));
        }

        [Fact]
        public void DroppedImagesBecomeStatesAtTheDropIndex()
        {
            ThemeStyle style = NewStyle("Normal", "Pressed");

            style.AddStatesFromProjectImagesAtIndex(Images("/src/Hover.png", "/src/Off.jpg"), 1);

            AssertStates(style, ("Normal", "Normal.png"), ("Hover", "Hover.png"), ("Off", "Off.jpg"), ("Pressed", "Pressed.png"));
        }

        [Fact]
        public void CtrlDropReplacesImagesFromTheTargetOnAndAppendsPastTheEnd()
        {
            ThemeStyle style = NewStyle("Normal", "Pressed", "Off");

            style.UpdateStatesFromProjectImagesAtIndex(Images("/src/a.png", "/src/b.png", "/src/c.png"), 1);

            AssertStates(style, ("Normal", "Normal.png"), ("Pressed", "a.png"), ("Off", "b.png"), ("c", "c.png"));
        }

        [Fact]
        public void ReorderMovesTheStateAndRenumbers()
        {
            // Down: the insert index counts the source still in place (after B is index 2).
            ThemeStyle style = NewStyle("A", "B", "C");
            style.ReorderState(0, 2);
            AssertStates(style, ("B", "B.png"), ("A", "A.png"), ("C", "C.png"));

            // Up: to the top.
            style.ReorderState(2, 0);
            AssertStates(style, ("C", "C.png"), ("B", "B.png"), ("A", "A.png"));
        }
    }
}
