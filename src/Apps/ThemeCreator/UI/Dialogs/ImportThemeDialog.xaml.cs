/*
 * Imports a compiled theme file into a project working directory. The theme path and the working
 * directory are kept in application settings. Browse buttons, drops onto the text boxes and a
 * registry lookup fill them in, and the view model derives the project and theme names from them.
 * Import checks the file, the folder and the project name, then runs the view model's import on a
 * BackgroundWorker. Completion, back on the UI thread, installs the theme on the app, opens the
 * derived project path and warns about missing fonts.
 */
using Microsoft.Win32;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.Properties;
using Zenvatix.Apps.ThemeCreator.ViewModels;
using WinForms = System.Windows.Forms;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportThemeDialog.xaml
    /// </summary>
    public partial class ImportThemeDialog : Window
    {
        /// <summary>
        /// Default extension for the open-file dialog, given without a leading dot.
        /// </summary>
        private static string sDefaultThemeExt = "core3_theme";
        /// <summary>
        /// Bar-separated pairs of description and pattern; the first pair limits the list to
        /// compiled themes.
        /// </summary>
        private static string sThemeFilter     = "Crestron Compiled Themes (*.core3_theme)|*.core3_theme|All Files (*.*)|*.*||";
        /// <summary>
        /// The same object as DataContext, cast once in the constructor. Handlers use either this
        /// field or a fresh cast, and both reach the same view model while DataContext is
        /// unchanged.
        /// </summary>
        private ImportThemeViewModel importVM;

        /// <summary>
        /// One worker per dialog; the IsBusy checks keep a second import from starting while one
        /// runs.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();

        public ImportThemeDialog()
        {
            // Must run first so that DataContext is in place before it is cast.
            InitializeComponent();
            importVM = (ImportThemeViewModel)this.DataContext;

            // Required for the CancelAsync call in OnCancel; without it CancelAsync throws
            // InvalidOperationException.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(ImportThemeWorker);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ImportThemeWorkerComplete);

        }

        /// <summary>
        /// Passes every edit of the project name on to the view model.
        /// </summary>
        private void ProjectNameTextBox_TextChanged(object sender, EventArgs e)
        {
            ((ImportThemeViewModel)this.DataContext).ProjectNameChanged(ProjectNameTextBox.Text);
        }

        /// <summary>
        /// Names are derived first, before the demo check below may replace the theme path.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((ImportThemeViewModel)this.DataContext).DeriveProjectandThemeName();

            // In demo mode the theme path is forced to the demo theme, located under the install
            // folder read from the 32-bit registry view.
            if (!importVM.NotLockForDemo)
            {
                MessageBox.Show("In demo mode you are restricted to importing the Black Glass 2.0 theme","Demo Mode Restriction",MessageBoxButton.OK, MessageBoxImage.Asterisk);

                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (var sub = hklm.OpenSubKey(@"SOFTWARE\Crestron Electronics Inc.\Crestron Core 3 UI Controls"))
                    {
                        // A missing key or value gives null, and the path built below then starts
                        // with "\themes\".
                        var sPath = sub != null ? (string)sub.GetValue("SysCtrls Path") : null;

                        Settings.Default.ImportCompiledThemeFilepath = sPath + @"\themes\" + "Black Glass 2.0.core3_theme";
                    }
                }

                // This only warns; the dialog stays open with the forced path.
                if (!File.Exists(Settings.Default.ImportCompiledThemeFilepath))
                {
                    MessageBox.Show("Your system is missing the Black Glass 2.0 theme.  Theme importing cannot be demonstrated.", "Demo Mode Restriction", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // During an import the request stops it before its next step; otherwise the dialog
            // closes without importing.
            if (worker.IsBusy)
                worker.CancelAsync();
            else
                Close();
        }

        private void FilePathDragEnter(object sender, DragEventArgs e)
        {
            // Only file drags get the copy cursor; anything else is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

        }
        private void FilePathDragOver(object sender, DragEventArgs e)
        {
            // Marking DragOver handled stops the TextBox's own text drag handling from taking
            // over, so file drops reach the drop handlers.
            e.Handled = true;
        }
        private void FilePathDrop(object sender, DragEventArgs e)
        {
            System.Windows.DataObject dataObject = e.Data as System.Windows.DataObject;
            TextBox thisTextBox = (TextBox)sender;

            if (dataObject.ContainsFileDropList())
            {
                ((TextBox)sender).Text = string.Empty;

                StringCollection files = dataObject.GetFileDropList();
                if (files.Count > 0)
                {
                    // Only the first item is used: dropping a.core3_theme and b.core3_theme sets
                    // the text to a's path. An empty list falls back to the saved path.
                    thisTextBox.Text = files[0];
                }
                else
                {
                    thisTextBox.Text = Settings.Default.ImportCompiledThemeFilepath;
                }
                ((ImportThemeViewModel)this.DataContext).DeriveProjectName(thisTextBox.Text);
            }
        }
        private void DirectoryDrop(object sender, DragEventArgs e)
        {
            System.Windows.DataObject dataObject = e.Data as System.Windows.DataObject;
            TextBox thisTextBox = (TextBox)sender;

            if (dataObject.ContainsFileDropList())
            {
                ((TextBox)sender).Text = string.Empty;

                StringCollection files = dataObject.GetFileDropList();
                if (files.Count > 0)
                {
                    // A dropped folder is taken as it is; a dropped file gives its folder.
                    thisTextBox.Text = Directory.Exists(files[0]) ? files[0] : Path.GetDirectoryName(files[0]);
                }
                else
                {
                    // An empty drop list falls back to the saved working directory.
                    thisTextBox.Text = Settings.Default.ImportThemeWorkingDirectory;
                }
            }
        }
        private void BrowseCompiledTheme(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.DefaultExt = sDefaultThemeExt;
            dlg.Filter = sThemeFilter;
            // Browsing starts in the folder of the last theme path. After OnSetDefaultPath stores
            // "C:\Themes\", GetDirectoryName yields "C:\Themes", which is that folder itself.
            dlg.InitialDirectory = Path.GetDirectoryName(Settings.Default.ImportCompiledThemeFilepath);

            if (dlg.ShowDialog() == true)
            {
                // The setting changes only on OK; cancelling keeps the previous path.
                Settings.Default.ImportCompiledThemeFilepath = dlg.FileName;
                ((ImportThemeViewModel)this.DataContext).DeriveProjectName(dlg.FileName);
            }
        }
        private void BrowseWorkingDirectory(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new WinForms.FolderBrowserDialog();

            // Preselects the current working directory.
            dlg.SelectedPath = Settings.Default.ImportThemeWorkingDirectory;

            if (dlg.ShowDialog() == WinForms.DialogResult.OK)
            {
                Settings.Default.ImportThemeWorkingDirectory = dlg.SelectedPath;
            }
        }
        private void ImportCompiledTheme(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure, each with its own message. A
            // missing theme file is reported even when the folder is also invalid.
            if (!File.Exists(Settings.Default.ImportCompiledThemeFilepath))
            {
                MessageBox.Show("The theme file cannot be found.", "Can't Import", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (!Directory.Exists(Settings.Default.ImportThemeWorkingDirectory))
            {
                MessageBox.Show("The project working directory is invalid - please select a valid directory to import the theme to.", "Can't Import", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            string sReason = string.Empty;
            // When the name is rejected, CheckNameIsValid fills sReason through ref with the text
            // to show.
            if (!importVM.CheckNameIsValid(ref sReason, ProjectNameTextBox.Text))
            {
                MessageBox.Show(sReason, "Cannot Save Theme", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // A second click on Import while an import runs does nothing.
            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }
        private void ImportThemeWorker(Object Sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The worker is passed through so the import can see a
            // cancel request; it then sets e.Cancel, so RunWorkerCompleted reports Cancelled. The
            // theme is handed to RunWorkerCompleted as the result.
            e.Result = importVM.ImportThemeToWorkingDirectory(Settings.Default.ImportCompiledThemeFilepath, Settings.Default.ImportThemeWorkingDirectory, worker, e);
        }
        private void ImportThemeWorkerComplete(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Runs back on the UI thread. A failed or cancelled import, or one that gives no theme,
            // leaves the open project as it was and the dialog open with DialogResult unset. An
            // import that threw is reported.
            if (e.Error == null && !e.Cancelled)
            {
                if (e.Result != null)
                {
                    // The theme is set on the app before ImportTheme is called with the project
                    // path and the view model's OldThemeName.
                    importVM.refApp.CurrentTheme = (Model.Theme)e.Result;

                    // {1} is used twice, so the folder and the file are both named after the
                    // theme. With C:\Work and a theme name of Ocean this gives
                    // C:\Work\Ocean\Ocean.sgproj.
                    var sProject = string.Format("{0}\\{1}\\{1}.sgproj",
                                    Settings.Default.ImportThemeWorkingDirectory,
                                    ((ImportThemeViewModel)this.DataContext).themeName);

                    importVM.refApp.ImportTheme(sProject, ((ImportThemeViewModel)this.DataContext).OldThemeName);

                    // The font dialog is modal and owned by this window, so it must be dismissed
                    // before the import dialog reports success.
                    if (importVM.refApp.CurrentTheme.CountMissingFonts() > 0)
                    {
                        FontManagementDialog fontManagementDialog = new FontManagementDialog();
                        ((FontManagementViewModel)fontManagementDialog.DataContext).Message = "Your system is missing one or more fonts referenced by the theme.\nYou can continue but these fonts will be missing when compiling the theme.\nTo resolve this issue, either replace (context menu), or install the missing font.";
                        fontManagementDialog.Owner = this;
                        fontManagementDialog.ShowDialog();
                    }

                    // Tells the caller of ShowDialog that the import succeeded.
                    DialogResult = true;
                    Close();
                }
            }
            else if (e.Error != null)
            {
                // Only the exception's message is shown, and the dialog stays open for another
                // try.
                MessageBox.Show("The theme couldn't be imported:\n" + e.Error.Message, "Can't Import", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void OnSetDefaultPath(object sender, RoutedEventArgs e)
        {
            // Reads the user themes folder from the 32-bit registry view and stores it with a
            // trailing backslash, so the next browse opens in that folder. If the key or value is
            // absent, the setting is left unchanged.
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var sub = hklm.OpenSubKey(@"SOFTWARE\Crestron Electronics Inc.\Crestron Core 3 UI Controls"))
                {
                    var sUserPath = sub != null ? (string)sub.GetValue("UserThemes Path") : null;
                    if (sUserPath != null)
                        Settings.Default.ImportCompiledThemeFilepath = sUserPath + @"\";
                }
            }
        }
    }
}
