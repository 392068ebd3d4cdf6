using System;
using System.Linq;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// The styles list's New and Delete, through the theme calls the list makes.
    /// </summary>
    public class StyleListTests
    {
        /// <summary>
        /// What the list's New command does to the theme.
        /// </summary>
        static ThemeStyle NewStyle(Theme theme)
        {
            var style = new ThemeStyle(theme);
            style.NameAttribute = theme.GetUniqueStyleName("Style");
            style.UIDAttribute = theme.GetUniqueStyleID(1);
            theme.AddStyle(style);
            return style;
        }

        [Fact]
        public void NewStyleTakesANameAndIdNoOtherStyleHas()
        {
            var theme = new Theme();
            Assert.Equal(new[] { (1u, "Style"), (2u, "Style (1)") }, new[] { NewStyle(theme), NewStyle(theme) }.Select(s => (s.UIDAttribute, s.NameAttribute)));

            // Copies left by imports and renames, out of order, with id 1 taken.
            theme = new Theme();
            foreach (var (id, name) in new[] { (4u, "Style (3)"), (1u, "Style"), (9u, "Style (1)") })
                theme.AddStyle(new ThemeStyle(theme) { UIDAttribute = id, NameAttribute = name });
            ThemeStyle made = NewStyle(theme);
            NewStyle(theme);

            Assert.Equal((10u, "Style (4)"), (made.UIDAttribute, made.NameAttribute));
            Assert.Equal(5, theme.Styles.Select(s => s.UIDAttribute).Distinct().Count());
            Assert.Equal(5, theme.Styles.Select(s => s.NameAttribute).Distinct().Count());
        }

        [Fact]
        public void DeletingAUsedStyleStripsEveryCopyOfItsIdFromEverySlot()
        {
            // Style 7 is in the slot of "Advanced Button", twice in a label's slot beside style 8,
            // and in a deprecated control, which does not count as a use.
            Theme theme = ProjectTests.NewTheme();
            theme.AddStyle(new ThemeStyle(theme) { UIDAttribute = 8, NameAttribute = "Blue" });
            var text = new ThemeControlStyle("text") { TitleAttribute = "Text" };
            text.StyleIDs.AddRange(new uint[] { 7, 8, 7 });
            var old = new ThemeControlStyle("button") { TitleAttribute = "Button", DefaultStyleID = 7 };
            old.StyleIDs.Add(7);
            theme.Controls.Add(new ThemeControl { NameAttribute = "Label", CategoryAttribute = "Text", ControlStyles = { text } });
            theme.Controls.Add(new ThemeControl { NameAttribute = "Old Button", CategoryAttribute = "Deprecated", ControlStyles = { old } });

            // The list warns with the usage before it deletes.
            Assert.True(theme.IsStyleInUse(7));
            Assert.Equal(new[] { "Advanced Button (Button)", "Label (Text)", "Old Button (Button)" },
                theme.EnumerateStyleUsage(7).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()));

            theme.DeleteStyleFromTheme(7);

            Assert.Equal(new uint[] { 8 }, theme.Styles.Select(s => s.UIDAttribute));
            Assert.Equal(new uint[] { 99 }, theme.Controls[0].ControlStyles[0].StyleIDs);
            Assert.Equal(new uint[] { 8 }, text.StyleIDs);
            Assert.Empty(old.StyleIDs);
            // A slot whose default was style 7 takes its first remaining id, an emptied slot 0.
            Assert.Equal(99u, theme.Controls[0].ControlStyles[0].DefaultStyleID);
            Assert.Equal(0u, old.DefaultStyleID);
            Assert.False(theme.IsStyleInUse(7));
        }
    }
}
