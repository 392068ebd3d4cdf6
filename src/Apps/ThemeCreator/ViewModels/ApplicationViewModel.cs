/*
 * Acts as the main view model of the theme editor. It keeps the loaded theme in a shared
 * singleton, and it creates, opens, saves, imports and compiles project files. It also tracks
 * which style documents are open for editing. Unsaved changes are found by comparing a fingerprint
 * taken at the last load or save with one built from the current theme. Installed controls are
 * read from XML files in folders named in the registry and merged into each theme as it is created
 * or opened. Style, state and font edits made here reach other views through events published on
 * the shared event aggregator, and open-document state is copied onto the flags of the styles list
 * and the project images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

using GongSolutions.Wpf.DragDrop;

using Microsoft.Win32;
using System.Xml;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Reflection;
using Zenvatix.Apps.ThemeCreator.Properties;

// Models
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.Generic.Model;

// Views
using Zenvatix.Apps.ThemeCreator.UI;
using Zenvatix.Apps.ThemeCreator.UI.Views;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.UI.Imaging;

// Events
using Zenvatix.Apps.ThemeCreator.Events;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Win32.SafeHandles;

using Style = Zenvatix.Apps.ThemeCreator.UI.Views.Style;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    public class ApplicationViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of styles allowed in an unlicensed session. CheckDemoModeBlock blocks saving and
        /// compiling once the theme holds more than this count, so a theme with 5 styles passes and
        /// one with 6 is blocked.
        /// </summary>
        private static int TC_APP_RESTRICTION_MAX_STYLES = 5;
        /// <summary>
        /// Passed to the MRUManager constructor as the size of the recent-file list.
        /// </summary>
        private static int TC_APP_MRU_LIST_SIZE = 10;

        /// <summary>
        /// Signature of OnCompile. The flag is true when the last dialog answer held Yes, or when
        /// the project was saved automatically before the compile.
        /// </summary>
        public delegate void CompileEventHandler(bool saveOnComplete);
        public delegate void SaveEventHandler();

        public System.Windows.Window ParentWindow { get; set; }
        /// <summary>
        /// Snapshot of the theme taken after a successful new, open, save or import; IsDirty
        /// compares against it. It is created empty in the constructor and afterwards updated in
        /// place through Assign, never replaced.
        /// </summary>
        private ThemeFingerprint _oldFingerprint;

        /// <summary>
        /// Reads and writes the singleton's theme context, so every view that goes through
        /// CoreDataSingleton sees the same theme. Null means no project is loaded.
        /// </summary>
        public Theme CurrentTheme
        {
            get { return CoreDataSingleton.Instance.ThemeContext; }
            set { CoreDataSingleton.Instance.ThemeContext = value; }
        }

        public bool ProjectIsValid
        {
            // True whenever a theme is loaded. The save, save-as-template, compile and purge
            // commands use it as their can-execute test.
            get { return ((null != CurrentTheme) ? true : false); }
        }

        public bool ProjectIsValidAndNotDemo
        {
            // ProjectIsValid is tested first, so CheckDemoModeBlock, which reads
            // CurrentTheme.Styles, is never reached with a null theme. The result is false with no
            // theme, or when the demo style limit applies.
            get { return (ProjectIsValid && !CheckDemoModeBlock()); }
        }

        public bool IsUnlicenced
        {
            get { return CoreDataSingleton.Instance.ActiveLicence.IsUnlicenced(); }
        }

        public ZenvatixLicence Licence
        {
            get { return CoreDataSingleton.Instance.ActiveLicence; }
        }

        /// <summary>
        /// Builds a fresh fingerprint of the current theme on every read and compares it with the
        /// stored snapshot using the fingerprint type's inequality operator. With no theme loaded
        /// the answer is false, whatever the snapshot holds.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                bool bIsDirty = false;

                if (CurrentTheme != null)
                {
                    ThemeFingerprint newFingerprint = new ThemeFingerprint(CurrentTheme);

                    if (_oldFingerprint != newFingerprint)
                        bIsDirty = true;
                }

                return bIsDirty;
            }
        }

        /// <summary>
        /// Runs its checks in order: a null theme, no referenced styles, missing fonts, and then
        /// the Advanced Button control, which must exist with at least one assigned style. Only the
        /// first failing check writes errMsg. When all checks pass, it returns true and errMsg
        /// stays null.
        /// </summary>
        public bool IsCompilable(ref string errMsg)
        {
            errMsg = null;
            bool ret = true;

            if (CurrentTheme == null)
                errMsg = string.Format("The theme is empty... I mean - REALLY (in a null kind of way) - empty.");
            else if (CurrentTheme.CountReferencedStyles() == 0)
                errMsg = "The theme has no referenced styles.\nThis would cause VTPro to fail - please assign styles before compiling.";
            else if (CurrentTheme.CountMissingFonts() > 0)
                errMsg = "You are missing one or more fonts referenced by the theme.\nPlease substitute alternatives using the Font Analysis tool.";
            else
            {
                // The control is matched by exact, case-sensitive name, and only the first control
                // with that name is checked.
                ThemeControl item = CurrentTheme.Controls.FirstOrDefault(item => item.NameAttribute == "Advanced Button");

                if (item != null)
                {
                    if (item.CountAssignedStyles() == 0)
                        errMsg = "The Advanced Button control is mandatory and has no styles defined.";
                }
                else
                    errMsg = "The theme is missing the Advanced Button control which is mandatory.";
            }

            // The result depends only on whether a branch above set a message.
            if (errMsg != null)
                ret = false;

            return ret;
        }

        public string AppTitle
        {
            get
            {
                // For a theme named Lobby the title is "Theme Creator - Lobby"; with no theme it
                // is "Theme Creator - No Project Loaded".
                string strTitle = "Theme Creator - ";

                if (CurrentTheme != null)
                {
                    strTitle += CurrentTheme.Name;
                }
                else
                {
                    strTitle += "No Project Loaded";
                }

                return strTitle;
            }
        }

        public string AppVersion
        {
            get { return CoreDataSingleton.Instance.AppVersion; }
        }

        public bool ShowStyleListTip
        {
            // If there's no project or there's a project with no assigned styles - show the helper tip
            get { return ((null == CurrentTheme) || (CurrentTheme.Styles.Count == 0)); }
        }

        public bool ShowControlTreeTip
        {
            // If there's no project or there's no referenced styles - show the helper tip
            get { return ((null == CurrentTheme) || (CurrentTheme.CountReferencedStyles() == 0)); }
        }
        
        /// <summary>
        /// Returns the manager's List&lt;string&gt;, which sends no change notices. The open and
        /// save paths therefore raise "MRUList" themselves after each change.
        /// </summary>
        public List<string> MRUList
        {
            get { return MRUManager.MRUFileList; }
        }

        /// <summary>
        /// Its command parameter is the path of the recent file to open.
        /// </summary>
        public DelegateCommand OpenMRUFileCommand { get; set; }
        /// <summary>
        /// The command parameter is read as a string, so a null, empty or non-string parameter does
        /// nothing and no watcher events are published.
        /// </summary>
        private void OnOpenMRUFile(object sender)
        {
            string strFilepath = sender as string;

            if (!String.IsNullOrEmpty(strFilepath))
            {
                // Throw a switch off here to disable any active image watchers...
                CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageWatcherEvent>().Publish(false);
                
                OpenProject(strFilepath);

                // ... and back on here, whether or not it opened, to follow the open project
                CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageWatcherEvent>().Publish(true);
            }
        }

        /// <summary>
        /// Raised by the save command. Its subscribers carry out the save; OnSaveTheme writes
        /// nothing itself.
        /// </summary>
        public event SaveEventHandler OnSave;

        public DelegateCommand SaveThemeCommand { get; set; }
        private void OnSaveTheme(object sender)
        {
            // With no subscriber attached, the save command has no effect.
            if (OnSave != null)
                OnSave();
        }

        /// <summary>
        /// The can-execute test shared by the save and save-as-template commands.
        /// </summary>
        private bool OnCanSaveTheme(object sender)
        {
            return ProjectIsValid;
        }
        
        /// <summary>
        /// Raised at the end of a compile request, once every enabled warning has been passed. The
        /// subscriber does the compiling.
        /// </summary>
        public event CompileEventHandler OnCompile;

        public DelegateCommand CompileThemeCommand { get; set; }
        /// <summary>
        /// Runs a chain of guard prompts before compiling: demo block, missing images, orphaned
        /// styles, incomplete controls, then unsaved changes. Each warning can be turned off
        /// through its Settings flag, which the dialog's RememberAnswer tick sets. A No or Cancel
        /// at any prompt ends the request without raising OnCompile.
        /// </summary>
        private void OnCompileTheme(object sender)
        {
            // Holds the most recent dialog answer. At the end it decides whether OnCompile is told
            // to save on completion.
            MessageButton mb = MessageButton.None;

            // Warn early about the demo mode restriction
            if (BlockInDemoMode("Project compile prohibited."))
                return;

            // Check for missing images
            if (false != Settings.Default.OptionWarnIfMissingImages)
            {
                List<ThemeStyle> missingImageStyles = new List<ThemeStyle>();
                // Fills missingImageStyles with the styles that reference missing images; the
                // returned sorted set holds the missing image names themselves.
                SortedSet<string> missingImages = CurrentTheme.GenerateMissingImages(ref missingImageStyles);

                if (missingImages.Count > 0)
                {
                    // Each name is followed by a comma and a space, so images a.png and b.png give
                    // "a.png, b.png, " in the dialog details.
                    string strMissingImages = "The missing images are:\n";

                    foreach (string imgName in missingImages)
                        strMissingImages += imgName + ", ";

                    strMissingImages += "\n\n" + "And the affected styles are:\n";

                    foreach (ThemeStyle ts in missingImageStyles)
                        strMissingImages += ts.NameAttribute + ", ";
                    
                    strMissingImages += "\n\nDo you want to contine with the compilation?";

                    mb = MessageDialog.Show("Missing Images", "The current project has one or more missing images.  These will be replaced with a placeholder if you choose to continue.", strMissingImages, MessageIcon.Warning, (MessageButton.YesNo | MessageButton.RememberAnswer), "Don't warn me in future");

                    // The answer is a flag set, so the RememberAnswer bit is tested apart from the
                    // button. Ticking the box turns this warning off for later compiles, whichever
                    // button was pressed.
                    if ((mb & MessageButton.RememberAnswer) != MessageButton.None)
                    {
                        Settings.Default.OptionWarnIfMissingImages = false;
                        Settings.Default.Save();
                    }

                    // Any answer without the No bit carries on to the next check.
                    if ((mb & MessageButton.No) != MessageButton.None)
                        return;
                }
            }

            // Check for orphaned styles
            if (false != Settings.Default.OptionWarnIfOrphanedStylesExist)
            {
                // The first unreferenced style raises the prompt, and the break then ends the
                // scan, so one question covers every orphaned style.
                foreach (ThemeStyle ts in CurrentTheme.Styles)
                {
                    if (false == ts.IsReferenced(CurrentTheme.Controls))
                    {
                        mb = MessageDialog.Show("Orphaned Styles", "The current project contains styles that are not assigned to any control style targets.", "Do you want to contine with the compilation?", MessageIcon.Question, (MessageButton.YesNo | MessageButton.RememberAnswer), "Don't warn me in future");

                        if ((mb & MessageButton.RememberAnswer) != MessageButton.None)
                        {
                            Settings.Default.OptionWarnIfOrphanedStylesExist = false;
                            Settings.Default.Save();
                        }

                        if ((mb & MessageButton.No) != MessageButton.None)
                            return;

                        break;
                    }
                }
            }

            // Check for controls with incomplete styling
            if (false != Settings.Default.OptionWarnIfIncompleteControlStylesExist)
            {
                string strIncompleteControls = string.Empty;
                
                foreach (ThemeControl tc in CurrentTheme.Controls)
                {
                    // Only controls marked to compile and valid for theming are checked. A control
                    // counts as incomplete when any one of its style targets has no style IDs.
                    if (tc.WillCompile && tc.IsValidForTheming())
                    {
                        bool hasError = false;
                        
                        foreach (ThemeControlStyle tcs in tc.ControlStyles)
                        {
                            if (tcs.StyleIDs.Count == 0)
                                hasError = true;
                        }

                        if (hasError)
                        {
                            // Builds a comma-separated list with no trailing separator; two
                            // incomplete controls Button and Slider give "Button, Slider".
                            if (string.IsNullOrEmpty(strIncompleteControls))
                                strIncompleteControls = tc.NameAttribute;
                            else
                                strIncompleteControls += ", " + tc.NameAttribute;
                        }
                    }
                }
                
                if (!string.IsNullOrEmpty(strIncompleteControls))
                {
                    mb = MessageDialog.Show("Incomplete Control Theming", "The current project contains controls that are marked for compilation but are missing assigned styles.", "Incomplete Controls:\n\n" + strIncompleteControls + "\n\nDo you want to contine with the compilation?", MessageIcon.Question, (MessageButton.YesNo | MessageButton.RememberAnswer), "Don't warn me in future");

                    if ((mb & MessageButton.RememberAnswer) != MessageButton.None)
                    {
                        Settings.Default.OptionWarnIfIncompleteControlStylesExist = false;
                        Settings.Default.Save();
                    }

                    if ((mb & MessageButton.No) != MessageButton.None)
                        return;
                }
            }

            // Check for unsaved changes, prompt to save
            if (IsDirty)
            {
                // With the always-save option on, the project is saved to the last project path
                // without asking, and the answer counts as Yes, so OnCompile is told to save.
                if (false != Settings.Default.OptionAlwaysSaveBeforeCompile)
                {
                    string strFilepath = Settings.Default.LastProjectFilepath;
                    // The second argument is false, so SaveAsProject repeats the demo check; that
                    // check already passed at the top of this method.
                    SaveAsProject(strFilepath, false);

                    mb = MessageButton.Yes;
                }
                else
                {
                    mb = MessageDialog.Show("Unsaved Changes", "The current project has unsaved changes.", "Do you want to save the project before compilation?", MessageIcon.Question, MessageButton.YesNoCancel | MessageButton.RememberAnswer, "Always save before compilation");

                    // Masking with Buttons removes the RememberAnswer bit, so the switch sees only
                    // the button that was pressed.
                    switch(mb & MessageButton.Buttons)
                    {
                        case MessageButton.Yes:
                            {
                                string strFilepath = Settings.Default.LastProjectFilepath;
                                SaveAsProject(strFilepath, false);

                                if ((mb & MessageButton.RememberAnswer) != MessageButton.None)
                                {
                                    Settings.Default.OptionAlwaysSaveBeforeCompile = true;
                                    MRUManager.StoreMRU();
                                    Settings.Default.Save();
                                }
                            }
                            break;

                        case MessageButton.No:
                            // Don't save
                            break;

                        // Cancel, or any answer not matched above, drops the compile request.
                        case MessageButton.Cancel:
                        default:
                            // And return without doing anything
                            return;
                    }
                }
            }
                
            // mb holds Yes after a save, or after a Yes at the unsaved-changes prompt. When the
            // project was not dirty, it still holds the answer of the last warning shown, so a Yes
            // there also sets the flag; with no dialog shown it is None.
            if (OnCompile != null)
                OnCompile((mb & MessageButton.Yes) != MessageButton.None);
        }

        private bool OnCanCompileTheme(object sender)
        {
            return ProjectIsValid;
        }

        public DelegateCommand PurgeUnusedImagesCommand { get; set; }
        /// <summary>
        /// Publishes the request with true. The subscribers, not this class, decide which images to
        /// remove.
        /// </summary>
        private void OnPurgeUnusedImages(object sender)
        {
            CoreDataSingleton.Instance.EventAggregator.GetEvent<PurgeUnusedImagesEvent>().Publish(true);
        }

        private bool OnCanPurgeUnusedImages(object sender)
        {
            return ProjectIsValid;
        }

        public DelegateCommand SaveThemeAsTemplateCommand { get; set; }
        /// <summary>
        /// Shows the template dialog modally, owned by ParentWindow; its result is not read here.
        /// </summary>
        private void OnSaveThemeAsTemplate(object sender)
        {
            SaveAsTemplateDialog stadlg = new SaveAsTemplateDialog();
            stadlg.Owner = ParentWindow;
            stadlg.ShowDialog();
        }

        public ReferenceControlList ControlReference = new ReferenceControlList();
        /// <summary>
        /// Created with the field initialiser, so it exists before the constructor body runs
        /// LoadControls and builds the commands.
        /// </summary>
        private MRUManager MRUManager = new MRUManager(TC_APP_MRU_LIST_SIZE);

        /// <summary>
        /// Order matters here. The commands are created in this constructor, so RefreshWorkspace,
        /// which raises their can-execute changes, cannot run before construction ends.
        /// </summary>
        public ApplicationViewModel()
        {
            // This adds a reference to the Application ViewModel so we can grab it from any object in the app
            if (null != App.Current)
            {
                // Application.Properties.Add throws if the key is already present, so a second
                // instance created in the same application throws here.
                App.Current.Properties.Add("TheApp", this);
            }

            // Built-in controls...
            LoadControls();

            // Instance vars
            _oldFingerprint = new ThemeFingerprint();
            
            // Commands
            OpenMRUFileCommand = new DelegateCommand(OnOpenMRUFile);
            // Save and save-as-template share OnCanSaveTheme, so both are enabled exactly when a
            // theme is loaded. The recent-file command has no can-execute test.
            SaveThemeCommand = new DelegateCommand(OnSaveTheme, OnCanSaveTheme);
            SaveThemeAsTemplateCommand = new DelegateCommand(OnSaveThemeAsTemplate, OnCanSaveTheme);
            CompileThemeCommand = new DelegateCommand(OnCompileTheme, OnCanCompileTheme);
            PurgeUnusedImagesCommand = new DelegateCommand(OnPurgeUnusedImages, OnCanPurgeUnusedImages);

            // Subscribe to event calls from the Main UI
            CoreDataSingleton.Instance.EventAggregator.GetEvent<VersionUpdateAvailableEvent>().Subscribe(OnVersionUpdateAvailableEventHandler, ThreadOption.UIThread);
        }

        /// <summary>
        /// Opens the most recent project in silent mode when the startup setting asks for it, so a
        /// missing or unreadable file shows no dialog. Image watching starts only if that open
        /// succeeded. Installed controls are then merged into whatever theme is loaded, and the
        /// workspace is refreshed.
        /// </summary>
        public void InitialiseStartupProject()
        {
            if (false != Settings.Default.LoadLastProjectOnStart)
            {
                string filepath = MRUManager.GetMostRecentFilepath();

                if (!String.IsNullOrEmpty(filepath))
                {
                    // A false result, including a file saved by a newer version, leaves the image
                    // watcher off.
                    if (OpenProject(filepath, true))
                        ProjectImages.StartWatching();
                }
            }

            if (null != CurrentTheme)
                CurrentTheme.MergeInstalledControls(CoreDataSingleton.Instance.InstalledControls);

            RefreshWorkspace();
        }

        /// <summary>
        /// Brings bindings and command states up to date after the loaded theme changes. With
        /// bCloseAll true, the default, every open style document is closed first. The styles list
        /// and controls tree are refreshed only if their views are assigned, and the property grid
        /// focus is cleared last.
        /// </summary>
        public void RefreshWorkspace(bool bCloseAll = true)
        {
            RaisePropertyChanged("AppTitle");
            RaisePropertyChanged("ProjectIsValid");
            RaisePropertyChanged("ProjectIsValidAndNotDemo");

            SaveThemeCommand.RaiseCanExecuteChanged();
            SaveThemeAsTemplateCommand.RaiseCanExecuteChanged();
            CompileThemeCommand.RaiseCanExecuteChanged();
            PurgeUnusedImagesCommand.RaiseCanExecuteChanged();

            // Save passes false so the open tabs survive; new, open and import pass true.
            if (bCloseAll != false)
            {
                // Kill all docs before refreshing styles, that way we don't contest for (and re-lock) any resource images whose styles need re-designation
                RemoveAllDocuments();
            }

            // These views are assigned through public setters, never by this class, so they can
            // still be null when this runs.
            if (null != StylesList)
                StylesList.UpdateStyles();

            if (null != ControlsByCategory)
                ControlsByCategory.UpdateControlsByCategory();

            // Publishing focus data with two nulls clears whatever the property grid was showing.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(null, null));
        }

        // Properties
        private ControlsTreeView _controlsByCategory;
        /// <summary>
        /// Assigned by the hosting view. RefreshWorkspace skips it while it is null, but renaming a
        /// style or changing its ID calls it directly.
        /// </summary>
        public ControlsTreeView ControlsByCategory
        {
            get { return _controlsByCategory; }
            set { _controlsByCategory = value; }
        }

        private StylesListView _stylesList;
        /// <summary>
        /// Assigned by the hosting view. Opening and closing documents look up style entries in it,
        /// so it must be set before any document is opened.
        /// </summary>
        public StylesListView StylesList
        {
            get { return _stylesList; }
            set { _stylesList = value; }
        }

        private ProjectImagesView _projectImages;
        /// <summary>
        /// Assigned by the hosting view. Its DataContext supplies the project image list that the
        /// in-use and opened flags and the nominal sizes use.
        /// </summary>
        public ProjectImagesView ProjectImages
        {
            get { return _projectImages; }
            set { _projectImages = value; }
        }
        
        /// <summary>
        /// Created on first read, so callers never see a null collection.
        /// </summary>
        private ObservableCollection<StyleDocumentViewModel> _editingStyles;
        public ObservableCollection<StyleDocumentViewModel> EditingStyles
        {
            get
            {
                if (_editingStyles == null)
                    _editingStyles = new ObservableCollection<StyleDocumentViewModel>();

                return _editingStyles;
            }
        }

        /// <summary>
        /// The last style document that received focus. It keeps that value when focus moves to
        /// something else, and the flag methods below read it.
        /// </summary>
        private StyleDocumentViewModel _currentStyle;
        private object _currentFocus;
        public object CurrentFocus
        {
            get { return _currentFocus; }
            // Setting focus to a style document makes it the current style, then the styles list
            // and project images are marked again. Setting null or some other object leaves
            // _currentStyle unchanged.
            set
            {
                _currentFocus = value;

                if (_currentFocus is StyleDocumentViewModel)
                {
                    _currentStyle = (StyleDocumentViewModel)value;
                }
                RaisePropertyChanged("CurrentFocus");

                SetStyleInUseOrOpened();
                SetProjectImageInUseOrOpened();
            }
        }

        /// <summary>
        /// Marks the current style's entry as in use and every other open style's entry as only
        /// opened. It does nothing when no documents are open; otherwise it needs _currentStyle and
        /// StylesList to be set.
        /// </summary>
        private void SetStyleInUseOrOpened()
        {
            if (EditingStyles.Count > 0)
            {
                // The entry is looked up by UID, and the loop's equality test compares the entries
                // it finds by reference.
                Style styleForEditing = StylesList.Styles.FirstOrDefault(item => item.StyleID == _currentStyle.refStyle.UIDAttribute);

                foreach (StyleDocumentViewModel styleDocumentViewModel in EditingStyles)
                {
                    Style style = StylesList.Styles.FirstOrDefault(item => item.StyleID == styleDocumentViewModel.refStyle.UIDAttribute);

                    if (style == styleForEditing)
                    {
                        style.IsStyleInUse = true;
                        style.IsStyleOpened = false;
                    }
                    else
                    {
                        style.IsStyleOpened = true;
                        style.IsStyleInUse = false;
                    }
                }
            }
        }

        /// <summary>
        /// For the states of each open document, the project image with the matching file name is
        /// marked in use when that document is the current one, and opened otherwise. Names with no
        /// image in the list are skipped.
        /// </summary>
        private void SetProjectImageInUseOrOpened()
        {
            if (EditingStyles.Count > 0)
            {
                Style styleForEditing = StylesList.Styles.FirstOrDefault(item => item.StyleID == _currentStyle.refStyle.UIDAttribute);
                ThemeStyle ts = _currentStyle.refStyle;
                // ProjectImages.DataContext must be a ProjectImagesViewModel; the explicit cast
                // throws otherwise.
                ProjectImagesViewModel projectImagesViewModel = (ProjectImagesViewModel)ProjectImages.DataContext;
                
                foreach (var item in EditingStyles)
                {
                    if (item.refStyle.States.Count > 0)
                    {
                        List<ThemeStyleState> themeStyleStateList = item.refStyle.States;
                        if (themeStyleStateList.Count > 0)
                        {
                            foreach (ThemeStyleState themeStyleState in themeStyleStateList)
                                {
                                    ProjectImage projectImage = projectImagesViewModel.ImageList.FirstOrDefault(pi => pi.Name == themeStyleState.ImageFilename);
                                    if (projectImage != null)
                                    {
                                        // Images of the current document are marked in use. Other
                                        // documents mark an image as opened only when the current
                                        // style has no state with the same file, so in-use wins
                                        // whatever the order of the documents.
                                        if (_currentStyle == item)
                                        {
                                            projectImage.IsProjectImageOpen = false;
                                            projectImage.IsProjectImageInUse = true;
                                        }
                                        else if (ts.States.FirstOrDefault(st => st.ImageFilename == themeStyleState.ImageFilename) == null)
                                        {
                                            projectImage.IsProjectImageOpen = true;
                                            projectImage.IsProjectImageInUse = false;
                                        }
                                    }
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the document already open for this style object, or adds a new one. It then marks
        /// the style's list entry and the images of its states as in use, and moves focus to the
        /// document.
        /// </summary>
        public void OpenStyleForEditing(ThemeStyle style)
        {
            StyleDocumentViewModel edit = EditingStyles.FirstOrDefault(item => item.refStyle == style);

            if (edit == null)
            {
                edit = new StyleDocumentViewModel(style);
                EditingStyles.Add(edit);
            }

            // Tell the StylesList that a style is open
            Style styleForEditing = StylesList.Styles.FirstOrDefault(item => item.StyleID == edit.refStyle.UIDAttribute);
            styleForEditing.IsStyleInUse = true;


            ProjectImagesViewModel projectImagesViewModel = (ProjectImagesViewModel)ProjectImages.DataContext;

            // A style without states has no images to mark.
            if (style.States.Count > 0)
            {
                foreach (ThemeStyleState themeStyleState in style.States)
                    {
                        ProjectImage projectImage = projectImagesViewModel.ImageList.FirstOrDefault(pi => pi.Name == themeStyleState.ImageFilename);
                        if (projectImage != null)
                        {
                            projectImage.IsProjectImageInUse = true;
                            projectImage.IsProjectImageOpen = false;
                        }
                    }
            }

            // Focus is assigned through the property, not the field, so the in-use and opened
            // flags of every open document are worked out again.
            CurrentFocus = edit;
        }

        /// <summary>
        /// Loops over a copy because RemoveDocument removes each entry from EditingStyles, and
        /// changing a collection while a foreach walks it throws.
        /// </summary>
        public void RemoveAllDocuments()
        {
            foreach (StyleDocumentViewModel doc in EditingStyles.ToList<StyleDocumentViewModel>())
            {
                RemoveDocument(doc);
            }
        }

        public void UpdateAllDocuments()
        {
            foreach (StyleDocumentViewModel doc in EditingStyles)
            {
                UpdateDocument(doc);
            }
        }
        
        /// <summary>
        /// Documents are matched by style ID; if none is open for that ID, nothing happens.
        /// </summary>
        public void RemoveStyleDocumentIfOpen(uint styleID)
        {
            StyleDocumentViewModel doc = EditingStyles.FirstOrDefault(item => item.StyleID == styleID);

            if (doc != null)
            {
                RemoveDocument(doc);
            }
        }

        /// <summary>
        /// Matches by style ID like RemoveStyleDocumentIfOpen and refreshes the document in place,
        /// leaving it open.
        /// </summary>
        public void UpdateStyleDocumentIfOpen(uint styleID)
        {
            StyleDocumentViewModel doc = EditingStyles.FirstOrDefault(item => item.StyleID == styleID);

            if (doc != null)
            {
                UpdateDocument(doc);
            }
        }

        /// <summary>
        /// Closes a style document. It marks the style's list entry closed and clears the open and
        /// in-use flags of its images, unless another open document still holds the same state. It
        /// then removes the document, and clears focus once none remain.
        /// </summary>
        public void RemoveDocument(StyleDocumentViewModel doc)
        {
            Style styleForEditing = StylesList.Styles.FirstOrDefault(item => item.StyleID == doc.refStyle.UIDAttribute);

            if (styleForEditing != null)
                styleForEditing.StyleClosed();

            ProjectImagesViewModel projectImagesViewModel = (ProjectImagesViewModel)ProjectImages.DataContext;

            
            // Tell the ImageList that a style is closed and clear in use or open flags...
            List<ThemeStyleState> sList = doc.refStyle.States;
            // Set for a state that another open document also holds; it is reset for each state.
            bool heldByOtherDocument = false;
            // Set when this is the only open document; every one of its states' images is then
            // cleared without the sharing check.
            bool noOtherStyleEditingDocuments = false;

            // A style with no states has no images to clear, so both branches are skipped.
            if (sList.Count > 0)
            {
                // The count still includes doc at this point, so more than one means another
                // document is open and the sharing check is needed.
                if (EditingStyles.Count > 1)
                {
                    foreach (ThemeStyleState themeState in sList)
                    {
                        heldByOtherDocument = false;

                        // Is this state also held by another open style document
                        foreach (StyleDocumentViewModel stDocViewModel in EditingStyles)
                        {
                            if (!object.ReferenceEquals(stDocViewModel, doc))
                            {
                                // IndexOf searches the other document's state list with the state
                                // type's equality. Finding the state there keeps its image flags
                                // unchanged.
                                if (stDocViewModel.refStyle.States.IndexOf(themeState) != -1)
                                {
                                    heldByOtherDocument = true;
                                }
                            }
                        }

                        if (!heldByOtherDocument)
                        {
                            ProjectImage projectImage = projectImagesViewModel.ImageList.FirstOrDefault(pi => pi.Name == themeState.ImageFilename);

                            if (projectImage != null)
                            {
                                projectImage.RemoveReferencesIsOpenIsInUse();
                            }
                        }

                    }
                }
                else
                {
                    noOtherStyleEditingDocuments = true;
                }
            }

            // Runs only when doc was the single open document that has states.
            if (noOtherStyleEditingDocuments)
            {
                foreach (ThemeStyleState themeState in doc.refStyle.States)
                {
                    ProjectImage projectImage = projectImagesViewModel.ImageList.FirstOrDefault(pi => pi.Name == themeState.ImageFilename);
                    if (projectImage != null)
                    {
                        projectImage.RemoveReferencesIsOpenIsInUse();
                    }
                }
            }


            // Remove the style from the collection
            EditingStyles.Remove(doc);

            // Focus is cleared only when the last document closes. Going through the property runs
            // the flag updates, which do nothing once no documents are open.
            if (EditingStyles.Count == 0)
                CurrentFocus = null;
        }

        public void UpdateDocument(StyleDocumentViewModel doc)
        {
            doc.Refresh();
        }

        /// <summary>
        /// True only for an unlicensed licence type whose theme has more styles than
        /// TC_APP_RESTRICTION_MAX_STYLES. CurrentTheme is read without a null check, so a theme
        /// must be loaded unless the licence test is already false.
        /// </summary>
        public bool CheckDemoModeBlock()
        {
            // If this is being run as the demo, do we abort this route?
            return (CoreDataSingleton.Instance.ActiveLicence.Type == ZenvatixLicence.LICENCE_TYPE.UNLICENCED) &&
                   (CurrentTheme.Styles.Count > TC_APP_RESTRICTION_MAX_STYLES);            
        }

        /// <summary>
        /// When the block applies, it shows an error dialog with the caller's reason and returns
        /// true, so the caller can return at once.
        /// </summary>
        public bool BlockInDemoMode(string reason)
        {
            bool bBlock = CheckDemoModeBlock();

            if (bBlock)
            {
                MessageDialog.Show("Feature Unavailable", "This feature is disabled in demo mode for projects with more than 10 styles.\nPlease purchase a valid licence.", reason, MessageIcon.Error);
            }

            return bBlock;
        }

        /// <summary>
        /// Offers to save unsaved changes before another command runs. It returns false only for
        /// Cancel or an unmatched answer, telling the caller to drop the command. resp carries the
        /// button pressed, or None when the project was clean and no prompt appeared. A null msg
        /// gets the default question.
        /// </summary>
        public bool SaveDirtyProject(out MessageButton resp, string msg = null)
        {
            bool ret = true;
            resp = MessageButton.None;

            if (msg == null)
                msg = "Do you want to save these first?";

            if (IsDirty)
            {
                MessageButton mb = MessageDialog.Show("Unsaved Changes", "The current project has unsaved changes.", msg,  MessageIcon.Question, MessageButton.YesNoCancel);
                resp = mb;

                // This dialog is shown without RememberAnswer, so the answer is compared directly
                // without masking.
                switch (mb)
                {
                    case MessageButton.Yes:
                        {
                            string strFilepath = Settings.Default.LastProjectFilepath;
                            // Saves to the last project path recorded in settings, running the
                            // demo check.
                            SaveAsProject(strFilepath);
                        }
                        break;

                    case MessageButton.No:
                        break;

                    case MessageButton.Cancel:
                    default:
                        ret = false;    // Signal that we shouldn't run the requested command
                        break;
                }
            }

            return (ret);
        }

        /// <summary>
        /// Replaces the current theme without a save prompt. The new theme is empty, or read from a
        /// template when one is given. It then stamps metadata and the licensee, merges the
        /// installed controls and writes the theme to filepath. Returns the save result, or false
        /// after an exception, in which case an empty theme with no file path is left loaded.
        /// </summary>
        public bool NewProject(string filepath, string name, string tmplFilepath = null)
        {
            bool ret = true;

            // Nuke the current theme (don't need to save this time) and build a new one
            if (String.IsNullOrEmpty(tmplFilepath))
            {
                // No template path, or an empty one, gives a blank theme.
                CurrentTheme = new Theme();
            }
            else
            {
                ThemeReader themeReader = new ThemeReader();
                string errMsg;

                // Read hands back the theme through an out variable. If the read fails, the blank
                // fallback below replaces it.
                if (themeReader.Read(tmplFilepath, out Theme theme, out errMsg))
                {
                    CurrentTheme = theme;
                }
                else
                {
                    CurrentTheme = new Theme();
                    MessageDialog.Show("Template Error", "There was a problem generating a new theme using the selected template.", "An empty theme will be created.", MessageIcon.Error);
                }
            }
            
            // Set the theme metadata with the app version, date of creation + the user
            CurrentTheme.InitialiseMetadata(CoreDataSingleton.Instance.AppVersion, null, CoreDataSingleton.Instance.ActiveLicence.LicencedIndividual, CoreDataSingleton.Instance.ActiveLicence.LicencedCompany);

            // Set the project name to the project file name and the theme group to that of the licenced company
            CurrentTheme.Name = name;
            // A licensed company name of X gives the theme group "X Theme".
            CurrentTheme.ThemeGroup = CoreDataSingleton.Instance.ActiveLicence.LicencedCompany + " Theme";

            // Add any built-in or installed controls
            CurrentTheme.MergeInstalledControls(CoreDataSingleton.Instance.InstalledControls);

            // try a single save - if we can't write, return an error
            // doing this because when saving /new/ a project, we don't have a project context and need to set LastProject...
            try
            {
                // The context path is set before saving because nothing else gives the new theme a
                // path. A successful save then replaces it with the .sgproj name it wrote.
                CoreDataSingleton.Instance.ThemeContextFilePath = filepath;
                // A save that returns false without throwing (a failed write, or the demo block)
                // makes ret false. The new theme stays loaded, so filepath is still recorded as the
                // last project, which keeps a later Save off the previous project's file.
                ret = SaveAsProject(filepath);

                // This project is the one loaded - so set it as the most recent
                Settings.Default.LastProjectFilepath = filepath;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                // After an exception the context path and theme are reset to empty, so no
                // half-built project stays loaded.
                CoreDataSingleton.Instance.ThemeContextFilePath = "";
                CurrentTheme = new Theme();
                ret = false;
            }

            // Force a workspace refresh
            RefreshWorkspace(true);

            // So we can track if the project has unsaved changes on close
            _oldFingerprint.Assign(new ThemeFingerprint(CurrentTheme));

            return ret;
        }

        /// <summary>
        /// If the read fails, CurrentTheme keeps the previously loaded theme. The version checks,
        /// metadata update and fingerprint below act only on a theme just read, so the older one
        /// keeps its metadata and its unsaved changes.
        /// </summary>
        public bool OpenProject(string filepath, bool bFailSilently = false)
        {
            // See the summary above; bOk and newTheme decide which of the steps after the try
            // block apply.
            ThemeReader themeReader = new ThemeReader();
            Theme newTheme = null;
            string errorMsg;
            // Becomes true only after a successful read, and is set back to false when the file
            // was last saved by a newer version.
            bool bOk = false;

            try
            {
                // A failed read comes back as false with a message. Exceptions thrown by the read,
                // or by the settings and recent-file work after it, go to the catch, which also
                // drops the path from the recent list.
                if (themeReader.Read(filepath, out newTheme, out errorMsg))
                {
                    CurrentTheme = newTheme;

                    // Add any built-in or installed controls
                    CurrentTheme.MergeInstalledControls(CoreDataSingleton.Instance.InstalledControls);

                    // Set global properties
                    CoreDataSingleton.Instance.ThemeContextFilePath = filepath;
                    // SaveDirtyProject and the compile prompt later save to this recorded path.
                    Settings.Default.LastProjectFilepath = filepath;

                    // Update MRU List
                    MRUManager.AddMRUEntry(filepath);
                    MRUManager.StoreMRU();
                    RaisePropertyChanged("MRUList");

                    Settings.Default.Save();

                    bOk = true;
                }
                else
                {
                    if (bFailSilently == false)
                        MessageDialog.Show("Open Project Error", "Couldn't read the project file.", errorMsg, MessageIcon.Error);
                }
            }
            catch (Exception ex)
            {
                // File failed to read - drop it out of the MRU and say so
                MRUManager.RemoveMRUEntry(filepath);
                // The MRU list is stored and its change announced straight after removal, so the
                // menu no longer offers the unreadable file.
                MRUManager.StoreMRU();
                RaisePropertyChanged("MRUList");
                if (bFailSilently == false)
                    MessageDialog.Show("Open Project Error", "Couldn't read the project file.", ex.Message, MessageIcon.Error);
            }

            // If we did (successfully) open a project, display a warning if it was created in an older version of TC
            if (CurrentTheme != null && CurrentTheme == newTheme)
            {
                string lastSavedByVersion = (CurrentTheme.Metadata == null ? "0.0.0.0" : CurrentTheme.Metadata.LastSavedByAppVersion);

                // A positive comparison leads to the older-version warning. The project file is
                // first copied beside itself, with the last saver's version and .bak added to the
                // name.
                if (null != CoreDataSingleton.Instance && CoreDataSingleton.Instance.CompareAppVersionTo(lastSavedByVersion) > 0)
                {
                    File.Copy(filepath, String.Format("{0}.{1}.bak", filepath, lastSavedByVersion), true); // true = overwrite if required

                    if (bFailSilently == false)
                        MessageDialog.Show("Version Mismatch", "This theme was created with an older version of the application.", "A backup of the theme structure has been created in the project folder.", MessageIcon.Warning);
                }

                // If the last save was carried out by a later version of the application, alert that we have to update
                if (null != CoreDataSingleton.Instance && CoreDataSingleton.Instance.CompareAppVersionTo(lastSavedByVersion) < 0)
                {
                    if (bFailSilently == false)
                        MessageDialog.Show("Version Mismatch", "The project file you are attempting to load was last saved by a more recent version of Theme Creator.  In order to protect project integrity you must upgrade Theme Creator.",
                            "This is version " + CoreDataSingleton.Instance.AppVersion + " and you are trying to open a file created with " + lastSavedByVersion + "\nVisit the Zenvatix online shop to obtain an update.", MessageIcon.Error);

                    // The theme read from the file stays loaded and its fingerprint is still
                    // taken, while the caller receives false.
                    bOk = false;
                }

                // Lastly update author in metadata
                CurrentTheme.UpdateMetadataAuthor(CoreDataSingleton.Instance.ActiveLicence.LicencedIndividual, CoreDataSingleton.Instance.ActiveLicence.LicencedCompany);
            }

            // Force a workspace refresh
            RefreshWorkspace(true);

            // So we can track if the project has unsaved changes on close
            if (CurrentTheme == newTheme)
                _oldFingerprint.Assign(new ThemeFingerprint(CurrentTheme));

            return bOk;
        }

        /// <summary>
        /// Writes the current theme, forcing the file extension to .sgproj, unless the demo block
        /// applies and overrideDemoCheck is false. On success the written path becomes the context
        /// path, the last project path and the newest recent entry, and the fingerprint is taken
        /// again so IsDirty becomes false. Open documents stay open either way.
        /// </summary>
        public bool SaveAsProject(string filepath, bool overrideDemoCheck = false)
        {
            // The demo check comes first, so a blocked save changes nothing, not even the
            // last-saved metadata.
            if (!overrideDemoCheck)
            {
                if (BlockInDemoMode("Project save prohibited."))
                    return false;
            }                

            // Everytime we save, update the last saved version
            CurrentTheme.UpdateMetadataLastSaved(CoreDataSingleton.Instance.AppVersion);
            
            bool bOK = true;

            XmlSerializer xmlWriter = new XmlSerializer(typeof(Theme));

            // Theme Creator files are referred to as .sgproj Project files - demand that they are saved with that extension
            string outfilename = string.Format("{0}\\{1}.sgproj", Path.GetDirectoryName(filepath), Path.GetFileNameWithoutExtension(filepath));

            ThemeWriter themeWriter = new ThemeWriter();
            string errorMsg;

            // The path is rebuilt from its folder and file name; Work\Lobby.xml is written as
            // Work\Lobby.sgproj, and a path that already ends in .sgproj is unchanged.
            if (themeWriter.Write(outfilename, CurrentTheme, out errorMsg))
            {
                CoreDataSingleton.Instance.ThemeContextFilePath = outfilename;

                Settings.Default.LastProjectFilepath = outfilename;
                MRUManager.AddMRUEntry(outfilename);
                MRUManager.StoreMRU();
                RaisePropertyChanged("MRUList");
                Settings.Default.Save();

                // Push the last saved state into the fingerprint object
                _oldFingerprint.Assign(new ThemeFingerprint(CurrentTheme));
            }
            else
            {
                bOK = false;
            }

            // Refresh the workspace without closing the open style docs
            RefreshWorkspace(false);

            return bOK;
        }

        /// <summary>
        /// Expects CurrentTheme to already hold the imported theme. It stamps fresh metadata naming
        /// the source, saves past the demo block, refreshes the workspace with all documents
        /// closed, and takes the fingerprint again.
        /// </summary>
        public bool ImportTheme(string filepath, string importedFrom)
        {
            bool bOK = true;
            
            // Only the source's file name without its extension is recorded; a source path ending
            // in Lobby.xml records Lobby.
            CurrentTheme.InitialiseMetadata(CoreDataSingleton.Instance.AppVersion, Path.GetFileNameWithoutExtension(importedFrom), CoreDataSingleton.Instance.ActiveLicence.LicencedIndividual, CoreDataSingleton.Instance.ActiveLicence.LicencedCompany);

            // Go through normal save procedures, but override demo mode block
            SaveAsProject(filepath, true);

            // Force a workspace refresh
            RefreshWorkspace();

            // Push the last saved state into the fingerprint object
            _oldFingerprint.Assign(new ThemeFingerprint(CurrentTheme));

            return bOK;
        }

        /// <summary>
        /// Copies images picked in a multi-select dialog into the project's Images folder. Nothing
        /// happens when the dialog is cancelled or no project directory is set. A name clash asks
        /// the user. Yes and No cover one file and YesToAll covers the rest; any other answer is
        /// kept and skips every later clash without asking.
        /// </summary>
        public void ImportImages()
        {
            MessageButton msgRet = MessageButton.None;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.InitialDirectory = Settings.Default.ImageImportDirectory;
            openFileDialog.Filter = "Images (*.jpg;*.png)|*.jpg;*.png";
            openFileDialog.Title = "Import Images to Project";

            // ShowDialog returns a nullable bool, so comparing with true also treats a null result
            // as a cancel.
            if (openFileDialog.ShowDialog() == true && !String.IsNullOrEmpty(CoreDataSingleton.Instance.ThemeContextDirectory))
            {
                // Loop here
                foreach (var fn in openFileDialog.FileNames)
                {
                    // With project directory P, picking a file named logo.png gives
                    // P\Images\logo.png as the destination.
                    string destFilePath = String.Format("{0}\\Images\\{1}", CoreDataSingleton.Instance.ThemeContextDirectory, Path.GetFileName(fn));

                    if (File.Exists(destFilePath))
                    {
                        // The question is asked only while no lasting answer is stored.
                        if (msgRet == MessageButton.None)
                            msgRet = MessageDialog.Show("File already exists!", "Do you want to overwrite this image?  This operation cannot be undone.", Path.GetFileName(fn), MessageIcon.Question, MessageButton.YesNoAll);

                        // A single Yes is cleared after the copy so the next clash asks again,
                        // while YesToAll stays for the remaining files.
                        if (msgRet == MessageButton.YesToAll || msgRet == MessageButton.Yes)
                        {
                            // A file picked from the project's own Images folder has the same
                            // source and destination path, so the copy is skipped for it.
                            if (fn != destFilePath)             // Mantis #0004754 - data loss from overwritng a file if you import a file from the /Images folder
                                File.Copy(fn, destFilePath, true);

                            // Clear the response if we're overriding just the single issue
                            if (msgRet == MessageButton.Yes || msgRet == MessageButton.No)
                                msgRet = MessageButton.None;
                        }
                        else
                        {
                            // Skip this one, and ask again for the next one if the answer was just for this image
                            if (msgRet == MessageButton.No)
                                msgRet = MessageButton.None;
                        }
                    }
                    else
                    {
                        if (fn != destFilePath)             // Mantis #0004754 - data loss from overwritng a file if you import a file from the /Images folder
                            File.Copy(fn, destFilePath);
                    }
                }

                // FileName is the first selected file, so its folder becomes the starting folder
                // of the next import.
                Settings.Default.ImageImportDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                Settings.Default.Save();
            }
        }

        public void RemoveStatesByImageName(string fileName)
        {
            CoreDataSingleton.Instance.ThemeContext.RemoveStatesByImageName(fileName);
        }

        /// <summary>
        /// Every open document is refreshed after the replacement so the tabs show the new family.
        /// </summary>
        public void GlobalReplaceFontFamily(string from, string to)
        {
            CurrentTheme.GlobalReplaceFontFamily(from, to);
            UpdateAllDocuments();
        }
        
#region GUI Update Functions
        /// <summary>
        /// Clears the shared installed control list, then refills it from the controls subfolders
        /// of the system and user paths stored under a machine-wide registry key. If the key is
        /// absent, the list stays empty.
        /// </summary>
        public void LoadControls()
        {
            CoreDataSingleton.Instance.InstalledControls.Clear();

            // The 32-bit registry view is opened whatever the process bitness, so the key is found
            // where 32-bit installers write it on 64-bit Windows.
            using (RegistryKey controlsKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Crestron Electronics Inc.\Crestron Core 3 UI Controls", false))
            {
                if (null == controlsKey)
                    return;

                string path = (string)controlsKey.GetValue("SysCtrls Path");
                if (null != path)
                    ScrapeControls(path + "\\controls");

                path = (string)controlsKey.GetValue("UserCtrls Path");
                if (null != path)
                    ScrapeControls(path + "\\controls");
            }
        }

        /// <summary>
        /// Rebuilds the installed list and merges it into the current theme. A theme must be
        /// loaded, as CurrentTheme is used without a check.
        /// </summary>
        public void ReloadControls()
        {
            LoadControls();
            CurrentTheme.MergeInstalledControls(CoreDataSingleton.Instance.InstalledControls);
        }

        /// <summary>
        /// Parses each XML file in controlPath into a ThemeControl using its categoryname,
        /// controlname and thumbnail elements and any element whose Type attribute is style. A file
        /// that yields no style targets is ignored. The rest are marked installed and consistent,
        /// given a thumbnail when one exists, and added to the installed list.
        /// </summary>
        private void ScrapeControls(string controlPath)
        {
            string[] ctrlPaths = null;

            // A missing or unreadable folder leaves ctrlPaths null, so the folder is skipped with
            // no message.
            try
            {
                // Returns full path
                ctrlPaths = Directory.GetFiles(controlPath, "*.xml");
            }
            catch (Exception ex)
            {

            }

            if (null != ctrlPaths)
            {
                foreach (string ctrlPath in ctrlPaths)
                {
                    ThemeControl themeControl = new ThemeControl();
                    string thumbnailPath = null;
                    XmlReader reader = null;

                    try
                    {
                        reader = XmlReader.Create(ctrlPath);

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // Element names are lowered before comparing, so CategoryName and
                                // categoryname both match.
                                if (null != reader.Name && reader.Name.ToLower() == "categoryname")
                                {
                                    themeControl.CategoryAttribute = (string)reader.ReadElementContentAs(typeof(string), null);
                                }
                                else if (null != reader.Name && reader.Name.ToLower() == "controlname")
                                {
                                    themeControl.NameAttribute = (string)reader.ReadElementContentAs(typeof(string), null);
                                }
                                else if (null != reader.Name && reader.Name.ToLower() == "thumbnail")
                                {
                                    // Search for the thumbnail defn
                                    thumbnailPath = controlPath + "\\" + (string)reader.ReadElementContentAs(typeof(string), null);
                                }
                                else
                                {
                                    // Find style elements (eg <callout>)
                                    string xmltype = reader.GetAttribute("Type");

                                    // Any other element whose Type attribute reads "style" in any
                                    // letter case becomes a style target named after the element,
                                    // with its title attribute as the title.
                                    if (null != xmltype && xmltype.ToLower() == "style")
                                    {
                                        ThemeControlStyle themeControlStyle = new ThemeControlStyle();
                                        themeControlStyle.StyleEntity = reader.Name;
                                        themeControlStyle.TitleAttribute = reader.GetAttribute("title");

                                        themeControl.ControlStyles.Add(themeControlStyle);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failure is reported per file. Style targets parsed before the error
                        // are kept, and the control is still added if there are any.
                        MessageDialog.Show("Control Read Failed", "Failed reading Smart Graphics control.", ex.Message, MessageIcon.Warning);
                    }
                    finally
                    {
                        // The reader is closed in finally so the file handle is released after a
                        // parse error too.
                        if (null != reader)
                            reader.Close();
                    }

                    // If there was nothing there then just ignore and go for next xml
                    if (themeControl.ControlStyles.Count > 0)
                    {
                        // Only controls with at least one style target reach here and are added to
                        // the installed list.
                        themeControl.IsInstalled = true;
                        themeControl.IsConsistent = true;

                        // The thumbnail element names a file relative to the controls folder, e.g.
                        // btn.png resolves to controlPath\btn.png. File.Exists returns false for a
                        // null path, so a control without that element simply gets no thumbnail.
                        if (File.Exists(thumbnailPath))
                        {
                            try
                            {
                                // The file is read whole by ReadAllBytes and closed, so the bitmap
                                // decodes from the memory stream and not from the file.
                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                byte[] thumbnailBytes = System.IO.File.ReadAllBytes(thumbnailPath);

                                ms.Write(thumbnailBytes, 0, thumbnailBytes.Length);
                                ms.Position = 0;

                                BitmapImage img = new BitmapImage();
                                img.BeginInit();
                                img.StreamSource = ms;
                                img.EndInit();

                                themeControl.Thumbnail = new ColourKeyBitmap();
                                themeControl.Thumbnail.Source = img;

                                // Get the transparency colour by sampling the top left-hand corner of the bitmap
                                byte[] pixels = new byte[4];
                                img.CopyPixels(new System.Windows.Int32Rect(0, 0, 1, 1), pixels, 4, 0);

                                // BGR - bit freaky, seems to be returned the other way around
                                themeControl.Thumbnail.TransparentColor = System.Windows.Media.Color.FromRgb(pixels[2], pixels[1], pixels[0]);
                            }
                            catch (Exception ex)
                            {
                                MessageDialog.Show("Control Thumbnail Error", "Failed reading Smart Graphics control thumbnail for " + themeControl.NameAttribute, ex.Message, MessageIcon.Warning);
                            }
                        }

                        // Added to the shared list that MergeInstalledControls later merges into
                        // themes.
                        CoreDataSingleton.Instance.InstalledControls.Add(themeControl);
                    }
                }
            }
        }

        /// <summary>
        /// Renames the style and notifies the styles view through RefreshStyleEvent, the controls
        /// tree directly, and any open tab for the same style object. ControlsByCategory must be
        /// assigned.
        /// </summary>
        public void UpdateStyleName(ThemeStyle style, string newName)
        {
            // Style persistency object
            style.NameAttribute = newName;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleEvent>().Publish(style);

            // Controls tree in the far left window
            ControlsByCategory.RefreshStyle(style);

            // Refresh any open document tabs
            foreach (StyleDocumentViewModel doc in EditingStyles)
            {
                if (doc.refStyle == style)
                {
                    doc.RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Changes a style's ID. Every control style target is rewritten from the old UID to the
        /// new one first, because the old value is lost once the style is reassigned. Views are
        /// then refreshed as for a rename.
        /// </summary>
        public void UpdateStyleId(ThemeStyle style, uint id)
        {
            // We need to propagate the style ID throughout the persistency model
            foreach (ThemeControl themeControl in CurrentTheme.Controls)
            {
                foreach (ThemeControlStyle themeControlStyle in themeControl.ControlStyles)
                {
                    // The style still carries its old UID here, which is the value being replaced.
                    themeControlStyle.ReplaceStyleByID(style.UIDAttribute, id);
                }
            }

            // Reassign
            style.UIDAttribute = id;

            // Style persistency object
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleEvent>().Publish(style);

            // Controls tree in the far left window
            ControlsByCategory.RefreshStyle(style);

            // Refresh any open document tabs if a /new/ style
            foreach (StyleDocumentViewModel doc in EditingStyles)
            {
                if (doc.refStyle == style)
                {
                    doc.RaisePropertyChanged("StyleID");
                }
            }
        }

        /// <summary>
        /// Swaps the fill type object and publishes RefreshStyleDocumentEvent so views bound to the
        /// style redraw.
        /// </summary>
        public void UpdateScalingMode(ThemeStyle style, ThemeStyleFillType fillType)
        {
            style.FillType = fillType;

            // Update all view models that reference this fill type (such as SimpleStyleRefs)
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        /// <summary>
        /// The slice coordinates are applied only when the fill type is a nine-slice; the refresh
        /// event is published either way.
        /// </summary>
        public void UpdateNineSliceAttributes(ThemeStyle style, uint x1, uint y1, uint x2, uint y2)
        {
            // We need to cast it before we add the attributes
            if (style.FillType is ThemeStyleFillTypeNineSlice)
            {
                ((ThemeStyleFillTypeNineSlice)(style.FillType)).x1 = x1;
                ((ThemeStyleFillTypeNineSlice)(style.FillType)).y1 = y1;
                ((ThemeStyleFillTypeNineSlice)(style.FillType)).x2 = x2;
                ((ThemeStyleFillTypeNineSlice)(style.FillType)).y2 = y2;
            }

            // Update all view models that reference this fill type (such as SimpleStyleRefs)
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        /// <summary>
        /// A default of 0 counts as unset for GetStyleDefaultWidth and GetStyleDefaultHeight, which
        /// then fall back to the image size.
        /// </summary>
        public void UpdateScalingConstraints(ThemeStyle style, uint defW, uint defH, uint maxW, uint maxH)
        {
            style.ScalingConstraint.DefaultWidth = defW;
            style.ScalingConstraint.DefaultHeight = defH;
            style.ScalingConstraint.MaxWidth = maxW;
            style.ScalingConstraint.MaxHeight = maxH;

            // Update all view models that reference this fill type (such as SimpleStyleRefs)
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        /// <summary>
        /// A DefaultWidth of 0 falls back to the pixel width of the first state's image; 0 with a
        /// 120-pixel-wide first image gives 120.
        /// </summary>
        public uint GetStyleDefaultWidth(ThemeStyle style)
        {
            uint ret = style.ScalingConstraint.DefaultWidth;

            if (ret == 0)
                ret = GetStyleNominalWidth(style);

            return ret;
        }

        /// <summary>
        /// Looks only at the first state's image. Returns 0 when the style has no states or that
        /// image is not in the project list.
        /// </summary>
        public uint GetStyleNominalWidth(ThemeStyle style)
        {
            uint ret = 0;

            if (style.States.Count > 0)
            {
                ProjectImagesViewModel projectImagesViewModel = (ProjectImagesViewModel)ProjectImages.DataContext;
                ProjectImage image = projectImagesViewModel.GetImageByFilename(style.States[0].ImageFilename);

                if (null != image)
                    ret = (uint)image.Thumbnail.PixelWidth;
            }

            return ret;
        }

        /// <summary>
        /// Same fallback as the width: a stored 0 is replaced by the first state's image height.
        /// </summary>
        public uint GetStyleDefaultHeight(ThemeStyle style)
        {
            uint ret = style.ScalingConstraint.DefaultHeight;

            if (ret == 0)
                ret = GetStyleNominalHeight(style);
            
            return ret;
        }

        /// <summary>
        /// Mirrors GetStyleNominalWidth for height, with the same 0 results for no states or an
        /// unknown image.
        /// </summary>
        public uint GetStyleNominalHeight(ThemeStyle style)
        {
            uint ret = 0;

            if (style.States.Count > 0)
            {
                ProjectImagesViewModel projectImagesViewModel = (ProjectImagesViewModel)ProjectImages.DataContext;
                ProjectImage image = projectImagesViewModel.GetImageByFilename(style.States[0].ImageFilename);

                if (null != image)
                    ret = (uint)image.Thumbnail.PixelHeight;
            }

            return ret;
        }
#endregion

#region Font Modification Functions

        /// <summary>
        /// Sets a style's font family and passes it to the states. With bOverwriteAll every state
        /// takes it; otherwise only states still matching the style's old family do, so states
        /// changed away from the style keep their own. A style in Arial with states Arial and
        /// Verdana changed to Tahoma leaves Tahoma and Verdana.
        /// </summary>
        public void UpdateFontFamily(ThemeStyle style, string family, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.Name == style.Font.Name)
                    state.Font.Name = family;
            }

            // The style's own value changes after the loop because the loop compares each state
            // with the old style value.
            style.Font.Name = family;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        /// <summary>
        /// Changes one state alone and publishes the state refresh event rather than the style one.
        /// </summary>
        public void UpdateFontFamily(ThemeStyleState state, string family)
        {
            state.Font.Name = family;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Same inherit rule for size: a style at 12 with states at 12 and 16, set to 14 without
        /// overwrite, leaves the states at 14 and 16.
        /// </summary>
        public void UpdateFontSize(ThemeStyle style, uint size, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.Size == style.Font.Size)
                    state.Font.Size = size;
            }

            style.Font.Size = size;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontSize(ThemeStyleState state, uint size)
        {
            state.Font.Size = size;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Colours are compared as strings, so a state only follows the style when its colour text
        /// matches the style's exactly.
        /// </summary>
        public void UpdateFontColour(ThemeStyle style, string colour, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.Colour == style.Font.Colour)
                    state.Font.Colour = colour;
            }

            style.Font.Colour = colour;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontColour(ThemeStyleState state, string colour)
        {
            state.Font.Colour = colour;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// With bOverwriteAll false, only states whose bold flag equals the style's old flag follow
        /// the change.
        /// </summary>
        public void UpdateFontWeight(ThemeStyle style, bool bIsBold, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.IsBold == style.Font.IsBold)
                    state.Font.IsBold = bIsBold;
            }

            style.Font.IsBold = bIsBold;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontWeight(ThemeStyleState state, bool bIsBold)
        {
            state.Font.IsBold = bIsBold;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Same inherit rule for italic: states that already differ from the style keep their own
        /// setting unless bOverwriteAll is true.
        /// </summary>
        public void UpdateFontStyle(ThemeStyle style, bool bIsItalic, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.IsItalic == style.Font.IsItalic)
                    state.Font.IsItalic = bIsItalic;
            }

            style.Font.IsItalic = bIsItalic;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontStyle(ThemeStyleState state, bool bIsItalic)
        {
            state.Font.IsItalic = bIsItalic;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Same inherit rule for underline, decided by comparing each state's flag with the style's
        /// old flag.
        /// </summary>
        public void UpdateFontUnderline(ThemeStyle style, bool bIsUnderline, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.IsUnderline == style.Font.IsUnderline)
                    state.Font.IsUnderline = bIsUnderline;
            }

            style.Font.IsUnderline = bIsUnderline;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontUnderline(ThemeStyleState state, bool bIsUnderline)
        {
            state.Font.IsUnderline = bIsUnderline;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Same inherit rule for anti-aliasing, compared by enum value.
        /// </summary>
        public void UpdateFontAliasing(ThemeStyle style, ThemeFontStyle.AntiAlias alias, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.AntiAliasing == style.Font.AntiAliasing)
                    state.Font.AntiAliasing = alias;
            }

            style.Font.AntiAliasing = alias;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontAliasing(ThemeStyleState state, ThemeFontStyle.AntiAlias alias)
        {
            state.Font.AntiAliasing = alias;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Same inherit rule for horizontal alignment: a style Left with states Left and Right, set
        /// to Centre without overwrite, leaves Centre and Right.
        /// </summary>
        public void UpdateFontHorzAlign(ThemeStyle style, ThemeFontStyle.HorzAlign align, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.HorizontalAlign == style.Font.HorizontalAlign)
                    state.Font.HorizontalAlign = align;
            }

            style.Font.HorizontalAlign = align;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontHorzAlign(ThemeStyleState state, ThemeFontStyle.HorzAlign align)
        {
            state.Font.HorizontalAlign = align;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

        /// <summary>
        /// Same inherit rule for vertical alignment, compared by enum value.
        /// </summary>
        public void UpdateFontVertAlign(ThemeStyle style, ThemeFontStyle.VertAlign align, bool bOverwriteAll)
        {
            foreach (ThemeStyleState state in style.States)
            {
                if (bOverwriteAll || state.Font.VerticalAlign == style.Font.VerticalAlign)
                    state.Font.VerticalAlign = align;
            }

            style.Font.VerticalAlign = align;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(style);
        }

        public void UpdateFontVertAlign(ThemeStyleState state, ThemeFontStyle.VertAlign align)
        {
            state.Font.VerticalAlign = align;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(state);
        }

#endregion
#region State Update Methods
        /// <summary>
        /// Renames a state and raises "Name" on every editing state in any open document that wraps
        /// that same state object.
        /// </summary>
        public void UpdateStateName(ThemeStyleState state, string newName)
        {
            state.NameAttribute = newName;

            // Refresh any open document tabs
            foreach (StyleDocumentViewModel doc in EditingStyles)
            {
                foreach (EditStyleState eState in doc.States)
                {
                    if (eState.refState == state)
                    {
                        eState.RaisePropertyChanged("Name");
                    }
                }
            }
        }
#endregion

#region Maintenance Updates

        /// <summary>
        /// Looks for a newer version in the background. Only a newer version prompts the user, on
        /// the UI thread; no answer prompts nothing.
        /// </summary>
        public void CheckForNewVersion()
        {
            // The address is read on the calling thread before the background task starts.
            string address = Settings.Default.VersionCheckAddress;

            // The lookup runs on a thread pool task so the caller is not held up while it waits
            // for the answer.
            System.Threading.Tasks.Task.Run(() =>
            {
                string newVer = CoreDataSingleton.Instance.GetNewerAppVersion(address);

                if (newVer != null)
                    CoreDataSingleton.Instance.EventAggregator.GetEvent<VersionUpdateAvailableEvent>().Publish(newVer);
            });
        }

        /// <summary>
        /// Subscribed with UIThread delivery, so this dialog runs on the UI thread even though the
        /// event is published from the background task. On Yes the download link is passed to
        /// Process.Start.
        /// </summary>
        private void OnVersionUpdateAvailableEventHandler(string newVer)
        {
            if (MessageDialog.Show("New Version Available", "There is a newer version of Theme Creator available. (" + newVer + ") You may not be able to open projects created by later verisons, so we suggest you upgrade.", "Do you want to download the latest installer?", MessageIcon.Warning, MessageButton.YesNo) == MessageButton.Yes)
            {
                string link = "https://downloads.example/themecreator/setup.exe";

                try
                {
                    System.Diagnostics.Process.Start(link);
                }
                catch (System.ComponentModel.Win32Exception noBrowser)
                {
                    // Only a Win32Exception carrying this one error code gets a dialog; other
                    // codes are passed over silently.
                    if (noBrowser.ErrorCode == -2147467259)
                        MessageDialog.Show("Update Error", "We were unable to download the latest installer.", noBrowser.Message, MessageIcon.Error, MessageButton.Ok);
                }
                catch (Exception other)
                {
                    MessageDialog.Show("Update Error", "We were unable to download the latest installer.", other.Message, MessageIcon.Error, MessageButton.Ok);
                }
            }
        }
#endregion
        /// <summary>
        /// The version text is read from standard error, where this command writes it. The result
        /// is null if java cannot be started, and the call waits until the process closes its error
        /// stream and exits; the process is then released.
        /// </summary>
        public string GetJavaVersionInformation()
        {
            string strOut = null;

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("java", "-version ");
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                // Stream redirection is only allowed with UseShellExecute false.
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                using Process process = new Process() { StartInfo = startInfo };
                process.Start();
                strOut = process.StandardError.ReadToEnd();
                process.WaitForExit();
            }
            catch
            {
                // Do nothing - we can't find java
            }

            return (strOut);
        }
    }
}
