using System;
using System.Windows;
using Zenvatix.Apps.ThemeCreator.UI;
using System.Windows.Input;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// View model of the product identifier dockable pane.
    /// </summary>
    public class ThemePropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// Get product description attribute
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Theme types attribute
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Product version
        /// </summary>
        public uint Version { get; set; }

        /// <summary>
        /// Product ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Design studio version
        /// </summary>
        public string DesignVersion { get; set; }

        /// <summary>
        /// Editor version
        /// </summary>
        public uint EdVersion { get; set; }

        /// <summary>
        /// Original export date
        /// </summary>
        public string CompileDate { get; set; }

        /// <summary>
        /// Origianl app
        /// </summary>
        public string OriginalApp { get; set; }

        /// <summary>
        /// Origianl app version
        /// </summary>
        public string OriginalAppVersion { get; set; }

        /// <summary>
        /// Last app
        /// </summary>
        public string LastSavedApp { get; set; }

        /// <summary>
        /// Last app version
        /// </summary>
        public string LastSavedAppVersion { get; set; }


        /// <summary>
        /// Font family
        /// </summary>
        public string DefaultFontFamily { get; set; }

        /// <summary>
        /// Font size
        /// </summary>
        public int DefaultFontSize { get; set; }

        /// <summary>
        /// Font is bold
        /// </summary>
        public bool DefaultFontIsBold { get; set; }

        /// <summary>
        /// Font is italic
        /// </summary>
        public bool DefaultFontIsItalic { get; set; }

        /// <summary>
        /// Font colour
        /// </summary>
        public string DefaultFontColour { get; set; }


        /// <summary>
        /// Button to change the font family
        /// </summary>
        public DelegateCommand FontFamilyCommand { get; set; }


        /// <summary>
        /// Button to open colour dialog
        /// </summary>
        public DelegateCommand FontColourCommand { get; set; }


        /// <summary>
        /// constructor
        /// </summary>
        public ThemePropertiesViewModel()
        {
            // The commands are created before the theme check, so the buttons work even when no
            // theme is loaded.
            this.FontFamilyCommand = new DelegateCommand(OnSelectFontFamily);

            this.FontColourCommand = new DelegateCommand(OnSelectFontColour);

            // The theme is read once, when the view model is built; later changes to the theme are
            // not picked up by this instance.
            var appVm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            if (appVm.CurrentTheme != null)
            {
                this.Description = appVm.CurrentTheme.Description;
                this.Group = appVm.CurrentTheme.ThemeGroup;
                this.Version = appVm.CurrentTheme.Version;
                this.Id = appVm.CurrentTheme.ThemeId;
                this.DesignVersion = appVm.CurrentTheme.DesignStudioVersion;
                this.EdVersion = appVm.CurrentTheme.ThemeEditorVersion;
                this.CompileDate = appVm.CurrentTheme.CompileDate;
                this.OriginalApp = appVm.CurrentTheme.Metadata.OriginalSourceApp;
                this.OriginalAppVersion = appVm.CurrentTheme.Metadata.OriginalSourceAppVersion;
                this.LastSavedApp = appVm.CurrentTheme.Metadata.LastSavedByApp;
                this.LastSavedAppVersion = appVm.CurrentTheme.Metadata.LastSavedByAppVersion;

                this.DefaultFontFamily = appVm.CurrentTheme.ProjectDefaults.FontFamily;
                this.DefaultFontSize = appVm.CurrentTheme.ProjectDefaults.FontSize;
                this.DefaultFontIsBold = appVm.CurrentTheme.ProjectDefaults.FontIsBold;
                this.DefaultFontIsItalic = appVm.CurrentTheme.ProjectDefaults.FontIsItalic;
                this.DefaultFontColour = appVm.CurrentTheme.ProjectDefaults.FontColour;
            }
            else
            {
                // These placeholder values show in the pane when there is no theme; SaveProperties
                // writes nothing back in that case.
                this.Description = "Theme invalid";
                this.Group = "Theme invalid";
                this.Version = 0;
                this.Id = "0";
                this.DesignVersion = "Theme invalid";
                this.EdVersion = 0;
                this.CompileDate = "Theme invalid";
                this.OriginalApp = "Theme invalid";
                this.OriginalAppVersion = "0.0.0.0";
                this.LastSavedApp = "Theme invalid";
                this.LastSavedAppVersion = "0.0.0.0";

                this.DefaultFontFamily = "Theme invalid";
                this.DefaultFontSize = 0;
                this.DefaultFontIsBold = false;
                this.DefaultFontIsItalic = false;
                // This is an ARGB hex string with full alpha, which is opaque black.
                this.DefaultFontColour = "#FF000000";
            }
        }

        /// <summary>
        /// Commit changes
        /// </summary>
        public void SaveProperties()
        {
            var appVm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            if (appVm.CurrentTheme != null)
            {
                // Only the description, group, version and default font are written back; Id, the
                // version strings, the compile date and the app metadata are shown read-only.
                appVm.CurrentTheme.Description = this.Description;
                appVm.CurrentTheme.ThemeGroup = this.Group;
                appVm.CurrentTheme.Version = this.Version;

                appVm.CurrentTheme.ProjectDefaults.FontFamily = this.DefaultFontFamily;
                appVm.CurrentTheme.ProjectDefaults.FontSize = this.DefaultFontSize;
                appVm.CurrentTheme.ProjectDefaults.FontIsBold = this.DefaultFontIsBold;
                appVm.CurrentTheme.ProjectDefaults.FontIsItalic = this.DefaultFontIsItalic;
                appVm.CurrentTheme.ProjectDefaults.FontColour = this.DefaultFontColour;
            }
        }


        /// <summary>
        /// Show font picker dialog
        /// </summary>
        private void OnSelectFontFamily(Object sender)
        {
            FontPickerDialog dlg = new FontPickerDialog();
            if (dlg.ShowDialog() == true)
            {
                // The picked family is stored only in this view model and reaches the theme only
                // when SaveProperties runs.
                this.DefaultFontFamily = ((FontPickerViewModel)dlg.DataContext).SelectedFamily;

                // The auto-properties raise no change notice, so the view needs this explicit
                // raise to show the new family.
                RaisePropertyChanged("DefaultFontFamily");
            }
        }


        /// <summary>
        /// Show colour picker dialog
        /// </summary>
        private void OnSelectFontColour(Object sender)
        {
            var colorDialog = new ColourPickerDialog();

            // The mouse position is taken relative to the main window and then turned into the
            // screen coordinates, in device-independent units, that window Top/Left take.
            Point point = Mouse.GetPosition(Application.Current.MainWindow); // Want mouse position of app the dialog belongs to
            point = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice.Transform(Application.Current.MainWindow.PointToScreen(point));
            colorDialog.Top = point.Y; // place near mouse position
            colorDialog.Left = point.X; // as well

            colorDialog.StartingColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DefaultFontColour);

            // without owner it opens in WPFs default position
            if (colorDialog.ShowDialog() == true)
            {
                // Color.ToString gives the "#AARRGGBB" form the project defaults hold.
                this.DefaultFontColour = colorDialog.SelectedColor.ToString();
                RaisePropertyChanged("DefaultFontColour");
            }
        }
    }
}
