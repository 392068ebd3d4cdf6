/*
 * Drives ThemeStyle's checked setters as the property grid would, and checks that a rejected
 * change leaves the style as it was while an accepted one reaches control slots and states. It
 * also checks the RGB to HSV conversion behind the colour picker. Each test gets a fresh instance,
 * whose constructor makes a new theme, adds style Blue with id 8 and installs the theme as the
 * shared CoreDataSingleton context; Dispose puts the earlier context back.
 */
using System;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Controls;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// The style edits of the property grid, through the ThemeStyle changes its view model calls,
    /// and the colour maths behind its colour field's picker.
    /// </summary>
    public class PropertyGridTests : IDisposable
    {
        readonly Theme theme = ProjectTests.NewTheme();
        /// <summary>
        /// Read during construction, before the constructor replaces the context, so Dispose can
        /// restore it.
        /// </summary>
        readonly Theme oldTheme = CoreDataSingleton.Instance.ThemeContext;

        public void Dispose() => CoreDataSingleton.Instance.ThemeContext = oldTheme;

        public PropertyGridTests()
        {
            CoreDataSingleton.Instance.ThemeContext = theme;
            theme.AddStyle(new ThemeStyle(theme) { UIDAttribute = 8, NameAttribute = "Blue" });
        }

        [Fact]
        public void StyleNameAndIdMustBeFreeAndTheIdMovesToEverySlot()
        {
            ThemeStyle red = theme.Styles[0];
            // A slot listing id 7 under a different default, 3, shows that a slot's default
            // changes only when it equals the old id.
            var slot = new ThemeControlStyle("button") { DefaultStyleID = 3 };
            slot.StyleIDs.Add(7);
            var other = new ThemeControl { NameAttribute = "Small Button" };
            other.ControlStyles.Add(slot);
            theme.Controls.Add(other);
            string msg = "";

            Assert.False(red.ChangeName(" ", ref msg));
            Assert.False(red.ChangeName("Blue", ref msg));
            Assert.False(red.ChangeID(8, ref msg));
            Assert.Equal(("Red", 7u), (red.NameAttribute, red.UIDAttribute));

            Assert.True(red.ChangeName("Green", ref msg));
            Assert.True(red.ChangeID(12, ref msg));
            Assert.Equal(("Green", 12u), (red.NameAttribute, red.UIDAttribute));
            // The theme's own first slot ends as 12 and 99 with default 12, so its entry for 7 was
            // rewritten in place.
            ThemeControlStyle first = theme.Controls[0].ControlStyles[0];
            Assert.Equal(new uint[] { 12, 99 }, first.StyleIDs);
            Assert.Equal(12u, first.DefaultStyleID);
            Assert.Equal(new uint[] { 12 }, slot.StyleIDs);
            Assert.Equal(3u, slot.DefaultStyleID);
        }

        [Fact]
        public void StyleFontSizeMovesOnlyTheStatesThatFollowedIt()
        {
            ThemeStyle red = theme.Styles[0];
            red.Font.Size = 12;
            // State 0 matches the style's size of 12 and so follows it; the added state has its
            // own size of 18 and must keep it.
            red.States[0].Font.Size = 12;
            var own = new ThemeStyleState(red);
            own.Font.Size = 18;
            red.States.Add(own);
            string msg = "";

            Assert.True(red.ChangeFontSize(14, ref msg, false));

            Assert.Equal((14u, 14u, 18u), (red.Font.Size, red.States[0].Font.Size, own.Font.Size));
        }

        [Fact]
        public void DefaultSizeCannotPassTheMaximum()
        {
            ThemeStyle red = theme.Styles[0];
            red.ScalingConstraint.MaxWidth = 100;
            red.ScalingConstraint.MaxHeight = 50;
            string msg = "";

            Assert.False(red.ChangeDefaultWidth(101, ref msg));
            Assert.False(red.ChangeDefaultHeight(51, ref msg));
            Assert.True(red.ChangeDefaultWidth(80, ref msg));
            Assert.True(red.ChangeDefaultHeight(40, ref msg));
            // With the defaults now at 80 and 40, maxima of 79 and 39 would fall below them, so
            // these are rejected and all four values stay as set.
            Assert.False(red.ChangeMaxWidth(79, ref msg));
            Assert.False(red.ChangeMaxHeight(39, ref msg));

            ThemeStyleScaling size = red.ScalingConstraint;
            Assert.Equal((80u, 40u, 100u, 50u), (size.DefaultWidth, size.DefaultHeight, size.MaxWidth, size.MaxHeight));
        }

        [Fact]
        public void ColourPickerReadsRedGreenBlueInTheUsualOrder()
        {
            // Green and blue differ, so swapping them would give hue 210.
            HsvColour hsv = ColourUtilities.ConvertRgbToHsv(51, 153, 102);

            // Green 153 is the maximum and red 51 the minimum, so delta is 102, hue is 120 + 60 ×
            // (102 − 51) / 102 = 150, and value is 153 / 255 = 0.6.
            Assert.Equal(150, hsv.H, 6);
            Assert.Equal(0.6, hsv.V, 6);
        }
    }
}
