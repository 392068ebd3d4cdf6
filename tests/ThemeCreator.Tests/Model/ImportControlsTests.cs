using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace ThemeCreator.Tests.Model
{
    /// <summary>
    /// Theme > Import Control Styles, as its dialog drives the view model.
    /// </summary>
    public class ImportControlsTests : IDisposable
    {
        readonly Theme oldTheme = CoreDataSingleton.Instance.ThemeContext;

        public void Dispose()
        {
            CoreDataSingleton.Instance.ThemeContext = oldTheme;
        }

        [Fact]
        public void ImportsAStyleWhoseStateHasNoImage()
        {
            Theme source = ProjectTests.NewTheme();
            source.Styles.Single().States.Single().ImageFilename = null;
            source.Controls.Single().ControlStyles.Single().StyleIDs.Remove(99);
            Theme current = ProjectTests.NewTheme();
            current.Styles.Clear();
            current.Controls.Single().ControlStyles.Single().StyleIDs.Clear();
            CoreDataSingleton.Instance.ThemeContext = current;

            // The constructor groups the rows through WPF's CollectionViewSource, and reading the
            // source project merges the installed controls' WPF thumbnails: neither runs here, so
            // the source theme and its row are handed in as Browse leaves them.
            var vm = (ImportControlsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ImportControlsViewModel));
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(ImportControlsViewModel).GetField("CopiedStyleIDs", flags).SetValue(vm, new Dictionary<uint, uint>());
            typeof(ImportControlsViewModel).GetField("CopiedImageNames", flags).SetValue(vm, new Dictionary<string, string>());
            typeof(ImportControlsViewModel).GetField("ThemeForImport", flags).SetValue(vm, source);
            vm.Controls.Add(new ImportControl(source.Controls.Single(), false) { ToBeImported = true });

            // The Import button's command.
            typeof(ImportControlsViewModel).GetMethod("OnImportControls", flags).Invoke(vm, new object[] { null });

            ThemeStyle imported = current.Styles.Single();
            Assert.Equal(("Red", null), (imported.NameAttribute, imported.States.Single().ImageFilename));
            Assert.Equal(new[] { imported.UIDAttribute }, current.Controls.Single().ControlStyles.Single().StyleIDs);
        }
    }
}
