using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using System.Diagnostics;
using Zenvatix.Apps.Generic.Model;
using Zenvatix.Apps.Generic.Utility;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Properties;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.ViewModels;
using Xceed.Wpf.AvalonDock;
using System.Runtime.InteropServices;
using Zenvatix.Apps.ThemeCreator.UI.Views;

namespace Zenvatix.Apps.ThemeCreator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [Guid("1274C135-08E5-4825-9378-AF3423C93C23")]
    [LicenseProvider(typeof(ZenvatixLicenceProvider))]
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The default project extension
        /// </summary>
        static string sDefaultProjectExt = "sgproj";

        /// <summary>
        /// The project filter string
        /// </summary>
        static string sProjectFilter = "Theme Creator Theme Project (*.sgproj)|*.sgproj|All Files (*.*)|*.*||";

        /// <summary>
        /// Working copy of the saved placement, corrected against the virtual screen before being
        /// applied to the window.
        /// </summary>
        double _windowTop;
        double _windowLeft;

        double _windowWidth;
        double _windowHeight;
        WindowState _windowState;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // The saved placement is copied into fields and corrected there before anything is
            // applied to the window.
            _windowTop = Settings.Default.WindowTop;
            _windowLeft = Settings.Default.WindowLeft;
            _windowHeight = Settings.Default.WindowHeight;
            _windowWidth = Settings.Default.WindowWidth;
            _windowState = Settings.Default.WindowState;

            // Size must be clamped before the position is adjusted, because the move-into-view
            // step uses the clamped height and width. After clamping, screen size minus window
            // size is never negative.
            WindowSizeToFit();
            WindowMoveIntoView();

            Height = _windowHeight;
            Width = _windowWidth;
            Top = _windowTop;
            Left = _windowLeft;
            // The state is applied after size and position.
            WindowState = _windowState;
        }

        /// <summary>
        /// Ensures that the size of the window does not exceed the size of the virtual screen.
        /// This should be the overall area of all displays
        /// </summary>
        public void WindowSizeToFit()
        {
            if (_windowHeight > SystemParameters.VirtualScreenHeight)
            {
                _windowHeight = SystemParameters.VirtualScreenHeight;
            }

            if (_windowWidth > SystemParameters.VirtualScreenWidth)
            {
                _windowWidth = SystemParameters.VirtualScreenWidth;
            }
        }

        /// <summary>
        /// Adjusts the position of the window, if required, so that it is visible on a display attached to the machine.
        /// This is the virtual screen, which may consist of one or more displays.
        /// </summary>
        public void WindowMoveIntoView()
        {
            // Keep at least half the window's height on the virtual screen; otherwise pull it up
            // so its bottom edge meets the screen's bottom edge. With a 1080-high screen at top 0,
            // a saved top of 900 and a height of 400, 900 + 200 = 1100 > 1080, so the top becomes
            // 1080 - 400 = 680.
            if (_windowTop + (_windowHeight / 2) > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                _windowTop = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - _windowHeight;
            }

            // Same rule horizontally. With a 1920-wide screen at left 0, a saved left of 1800 and a
            // width of 600, 1800 + 300 = 2100 > 1920, so the left becomes 1920 - 600 = 1320.
            if (_windowLeft + (_windowWidth / 2) > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                _windowLeft = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - _windowWidth;
            }

            // Runs after the adjustments above, so a saved top above the virtual screen, or one
            // pushed above it, ends at its top edge. A display left of or above the primary one
            // gives the virtual screen a negative origin, so a negative position can be valid.
            if (_windowTop < SystemParameters.VirtualScreenTop)
            {
                _windowTop = SystemParameters.VirtualScreenTop;
            }

            if (_windowLeft < SystemParameters.VirtualScreenLeft)
            {
                _windowLeft = SystemParameters.VirtualScreenLeft;
            }
        }

        /// <summary>
        /// The XAML has been loaded by now, including the view model set as DataContext and the
        /// named pane controls, so both can be wired up here.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            ((ApplicationViewModel)DataContext).ParentWindow = this;
            var vm = (ApplicationViewModel)DataContext;

            try
            {
                // Validate throws when no licence can be granted. Failure shows the message and
                // requests shutdown.
                CoreDataSingleton.Instance.ActiveLicence = (ZenvatixLicence)LicenseManager.Validate(typeof(MainWindow), this);
            }
            catch (Exception lde)
            {
                // Unsuccessful validation
                var result = MessageDialog.Show("Licence Validation Failed",
                    "The application will now terminate.", lde.Message, MessageIcon.Error, MessageButton.Ok);

                Application.Current.Shutdown();
            }

            if (CoreDataSingleton.Instance.ActiveLicence.IsValidForThisMachine() == false)
            {
                // Unsuccessful validation
                var result = MessageDialog.Show("Licence Validation Failed",
                    "The licence file is not valid for this machine.", "Please re-register your product. The product will now run in unlicenced mode.",
                    MessageIcon.Error, MessageButton.Ok);
            }

            // The view model is given its events and pane controls before any project data is
            // read, and the views are refreshed only after controls and the startup project are
            // loaded.
            vm.OnCompile += OnCompileHandler;
            vm.OnSave += OnSaveHandler;
            vm.ControlsByCategory = controlsUserControl;
            vm.StylesList = stylesUserControl;
            vm.ProjectImages = imagesUserControl;
            vm.ProjectImages.SetMainWindow(this);

            vm.ControlReference.ReadControls();
            vm.InitialiseStartupProject();
            vm.CheckForNewVersion();

            controlsUserControl.UpdateControlsByCategory();
            stylesUserControl.UpdateStyles();
        }

        /// <summary>
        /// When the window is closed - prompt for save if required
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (((ApplicationViewModel)DataContext).IsDirty)
            {
                var result = MessageDialog.Show("Unsaved Changes", "The current project has unsaved changes.", "Do you want to save these first?",
                    MessageIcon.Question, MessageButton.YesNoCancel);
                switch (result)
                {
                    case MessageButton.Yes:
                        // Save as the Save command does: re-save with the same path & file name,
                        // or go through Save As when the project has no file yet
                        OnSaveHandler();
                        break;

                    case MessageButton.No:
                        break;

                    default:
                        // Cancelling returns before the settings are saved and before image
                        // watching is stopped, so the window stays open unchanged.
                        e.Cancel = true;
                        return;
                }
            }

            // Stop Watching before settings are saved
            imagesUserControl.StopWatching();

            // The placement is not stored while minimized, so the last non-minimized placement is
            // kept and the next start does not open minimized.
            if (WindowState != WindowState.Minimized)
            {
                Settings.Default.WindowTop = Top;
                Settings.Default.WindowLeft = Left;
                Settings.Default.WindowHeight = Height;
                Settings.Default.WindowWidth = Width;
                Settings.Default.WindowState = WindowState;
            }

            Settings.Default.Save();

            base.OnClosing(e);
        }

        /// <summary>
        /// Gets the file path and type.
        /// </summary>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        /// <param name="isVtzProj">if set to <c>true</c> [is VTZ proj].</param>
        /// <param name="isTCProj">if set to <c>true</c> [is TC proj].</param>
        /// <param name="isC3Theme">if set to <c>true</c> [is core3_theme].</param>
        /// <returns></returns>
        private string GetFilePathAndType(DragEventArgs e, out bool isVtzProj, out bool isTCProj, out bool isC3Theme)
        {
            isVtzProj = false;
            isTCProj = false;
            isC3Theme = false;

            string path = null;

            // When the drop carries no file list, all flags stay false and null is returned.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                // An empty drop list leaves the path null. Path.GetExtension(null) returns null,
                // so no flag is set and null is returned.
                if (droppedFiles.Length != 0)
                    path = droppedFiles[0];

                // Extension comparison is case-sensitive, so ".ZIP" or ".SGPROJ" sets no flag.
                // Only the first dropped file is examined.
                if ((Path.GetExtension(path) == ".vtz") || (Path.GetExtension(path) == ".zip"))
                    isVtzProj = true;
                else if (Path.GetExtension(path) == ".sgproj")
                    isTCProj = true;
                else if (Path.GetExtension(path) == ".core3_theme")
                    isC3Theme = true;
            }

            return path;
        }

        #region Menu Commands

        private void OnNewTheme(object sender, RoutedEventArgs e)
        {
            MessageButton result;
            // When SaveDirtyProject returns false, the command stops without touching the current
            // project or the image watcher.
            if (!((ApplicationViewModel)DataContext).SaveDirtyProject(out result))
            {
                return;
            }

            // Watching is paused while the dialog may replace the project, and resumed however the
            // dialog ends.
            imagesUserControl.StopWatching();

            var dlg = new NewThemeDialog { Owner = this };
            dlg.ShowDialog();

            imagesUserControl.StartWatching();
        }

        private void OnImportTheme(object sender, RoutedEventArgs e)
        {
            MessageButton result;
            if (!((ApplicationViewModel)DataContext).SaveDirtyProject(out result))
            {
                return;
            }

            ApplicationViewModel appVM = (ApplicationViewModel)DataContext;

            ImportThemeDialog dlg = new ImportThemeDialog();
            ((ImportThemeViewModel)dlg.DataContext).refApp = appVM;   // Prepare the DataContext so that it has a reference to the current ApplicationViewModel
            dlg.Owner = this;

            // The watcher is paused before the dialog can change the project, and follows the open
            // project however the dialog ends.
            imagesUserControl.StopWatching();

            // Display the Import Theme dialog
            dlg.ShowDialog();
            imagesUserControl.StartWatching();
        }

        void OnCompileHandler(bool saveOnComplete)
        {
            var viewModel = (ApplicationViewModel)DataContext;

            String message = String.Empty;
            // IsCompilable fills the message with the reason, which is shown as the dialog detail.
            if (!viewModel.IsCompilable(ref message))
            {
                var r = MessageDialog.Show("Cannot Compile", "The theme cannot be compiled.", message, MessageIcon.Warning, MessageButton.Ok);
                return;
            }

            var dlg = new CompileThemeDialog { Owner = this };
            dlg.ShowDialog();

            // When requested, the project is saved to the last project path after the compile
            // dialog closes.
            if (saveOnComplete)
            {
                viewModel.SaveAsProject(Settings.Default.LastProjectFilepath, false);
            }
        }

        private void OnOpenTheme(object sender, RoutedEventArgs e)
        {
            MessageButton result;
            if (!((ApplicationViewModel)DataContext).SaveDirtyProject(out result))
            {
                return;
            }

            OpenFileDialog dlg = new OpenFileDialog();

            // Stop watching active project's image before a possible change or open of a project
            imagesUserControl.StopWatching();

            try
            {
                // Path.GetDirectoryName throws ArgumentException for an empty path, which is the
                // value before any project has been saved.
                dlg.InitialDirectory = Path.GetDirectoryName(Settings.Default.LastProjectFilepath);
            }
            catch (ArgumentException)
            {
                // Default project file location has not been defined
                dlg.InitialDirectory = "";
            }

            dlg.DefaultExt = sDefaultProjectExt;
            dlg.Filter = sProjectFilter;
            dlg.Title = "Open Theme";
            var res = dlg.ShowDialog();

            if (res.GetValueOrDefault())
            {
                OpenThemeFile(dlg.FileName);
            }
            else
            {
                imagesUserControl.StartWatching();
            }
        }

        private void OpenThemeFile(string filepath)
        {
            var viewModel = (ApplicationViewModel)DataContext;

            try
            {
                // Exceptions from opening are reported.
                viewModel.OpenProject(filepath, false);
            }
            catch (Exception ex)
            {
                MessageDialog.Show("Open Project Error", "Couldn't read the project file.", ex.Message, MessageIcon.Error);
            }

            // Start watching the open project's images, the new one or, if the open failed, the old.
            imagesUserControl.StartWatching();
        }

        /// <summary>
        /// A project file dropped on the window opens as Open Theme does; a compiled theme opens
        /// the Import Theme dialog with that file chosen.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            string path = GetFilePathAndType(e, out bool isVtzProj, out bool isTCProj, out bool isC3Theme);

            if (isTCProj)
            {
                MessageButton result;
                if (!((ApplicationViewModel)DataContext).SaveDirtyProject(out result))
                {
                    return;
                }

                imagesUserControl.StopWatching();
                OpenThemeFile(path);
            }
            else if (isC3Theme)
            {
                Settings.Default.ImportCompiledThemeFilepath = path;
                OnImportTheme(sender, e);
            }
        }

        void OnSaveHandler()
        {
            string filePath = Settings.Default.LastProjectFilepath;

            // An empty path means the project has no file yet, so Save goes through the Save As
            // dialog.
            if (filePath == "")
            {
                OnSaveAsTheme(null, null);
            }
            else
            {
                var viewModel = (ApplicationViewModel)DataContext;
                viewModel.SaveAsProject(filePath, false);
            }
        }

        /// <summary>
        /// Called on Save As menu 
        /// This is the UI Click Name
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnSaveAsTheme(object sender, RoutedEventArgs e)
        {
            // Stop watching before showing dialog and potentially moving images within project folders
            imagesUserControl.StopWatching();

            var dlg = new SaveAsThemeDialog { Owner = this };
            dlg.ShowDialog();

            // Resumes watching however the dialog was closed.
            imagesUserControl.StartWatching();
        }

        /// <summary>
        /// Called when User wants to import images for the project.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnImportImages(object sender, RoutedEventArgs e)
        {
            var viewModel = (ApplicationViewModel)DataContext;
            viewModel.ImportImages();
        }

        /// <summary>
        /// Called when exit command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnExit(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Called when theme properties command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnThemeProperties(object sender, RoutedEventArgs e)
        {
            var dlg = new ThemePropertiesDialog { Owner = this };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Called when open settings command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnOpenSettings(object sender, RoutedEventArgs e)
        {
            var dlg = new SettingsDialog { Owner = this };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Called when refresh controls command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnRefreshControls(object sender, RoutedEventArgs e)
        {
            var viewModel = (ApplicationViewModel)DataContext;
            // Controls are reloaded in the view model before the tree is rebuilt from them.
            viewModel.ReloadControls();
            controlsUserControl.UpdateControlsByCategory();
        }

        /// <summary>
        /// Called when font management command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnFontManagement(object sender, RoutedEventArgs e)
        {
            var dlg = new FontManagementDialog { Owner = this };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Called when control styles import command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnControlStylesImport(object sender, RoutedEventArgs e)
        {
            var dlg = new ImportControlsDialog { Owner = this };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Called when toggle control window command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnToggleControlsWindow(object sender, RoutedEventArgs e)
        {
            // A hidden pane is restored by Show, and a visible one is hidden. This menu item never
            // closes the pane for good.
            if (controlsPane.IsHidden)
            {
                controlsPane.Show();
            }
            else
            {
                controlsPane.Hide();
            }
        }

        /// <summary>
        /// Called when toggle styles window command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnToggleStylesWindow(object sender, RoutedEventArgs e)
        {
            if (stylesPane.IsHidden)
            {
                stylesPane.Show();
            }
            else
            {
                stylesPane.Hide();
            }
        }

        /// <summary>
        /// Called when toggle images window command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnToggleImagesWindow(object sender, RoutedEventArgs e)
        {
            if (imagesPane.IsHidden)
            {
                imagesPane.Show();
            }
            else
            {
                imagesPane.Hide();
            }
        }

        /// <summary>
        /// Called when toggle property window command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnTogglePropertyWindow(object sender, RoutedEventArgs e)
        {
            if (propertyPane.IsHidden)
            {
                propertyPane.Show();
            }
            else
            {
                propertyPane.Hide();
            }
        }

        /// <summary>
        /// Called when open online help command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnOpenOnlineHelp(object sender, RoutedEventArgs e)
        {
            var url = "http://www.themecreator-vendor.example/themecreator/tc-user-guide.html";

            try
            {
                // Process.Start opens the address through the shell, normally in the default
                // browser.
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                const int ERROR_FILE_NOT_FOUND = -2147467259;
                // Only this error code is reported. Any other Win32Exception is caught and not
                // reported.
                if (ex.ErrorCode == ERROR_FILE_NOT_FOUND)
                {
                    // file not found error
                    var result = MessageDialog.Show("Error Loading Help",
                                                "The request for help could not be completed.",
                                                ex.Message, MessageIcon.Error, MessageButton.Ok);
                }
            }
            catch (Exception ex)
            {
                // Any other failure reports the exception message.
                var result = MessageDialog.Show("Error Loading Help",
                    "The request for help could not be completed.",
                    ex.Message, MessageIcon.Error, MessageButton.Ok);
            }
        }

        /// <summary>
        /// Called when open online issues FAQ command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnOpenOnlineIssuesFAQ(object sender, RoutedEventArgs e)
        {
            var url = "http://www.themecreator-vendor.example/themecreator/tc-issues-faq.html";

            try
            {
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                const int ERROR_FILE_NOT_FOUND = -2147467259;
                // Only this error code is reported. Any other Win32Exception is caught and not
                // reported.
                if (ex.ErrorCode == ERROR_FILE_NOT_FOUND)
                {
                    // file not found error
                    var result = MessageDialog.Show("Error Loading FAQ",
                                                "The request for the FAQ could not be completed.",
                                                ex.Message, MessageIcon.Error, MessageButton.Ok);
                }
            }
            catch (Exception ex)
            {
                var result = MessageDialog.Show("Error Loading FAQ",
                    "The request for the FAQ could not be completed.",
                    ex.Message, MessageIcon.Error, MessageButton.Ok);
            }
        }

        /// <summary>
        /// Called when open online purchase command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnOpenOnlinePurchase(object sender, RoutedEventArgs e)
        {
            var url = "http://www.themecreator-vendor.example/index.php?option=com_hikashop&instCtrl=product&task=show&cid=54&name=theme-creator&Itemid=131";

            try
            {
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                const int ERROR_FILE_NOT_FOUND = -2147467259;
                // Only this error code is reported. Any other Win32Exception is caught and not
                // reported.
                if (ex.ErrorCode == ERROR_FILE_NOT_FOUND)
                {
                    // file not found error
                    var result = MessageDialog.Show("Error Loading Shop",
                                                "The request for the Zenvatix shop could not be completed.",
                                                ex.Message, MessageIcon.Error, MessageButton.Ok);
                }
            }
            catch (Exception ex)
            {
                var result = MessageDialog.Show("Error Loading Shop",
                    "The request for the Zenvatix shop could not be completed.",
                    ex.Message, MessageIcon.Error, MessageButton.Ok);
            }
        }

        /// <summary>
        /// Called when register product command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnRegister(object sender, RoutedEventArgs e)
        {
            // The register dialog is shown non-modally, so this call returns before the dialog is
            // closed.
            new RegisterProductDialog { Owner = this }.Show();

            if (CoreDataSingleton.Instance.ActiveLicence.IsValidForThisMachine() == false)
            {
                // Unsuccessful validation
                var result = MessageDialog.Show("Licence Validation Failed",
                    "The licence file is not valid for this machine.", "Please re-register your product.  The product will now run in unlicenced mode.",
                    MessageIcon.Error, MessageButton.Ok);
            }
        }

        /// <summary>
        /// Called when email support command is executed
        /// </summary>
        /// <param name="sender">Who sent the command</param>
        /// <param name="e">Arguments to the command</param>
        private void OnEmailSupport(object sender, RoutedEventArgs e)
        {
            ZenvatixLicence licence = CoreDataSingleton.Instance.ActiveLicence;

            try
            {
                // The mail subject depends on the licence. With no licence object it has no tag,
                // in unlicenced mode it is tagged as the demo version, and otherwise it carries
                // the licence key.
                if (licence != null)
                {
                    if (licence.IsUnlicenced())
                    {
                        Process.Start("mailto:support@themecreator-vendor.example?Subject=Theme%20Creator%20Support%20Request%20[DEMO_VER]");
                    }
                    else
                    {
                        Process.Start(String.Format("mailto:support@themecreator-vendor.example?Subject=Theme%20Creator%20Support%20Request%20[{0}]", licence.LicenseKey));
                    }
                }
                else
                {
                    Process.Start("mailto:support@themecreator-vendor.example?Subject=Theme%20Creator%20Support%20Request");
                }
            }
            catch (Exception)
            {
                // Any failure to start the mail client falls back to telling the user the address.
                System.Windows.MessageBox.Show("Email us at support@themecreator-vendor.example with your query instead", "Problem Opening Email Client", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Called to show the about dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnShowAbout(object sender, RoutedEventArgs e)
        {
            // The dialog shares the application view model as its DataContext and is shown
            // non-modally.
            var dlg = new AboutDialog
            {
                Owner = this,
                DataContext = DataContext
            };
            dlg.Show();
        }

        /// <summary>
        /// Handle the document closed event by removing the ViewModel
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DocumentClosedEventArgs"/> instance containing the event data.</param>
        private void OnDocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            var viewModel = (ApplicationViewModel)DataContext;
            // The cast assumes every document's content is a StyleDocumentViewModel, and throws
            // InvalidCastException for any other content.
            viewModel.RemoveDocument((StyleDocumentViewModel)e.Document.Content);
        }

        #endregion //Menu Commands
    }
}
