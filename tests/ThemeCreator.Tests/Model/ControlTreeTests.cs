/*
 * Exercises the control slot view model (ControlStyle) and the theme's structure update. Each test
 * works against a fresh Theme placed in the shared CoreDataSingleton context. The constructor
 * installs that theme and Dispose restores the previous one, so styles from one test don't reach
 * another. Slots start empty and are filled through PasteStyles. Their per-style rows then expose
 * the Set Default and Remove commands that the tests drive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Views;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// The controls tree's commands: pasting and removing styles in a slot, and updating a
    /// control's structure to the installed one.
    /// </summary>
    public class ControlTreeTests : IDisposable
    {
        readonly Theme theme = new Theme();
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the context before
        /// it is replaced.
        /// </summary>
        readonly Theme oldTheme = CoreDataSingleton.Instance.ThemeContext;

        public ControlTreeTests() => CoreDataSingleton.Instance.ThemeContext = theme;

        public void Dispose() => CoreDataSingleton.Instance.ThemeContext = oldTheme;

        /// <summary>
        /// Adding the style to the theme lets a paste find it by its id.
        /// </summary>
        ThemeStyle NewStyle(uint id)
        {
            var style = new ThemeStyle(theme) { UIDAttribute = id, NameAttribute = "S" + id };
            theme.AddStyle(style);
            return style;
        }

        [Fact]
        public void PasteAddsEachIdOnceAndKeepsOrSetsTheDefault()
        {
            var slot = new ControlStyle(null) { refStyle = new ThemeControlStyle("button") };
            ThemeStyle s7 = NewStyle(7), s8 = NewStyle(8);

            // The clipboard hands back a copy of style 7; the slot links the theme's own. Style 5,
            // deleted from the theme since it was copied, is skipped.
            slot.PasteStyles(new List<ThemeStyle> { new ThemeStyle(theme) { UIDAttribute = 7 }, new ThemeStyle(theme) { UIDAttribute = 5 }, s8, s7 });
            // Pasting 8 again adds nothing: the ids stay [7, 8].
            slot.PasteStyles(new List<ThemeStyle> { s8 });
            Assert.Equal(new uint[] { 7, 8 }, slot.refStyle.StyleIDs);
            Assert.Equal(new[] { s7, s8 }, slot.AssociatedStyles.Select(a => a.refStyle));
            // The slot had no default, so the first id pasted, 7, became the default.
            Assert.Equal(new[] { true, false }, slot.AssociatedStyles.Select(a => a.IsDefault));

            // Set Default then a paste of another style: the chosen default stays.
            slot.AssociatedStyles[1].SetDefaultCommand.Execute(null);
            slot.PasteStyles(new List<ThemeStyle> { NewStyle(9) });
            // 8 was chosen by hand and survives the later paste of 9.
            Assert.Equal(8u, slot.refStyle.DefaultStyleID);
            // Set Default is disabled on the row that is already the default.
            Assert.False(slot.AssociatedStyles[1].SetDefaultCommand.CanExecute(null));
        }

        [Fact]
        public void RemovingTheDefaultMovesItToTheFirstRemainingId()
        {
            var slot = new ControlStyle(null) { refStyle = new ThemeControlStyle("button") };
            slot.PasteStyles(new List<ThemeStyle> { NewStyle(7), NewStyle(8), NewStyle(9) });
            slot.AssociatedStyles[1].SetDefaultCommand.Execute(null);

            // Removing the default 8 from [7, 8, 9] leaves [7, 9] and moves the default to the
            // first remaining id, 7.
            slot.AssociatedStyles[1].RemoveCommand.Execute(null);
            Assert.Equal(new uint[] { 7, 9 }, slot.refStyle.StyleIDs);
            Assert.Equal(new uint[] { 7, 9 }, slot.AssociatedStyles.Select(a => a.StyleID));
            Assert.True(slot.AssociatedStyles[0].IsDefault);

            slot.AssociatedStyles[1].RemoveCommand.Execute(null);
            slot.AssociatedStyles[0].RemoveCommand.Execute(null);
            Assert.Empty(slot.AssociatedStyles);
            // Once the slot is empty, its default falls back to 0.
            Assert.Equal(0u, slot.refStyle.DefaultStyleID);
        }

        [Fact]
        public void UpdatingStructureKeepsIdsOfSlotsStillInstalled()
        {
            // The theme holds style 7 and a "button" slot listing ids 7 and 99 with default 7.
            Theme theme = ProjectTests.NewTheme();
            ThemeControl mine = theme.Controls[0];
            var lost = new ThemeControlStyle("icon");
            lost.StyleIDs.Add(7);
            mine.ControlStyles.Add(lost);
            // The installed control shares the theme control's name, so the two are matched as the
            // same control.
            var installed = new ThemeControl { NameAttribute = mine.NameAttribute, CategoryAttribute = "Buttons", IsInstalled = true };
            // Ids held by the installed control itself do not carry over.
            installed.ControlStyles.Add(new ThemeControlStyle("button") { TitleAttribute = "Button", StyleIDs = { 5 } });
            installed.ControlStyles.Add(new ThemeControlStyle("label") { TitleAttribute = "Label", StyleIDs = { 8 }, DefaultStyleID = 8 });
            List<ThemeControl> installedControls = CoreDataSingleton.Instance.InstalledControls;
            installedControls.Add(installed);
            try
            {
                // Comparing against the installed list flags the control as differing, which
                // enables its Update Structure command.
                theme.CompareInstalledControls(installedControls);
                var control = new Control { refControl = mine };
                Assert.True(control.UpdateStructureCommand.CanExecute(null));

                // The "icon" slot is absent from the installed control, and its id 7 would be
                // lost. Once it is cleared there is no loss, and a control that is not installed
                // never reports one.
                Assert.True(theme.IsDataLossOnUpdateControlStructure(mine));
                lost.StyleIDs.Clear();
                Assert.False(theme.IsDataLossOnUpdateControlStructure(mine));
                Assert.False(theme.IsDataLossOnUpdateControlStructure(new ThemeControl { NameAttribute = "Not Installed" }));

                // The command itself cannot run here: its data-loss question is a WPF dialog.
                theme.UpdateControlStructure(mine);
                // After the update the slots are the installed "button" and "label". "button"
                // keeps this control's ids 7 and 99 and its default 7, while "label" is empty with
                // default 0. The installed 5 and 8 are not copied, and the command turns off
                // again.
                Assert.Equal(new[] { "button", "label" }, mine.ControlStyles.Select(s => s.StyleEntity));
                Assert.Equal(new uint[] { 7, 99 }, mine.ControlStyles[0].StyleIDs);
                Assert.Equal(7u, mine.ControlStyles[0].DefaultStyleID);
                Assert.Empty(mine.ControlStyles[1].StyleIDs);
                Assert.Equal(0u, mine.ControlStyles[1].DefaultStyleID);
                Assert.False(control.UpdateStructureCommand.CanExecute(null));
            }
            finally
            {
                // The installed list is shared, so the control added here is taken out again.
                installedControls.Remove(installed);
            }
        }
    }
}
