/*
 * Imports a packaged theme into a project folder by running a state machine on a BackgroundWorker.
 * The machine unzips the package into a Working folder, reads the theme XML, and reads the image
 * SWF twice: once for its size and once for its tags. It then maps image class names to SWF
 * character IDs, writes each bitmap tag to the Images folder, copies the preview image, and
 * normalises the styles. The fields swfFileSize, swfBytesRead, imageCount, tagListImages and
 * projectPath carry data between the states, the SWF tag callback and the image-writing helpers.
 * Progress and status go to the view through OverallProgress, TaskProgress and CurrentTask change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Zenvatix.Libs.SWF;
using Zenvatix.Libs.SWF.Tags;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	/// <summary>
	/// ViewModel for the import theme view
	/// </summary>
	public class ImportThemeViewModel : ViewModelBase
	{
        /// <summary>
        /// Used only as a gate: installed controls are merged into the imported theme only when
        /// this is non-null.
        /// </summary>
        public ApplicationViewModel refApp;
        /// <summary>
        /// Total SWF length, taken from the header on the first read of the image SWF. The tag
        /// callback uses it as the divisor for TaskProgress, so it must be set before the second
        /// read starts.
        /// </summary>
        private UInt32 swfFileSize = 0;
        private UInt32 swfBytesRead = 0;
        private string projectPath;
        public string OldThemeName;
        public string themeName;
        /// <summary>
        /// Counts the lossless and JPEG bitmap tags seen during the second SWF read. WRITE_IMAGES
        /// uses it as the denominator of its progress.
        /// </summary>
        private UInt32 imageCount = 0;
        /// <summary>
        /// Tag list from the second SWF read. RESOLVE_IMAGE_CLASSES looks up its SymbolClass tag,
        /// and WRITE_IMAGES walks it for bitmap tags.
        /// </summary>
        private BaseTagCollection tagListImages;

        /// <summary>
        /// Percentage computed from the ordinal of the current state, set at the top of every loop
        /// pass.
        /// </summary>
        public UInt32 OverallProgress { get; set; }
        public UInt32 TaskProgress { get; set; }
        public String CurrentTask { get; set; }
        public String ProjectName { get; set; }
        /// <summary>
        /// True whenever the active licence does not report itself as unlicensed.
        /// </summary>
        public bool NotLockForDemo
        {
            get { return !CoreDataSingleton.Instance.ActiveLicence.IsUnlicenced(); }
        }

        /// <summary>
        /// The declaration order is significant. OverallProgress is each state's ordinal times 100
        /// divided by COMPLETE's ordinal (10), so EXTRACT_IMAGES (4) shows 40%. TERMINATE is never
        /// displayed because the loop exits first.
        /// </summary>
        private enum ImportStates
        {
            START,
            CHECK_PATHS,
            INFLATE_THEME,
            READ_THEME_XML,
            EXTRACT_IMAGES,
            RESOLVE_IMAGE_CLASSES,
            WRITE_IMAGES,
            EXTRACT_FONTS,
            COPY_PREVIEW_IMAGE,
            POST_IMPORT_PROCESSING,
            COMPLETE,
            TERMINATE,
        }

        /// <summary>
        /// Applies three checks in order: a name that is null or empty fails, a name starting with
        /// a digit fails, and any character other than letters, digits, whitespace or underscore
        /// fails. For example, "2Blue" fails the second check, "Blue-Night" fails the third, and
        /// "Blue Night_2" passes. errMsg always receives a message, "All OK" on success.
        /// </summary>
        public bool CheckNameIsValid(ref string errMsg, string name)
        {
            errMsg = "All OK";

            if (name == null || name.Length == 0)
            {
                errMsg = "The theme name cannot be empty";
                return false;
            }

            if ((name != null) && (name.Length > 0))
            {
                Regex rgx = new Regex("^[0-9]");
                if (rgx.IsMatch(name))
                {
                    errMsg = "The theme name cannot begin with a number";
                    return false;
                }

                Regex rgx2 = new Regex("^[a-zA-Z0-9\\s_]*$");
                if (!rgx2.IsMatch(name))
                {
                    errMsg = "The theme name cannot contain the special characters  !@#$%^&*()";
                    return false;
                }
            }

			return true;
        }

		/// <summary>
		/// Sets both ProjectName and themeName from the file name of the saved import path in
		/// settings. For example, "C:\Themes\Blue.ext" gives "Blue".
		/// </summary>
		public void DeriveProjectandThemeName()
		{
			ProjectName = Path.GetFileNameWithoutExtension(Properties.Settings.Default.ImportCompiledThemeFilepath);
            themeName = ProjectName;
			this.RaisePropertyChanged("ProjectName");
        }
        
        public void DeriveProjectName()
        {
            this.ProjectName = Path.GetFileNameWithoutExtension(projectPath);
            this.RaisePropertyChanged("ProjectName");
            this.themeName = ProjectName;
        }

        /// <summary>
        /// Unlike the parameterless overload, this also raises a change notification for ThemeName.
        /// </summary>
        public void DeriveProjectName(string path)
        {
            this.ProjectName = Path.GetFileNameWithoutExtension(path);
            this.RaisePropertyChanged("ProjectName");
            this.themeName = ProjectName;
            this.RaisePropertyChanged("ThemeName");
        }

        public void ProjectNameChanged(string name)
        {
            this.ProjectName = name;
            this.themeName = ProjectName;
            this.RaisePropertyChanged("ProjectName");
        }

        /// <summary>
        /// Loops through ImportStates until TERMINATE or cancellation. It returns the populated
        /// Theme on success and null on any failure or cancellation. ProjectName must already be
        /// set, because it names the project folder under destworkpath.
        /// </summary>
        public Theme ImportThemeToWorkingDirectory(string themepath, string destworkpath, BackgroundWorker worker, DoWorkEventArgs args)
        {
            // For example, destworkpath "D:\Work" with ProjectName "Blue" gives "D:\Work\Blue".
            // The Images and Working folders are created beneath it.
            projectPath = destworkpath + "\\" + ProjectName;

            Theme importedTheme = null;
            ImportStates state = ImportStates.START;

            List<ImportImageClass> imgClassList = new List<ImportImageClass>();

            while (state != ImportStates.TERMINATE)
            {
                // Cancellation is checked only between states, so a running stage such as
                // unzipping finishes before the loop stops. After cancellation, importedTheme
                // keeps whatever it held at that point.
                args.Cancel = worker.CancellationPending;
                if (args.Cancel) break;

                OverallProgress = (uint)((int)state * 100 / (int)ImportStates.COMPLETE);
                this.RaisePropertyChanged("OverallProgress");
                TaskProgress = 0;
                this.RaisePropertyChanged("TaskProgress");

                switch (state)
                {
                    case ImportStates.START:
                        CurrentTask = "Initialising...";
                        this.RaisePropertyChanged("CurrentTask");
                        state = ImportStates.CHECK_PATHS;
                        break;

                    case ImportStates.CHECK_PATHS:
                        CurrentTask = "Checking file paths...";
                        this.RaisePropertyChanged("CurrentTask");

                        if (!Directory.Exists(projectPath))
                        {
                            Directory.CreateDirectory(projectPath);
                        }
                        // An existing Images folder is taken as a sign of a previous project. The
                        // user must confirm before that folder is deleted and recreated empty.
                        if (Directory.Exists(String.Format("{0}\\Images", projectPath)))
                        {
                            if (MessageBox.Show("It looks like you're about to overwrite an existing theme project.\nAre you sure you want to do this?  All existing project data will be lost.", "Confirm Overwrite?", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                            {
                                CurrentTask = "Cancelled by user";
                                this.RaisePropertyChanged("CurrentTask");
                                importedTheme = null;
                                state = ImportStates.TERMINATE;
                                // This break leaves the switch, not the while loop. The loop then
                                // sees TERMINATE and exits.
                                break;
                            }
                            Directory.Delete(String.Format("{0}\\Images", projectPath), true);
                        }
                        Directory.CreateDirectory(String.Format("{0}\\Images", projectPath));
                        state = ImportStates.INFLATE_THEME;
                        break;

                    case ImportStates.INFLATE_THEME:
                        CurrentTask = "Deconstructing theme...";
                        this.RaisePropertyChanged("CurrentTask");

                        ZipFile zf = null;
                        try
                        {                            
                            FileStream fs = File.OpenRead(themepath);
                            OldThemeName = System.IO.Path.GetFileNameWithoutExtension(themepath);

                            zf = new ZipFile(fs);
                            // The trailing backslash makes the prefix test below match only paths
                            // inside Working, not a sibling folder such as "WorkingX".
                            String workingRoot = Path.GetFullPath(String.Format("{0}\\Working\\", projectPath));
                            UInt32 i = 0;
                            foreach (ZipEntry zipEntry in zf)
                            {
                                i++;
                                CurrentTask = String.Format("Deconstructing theme ({0}/{1})", i, zf.Count);
                                this.RaisePropertyChanged("CurrentTask");
                                // For example, entry 3 of 12 gives 25. Directory entries count
                                // toward the total even though they are skipped.
                                TaskProgress = i * 100 / (uint)(zf.Count);
                                this.RaisePropertyChanged("TaskProgress");

                                if (!zipEntry.IsFile)
                                {
                                    continue;
                                }
                                String entryFileName = zipEntry.Name;

                                // Each entry name is resolved to an absolute path. Names whose
                                // resolved path falls outside the Working folder, such as ones
                                // containing "..\" segments, are skipped.
                                String fullZipToPath = Path.GetFullPath(Path.Combine(workingRoot, entryFileName));
                                if (!fullZipToPath.StartsWith(workingRoot, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                byte[] buffer = new byte[4096];     // 4K is optimum
                                Stream zipStream = zf.GetInputStream(zipEntry);

                                // Folders named in the entry path are created on demand, because
                                // zip packages need not list directory entries before the files
                                // inside them.
                                string directoryName = Path.GetDirectoryName(fullZipToPath);
                                if (directoryName.Length > 0)
                                    Directory.CreateDirectory(directoryName);

                                using (FileStream streamWriter = File.Create(fullZipToPath))
                                {
                                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                                }                                
                            }                            
                        }
                        catch (Exception ex)
                        {
                            CurrentTask = "Error! The theme cannot be read - cannot contine";
                            this.RaisePropertyChanged("CurrentTask");
                            MessageBox.Show("The theme couldn't be opened:\n" + ex.Message, "Error importing theme...", MessageBoxButton.OK, MessageBoxImage.Warning);
                            importedTheme = null;
                            state = ImportStates.TERMINATE;
                            // Breaking here leaves the switch before the READ_THEME_XML
                            // transition. The finally block still closes the zip.
                            break;
                        }
                        finally
                        {
                            if (zf != null)
                            {
                                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                                zf.Close(); // Ensure we release resources
                            }
                        }

                        state = ImportStates.READ_THEME_XML;
                        break;

                    case ImportStates.READ_THEME_XML:
                        CurrentTask = "Reading theme...";
                        this.RaisePropertyChanged("CurrentTask");

                        ThemeXmlReader xmlReader = new ThemeXmlReader();
                        CrestronThemeFontInfo fontInfo = new CrestronThemeFontInfo();
                        // The theme XML must be named after the package file. For example, package
                        // "Blue.ext" is read from Working\Blue.xml. imgClassList is passed in, and
                        // the later stages expect it to hold the image classes the theme
                        // references.
                        importedTheme = xmlReader.ReadTheme(String.Format("{0}\\Working\\{1}.xml", projectPath, OldThemeName), fontInfo, imgClassList);
                        if (importedTheme == null)
                        {
                            CurrentTask = "Failed reading theme configuration!";
                            this.RaisePropertyChanged("CurrentTask");
                            state = ImportStates.TERMINATE;
                        }
                        else
                        {
                            state = ImportStates.EXTRACT_IMAGES;
                        }
                        break;

                    case ImportStates.EXTRACT_IMAGES:
                        CurrentTask = "Extracting theme images...";
                        this.RaisePropertyChanged("CurrentTask");
                        TaskProgress = 0;
                        this.RaisePropertyChanged("TaskProgress");

                        // Read the image SWF twice - the first pass allows us to track the progress
                        try
                        {
                            // First pass: only the header is read, so that swfFileSize is known
                            // before the tag callback starts dividing by it.
                            SwfReader imgReader = new SwfReader(String.Format("{0}\\Working\\{1}", projectPath, importedTheme.ImportImageSWF));

                            SwfHeader header = imgReader.ReadSwfHeader();
                            swfFileSize = header.FileSize;
                            swfBytesRead = 0;
                            imgReader.Close();
                            imageCount = 0;

                            // Second pass: ReadSwf calls ImageSWFTagAdded for each tag, which
                            // updates swfBytesRead, imageCount and TaskProgress. An exception from
                            // that callback lands in the catch below and terminates the import.
                            imgReader = new SwfReader(String.Format("{0}\\Working\\{1}", projectPath, importedTheme.ImportImageSWF));

                            imgReader.ReadSwf(new TagAddedEvent(ImageSWFTagAdded));
                            // Kept in a field because the next two states run on later loop
                            // passes.
                            tagListImages = imgReader.GetTagList;
                            imgReader.Close();

                            System.GC.Collect();
                            System.GC.WaitForPendingFinalizers();
                            
                            state = ImportStates.RESOLVE_IMAGE_CLASSES;
                            break;
                        }
                        catch (Exception)
                        {
                            CurrentTask = "Error! The Image SWF cannot be read - cannot contine";
                            this.RaisePropertyChanged("CurrentTask");
                            importedTheme = null;
                            state = ImportStates.TERMINATE;
                            break;
                        }

                    case ImportStates.RESOLVE_IMAGE_CLASSES:
                        CurrentTask = "Resolving Images Classes...";
                        this.RaisePropertyChanged("CurrentTask");
                        TaskProgress = 0;
                        this.RaisePropertyChanged("TaskProgress");
                        // Only the first SymbolClass tag is used. Without one there is no way to
                        // map class names to character IDs, so the import stops.
                        SymbolClassTag tagSC = (SymbolClassTag)(tagListImages.GetFirstOfType(TagCodeEnum.SymbolClass));

                        if (tagSC == null)
                        {
                            CurrentTask = "Error! The Image SWF is missing important data - cannot contine";
                            this.RaisePropertyChanged("CurrentTask");
                            importedTheme = null;
                            state = ImportStates.TERMINATE;
                            break;
                        }

                        UInt32 resolvedCount = 0;
                        foreach (ImportImageClass imgClass in imgClassList)
                        {
                            resolvedCount++;
                            // Each class name must be a key in the symbol table. The resulting
                            // character ID is what WriteImagePNGData and WriteImageJpegData later
                            // match bitmap tags against. An empty class list skips the loop, so no
                            // division occurs.
                            imgClass.charID = tagSC.SymList[imgClass.className];
                            TaskProgress = (resolvedCount * 100 / ((UInt32)imgClassList.Count));
                            this.RaisePropertyChanged("TaskProgress");
                        }
                        state = ImportStates.WRITE_IMAGES;
                        break;

                    case ImportStates.WRITE_IMAGES:
                        CurrentTask = "Writing Images...";
                        this.RaisePropertyChanged("CurrentTask");
                        TaskProgress = 0;
                        this.RaisePropertyChanged("TaskProgress");
                        
                        UInt32 k = 0;
                        
                        // Only lossless-2 and JPEG-2 bitmap tags are written. Each write removes
                        // its matched classes from imgClassList, which the emptiness check after
                        // the loop depends on.
                        foreach (BaseTag tag in tagListImages)
                        {
                            if (tag.GetType() == typeof(Zenvatix.Libs.SWF.Tags.DefineBitsLossLess2Tag))
                            {
                                k++;
                                WriteImagePNGData(importedTheme, imgClassList, (DefineBitsLossLess2Tag)tag);
                            }
                            else if (tag.GetType() == typeof(Zenvatix.Libs.SWF.Tags.DefineBitsJpeg2Tag))
                            {
                                k++;
                                WriteImageJpegData(importedTheme, imgClassList, (DefineBitsJpeg2Tag)tag);
                            }

                            CurrentTask = String.Format("Writing Image ({0}/{1})", k, imageCount);
                            this.RaisePropertyChanged("CurrentTask");
                            // Math.Max keeps the divisor at least 1 when no image tags were
                            // counted. For example, 5 of 20 images gives 25.
                            TaskProgress = (k * 100 / Math.Max(imageCount, 1));
                            this.RaisePropertyChanged("TaskProgress");
                        }

                        // Once done, the imgClassList should be empty - if not, there's a problem
                        if (imgClassList.Count != 0)
                        {
                            CurrentTask = "Error! The theme contains inconsistent image resources - cannot contine";
                            this.RaisePropertyChanged("CurrentTask");
                            importedTheme = null;
                            state = ImportStates.TERMINATE;
                            break;
                        }
                        else
                        {
                            state = ImportStates.EXTRACT_FONTS;
                        }
                        break;

                    case ImportStates.EXTRACT_FONTS:
                        CurrentTask = "Extracting theme fonts...";
                        this.RaisePropertyChanged("CurrentTask");
                        TaskProgress = 0;
                        this.RaisePropertyChanged("TaskProgress");

                        state = ImportStates.COPY_PREVIEW_IMAGE;
                        break;

                    case ImportStates.COPY_PREVIEW_IMAGE:
                        CurrentTask = "Extracting preview image";
                        this.RaisePropertyChanged("CurrentTask");
                        TaskProgress = 0;
                        this.RaisePropertyChanged("TaskProgress");

                        // A missing preview image is not an error. When present, it is copied into
                        // Images, overwriting any file of the same name.
                        if (File.Exists(String.Format("{0}\\Working\\{1}", projectPath, importedTheme.PreviewImageFilename)))
                        {
                            File.Copy(String.Format("{0}\\Working\\{1}", projectPath, importedTheme.PreviewImageFilename), String.Format("{0}\\Images\\{1}", projectPath, importedTheme.PreviewImageFilename), true);
                        }

                        state = ImportStates.POST_IMPORT_PROCESSING;
                        break;

                    case ImportStates.POST_IMPORT_PROCESSING:
                        CurrentTask = "Post processing";
                        this.RaisePropertyChanged("CurrentTask");
                        TaskProgress = 0;
                        this.RaisePropertyChanged("TaskProgress");

                        // When there are no styles, the loop body never runs, so maxStyles is
                        // never used as a divisor.
                        UInt32 maxStyles = (UInt32)(importedTheme.Styles.Count);
                        UInt32 currentStyle = 0;
                        foreach (ThemeStyle themeStyle in importedTheme.Styles)
                        {
                            currentStyle++;

                            //check if exist an error
                            CheckIfExistGapError(themeStyle.States);

                            //check if exists scaling properties that are not uint (old import themes)
                            CheckIfScalingValuesAreUIntType(themeStyle);

                            //if a style is not referenced, it shouldn't be considered as deletable
                            if (!themeStyle.IsReferenced(importedTheme.Controls))
                            {
                                themeStyle.ForceReferenced = true;
                            }

                            CurrentTask = String.Format("Processing Style ({0}/{1})", currentStyle, maxStyles);
                            this.RaisePropertyChanged("CurrentTask");
                            // For example, style 3 of 12 gives 25.
                            TaskProgress = (currentStyle * 100 / maxStyles);
                            this.RaisePropertyChanged("TaskProgress");
                        }
                        state = ImportStates.COMPLETE;
                        break;

                    case ImportStates.COMPLETE:
                        CurrentTask = "Complete!";
                        this.RaisePropertyChanged("CurrentTask");
                        OverallProgress = 100;
                        this.RaisePropertyChanged("OverallProgress");
                        TaskProgress = 100;
                        this.RaisePropertyChanged("TaskProgress");
                        state = ImportStates.TERMINATE;
                        break;

                    // Only reached for a state with no case, which in this loop means the
                    // READ→TERMINATE handling was bypassed. The exception propagates to the
                    // BackgroundWorker.
                    default:
                        importedTheme = null;
                        state = ImportStates.TERMINATE;
                        throw new NotSupportedException("Theme import state machine failure");
                }
            } // Main switch

            // Check the theme for any resource control types that aren't installed in this system
            if (importedTheme != null && refApp != null)
            {
                // This is skipped when the import failed or when refApp was never assigned.
                importedTheme.MergeInstalledControls(CoreDataSingleton.Instance.InstalledControls);
            }
            
            string workingPath = String.Format("{0}\\Working\\", projectPath);
            // Try to delete the project's working folder
            if (Directory.Exists(workingPath))
            {
                // Runs after success, failure and cancellation alike, removing the unzipped files.
                // Only Working is deleted; the project and Images folders remain.
                Directory.Delete(workingPath, true);
            }
            return importedTheme;
        }

        /// <summary>
        /// Renumbers states so that each UIDAttribute equals the state's list index. For example,
        /// UIDs 0, 2, 3 become 0, 1, 2. States already matching their index are left as they are.
        /// </summary>
        private void CheckIfExistGapError(List<ThemeStyleState> themeStyleStateList)
        {
            for (int i = 0; i < themeStyleStateList.Count; i++)
            {
                if ((UInt32)i != themeStyleStateList[i].UIDAttribute)
                {
                    themeStyleStateList[i].UIDAttribute = (UInt32)i;
                }
            }
        }

        /// <summary>
        /// Each scaling value, and each nine-slice coordinate when the fill is nine-slice, is
        /// converted with Convert.ToUInt16 when its runtime type is not UInt32. Convert.ToUInt16
        /// throws OverflowException for values outside 0 to 65535.
        /// </summary>
        private void CheckIfScalingValuesAreUIntType(ThemeStyle themeStyle)
        {
            if (themeStyle.ScalingConstraint.DefaultHeight.GetType() != typeof(UInt32))
            {
                themeStyle.ScalingConstraint.DefaultHeight = Convert.ToUInt16(themeStyle.ScalingConstraint.DefaultHeight);
            }

            if (themeStyle.ScalingConstraint.DefaultWidth.GetType() != typeof(UInt32))
            {
                themeStyle.ScalingConstraint.DefaultWidth = Convert.ToUInt16(themeStyle.ScalingConstraint.DefaultWidth);
            }

            if (themeStyle.ScalingConstraint.MaxHeight.GetType() != typeof(UInt32))
            {
                themeStyle.ScalingConstraint.MaxHeight = Convert.ToUInt16(themeStyle.ScalingConstraint.MaxHeight);
            }

            if (themeStyle.ScalingConstraint.MaxWidth.GetType() != typeof(UInt32))
            {
                themeStyle.ScalingConstraint.MaxWidth = Convert.ToUInt16(themeStyle.ScalingConstraint.MaxWidth);
            }

            // Coordinates are checked only for nine-slice fills, since other fill types have no
            // x1, x2, y1 or y2.
            if (themeStyle.FillType is ThemeStyleFillTypeNineSlice)
            {
                if (((ThemeStyleFillTypeNineSlice)themeStyle.FillType).x1.GetType() != typeof(UInt32))
                {
                    ((ThemeStyleFillTypeNineSlice)themeStyle.FillType).x1 = Convert.ToUInt16(((ThemeStyleFillTypeNineSlice)themeStyle.FillType).x1);
                }

                if (((ThemeStyleFillTypeNineSlice)themeStyle.FillType).x2.GetType() != typeof(UInt32))
                {
                    ((ThemeStyleFillTypeNineSlice)themeStyle.FillType).x2 = Convert.ToUInt16(((ThemeStyleFillTypeNineSlice)themeStyle.FillType).x2);
                }

                if (((ThemeStyleFillTypeNineSlice)themeStyle.FillType).y1.GetType() != typeof(UInt32))
                {
                    ((ThemeStyleFillTypeNineSlice)themeStyle.FillType).y1 = Convert.ToUInt16(((ThemeStyleFillTypeNineSlice)themeStyle.FillType).y1);
                }

                if (((ThemeStyleFillTypeNineSlice)themeStyle.FillType).y2.GetType() != typeof(UInt32))
                {
                    ((ThemeStyleFillTypeNineSlice)themeStyle.FillType).y2 = Convert.ToUInt16(((ThemeStyleFillTypeNineSlice)themeStyle.FillType).y2);
                }
            }
        }

        /// <summary>
        /// Writes one lossless bitmap tag to Images as a PNG. It then points every state whose
        /// class resolved to this tag's character ID at the chosen file, and removes those classes
        /// from imgClassList.
        /// </summary>
        private void WriteImagePNGData(Theme importedTheme, List<ImportImageClass> imgClassList, DefineBitsLossLess2Tag tag)
        {
            String s = "file_name_error.png";
            List<ImportImageClass> matchingClasses = this.GetClassesByCharID(imgClassList, tag.CharacterId);

            // Decide on a filename...
            if (matchingClasses.Count == 0)
            {
                // Image doesn't belong to any themecreator images (probably part of an anim, or the animator's preview)
                s = String.Format("unknown_image_{0}.png", tag.CharacterId);
            }
            else
            {
                // First attempt to use the state names for the file name (we check if this file already exists, in which
                // case we can't use the state name, or we end up overwriting images.
                bool testExists = true;
                // The first state name whose PNG is not yet in Images is used. For example, states
                // "Pressed" and "Normal" where Pressed.png already exists give "Normal.png".
                foreach (ImportImageClass img in matchingClasses)
                {
                    s = img.refState.NameAttribute + ".png";

                    if (!File.Exists(String.Format("{0}\\Images\\{1}", projectPath, s)))
                    {
                        testExists = false;
                        break;
                    }
                }

                // Falls back to the first class name with as many leading characters removed as
                // ImageIdPrefix has. For example, "img_Button" with prefix "img_" gives
                // "Button.png".
                if (testExists)
                {
                    // Fall back to using the image class name as a filename
                    s = matchingClasses[0].className + ".png";

                    // Remove any prefix
                    s = s.Substring(importedTheme.ImageIdPrefix.Length);
                }
            }

            // Unmatched tags are still written as unknown_image_{id}.png, so images without a
            // matching class are kept.
            tag.DecompileToFile(String.Format("{0}\\Images\\{1}", projectPath, s));

            // Finilly update and remove the classes we found
            foreach (ImportImageClass img in matchingClasses)
            {
                // Removing the matched classes is what lets WRITE_IMAGES detect, by a non-empty
                // list, classes that no bitmap tag satisfied.
                img.refState.ImageFilename = s;
                imgClassList.Remove(img);
            }
        }

        /// <summary>
        /// Same naming and removal steps as WriteImagePNGData, applied to JPEG tags with a .jpg
        /// extension.
        /// </summary>
        private void WriteImageJpegData(Theme importedTheme, List<ImportImageClass> imgClassList, DefineBitsJpeg2Tag tag)
        {
            String s = "file_name_error.jpg";
            List<ImportImageClass> matchingClasses = this.GetClassesByCharID(imgClassList, tag.CharacterId);

            // Decide on a filename...
            if (matchingClasses.Count == 0)
            {
                // Image doesn't belong to any themecreator images (probably part of an anim, or the animator's preview)
                s = String.Format("unknown_image_{0}.jpg", tag.CharacterId);
            }
            else
            {
                // First attempt to use the state names for the file name (we check if this file already exists, in which
                // case we can't use the state name, or we end up overwriting images.
                bool testExists = true;
                foreach (ImportImageClass img in matchingClasses)
                {
                    s = img.refState.NameAttribute + ".jpg";

                    if (!File.Exists(String.Format("{0}\\Images\\{1}", projectPath, s)))
                    {
                        testExists = false;
                        break;
                    }
                }

                if (testExists)
                {
                    // Fall back to using the image class name as a filename
                    s = matchingClasses[0].className + ".jpg";

                    // Remove any prefix
                    s = s.Substring(importedTheme.ImageIdPrefix.Length);
                }
            }

            tag.DecompileToFile(String.Format("{0}\\Images\\{1}", projectPath, s));

            // Finilly update and remove the classes we found
            foreach (ImportImageClass img in matchingClasses)
            {
                img.refState.ImageFilename = s;
                imgClassList.Remove(img);
            }
        }

        /// <summary>
        /// Returns a new list rather than a view of the input, so callers can remove the found
        /// items from the original list while iterating this one without a collection-modified
        /// exception.
        /// </summary>
        private List<ImportImageClass> GetClassesByCharID(List<ImportImageClass> list, UInt32 charID)
        {
            List<ImportImageClass> found = new List<ImportImageClass>();
            foreach (ImportImageClass img in list)
            {
                if (img.charID == charID)
                {
                    found.Add(img);
                }
            }
            return found;
        }
        
        /// <summary>
        /// Callback invoked by SwfReader.ReadSwf for each tag. It adds the tag's length to
        /// swfBytesRead and sets TaskProgress to bytes read times 100 over swfFileSize. For
        /// example, 50,000 of 200,000 bytes gives 25.
        /// </summary>
        private void ImageSWFTagAdded(BaseTag tagAdded)
        {
            this.swfBytesRead += tagAdded.TagFileLength;

            switch (tagAdded.GetTagCode())
            {
                case TagCodeEnum.DefineBitsLossLess2:
                    {
                        this.imageCount++;
                        DefineBitsLossLess2Tag t = (DefineBitsLossLess2Tag)tagAdded;
                    }
                    break;

                case TagCodeEnum.DefineBitsJpeg2:
                    {
                        this.imageCount++;
                        DefineBitsJpeg2Tag t = (DefineBitsJpeg2Tag)tagAdded;
                    }
                    break;

                case TagCodeEnum.FrameLabel:
                    {
                        FrameLabelTag t = (FrameLabelTag)tagAdded;
                    }
                    break;

                case TagCodeEnum.ShowFrame:
                    {
                        ShowFrameTag t = (ShowFrameTag)tagAdded;
                    }
                    break;

                case TagCodeEnum.SymbolClass:
                    {
                        SymbolClassTag t = (SymbolClassTag)tagAdded;
                    }
                    break;

                case TagCodeEnum.End:
                case TagCodeEnum.SetBackgroundColor:
                case TagCodeEnum.ProductInfo:
                case TagCodeEnum.ScriptLimit:
                case TagCodeEnum.FileAttributes:
                case TagCodeEnum.DefineFontAlignZones:
                case TagCodeEnum.DefineFont3:
                case TagCodeEnum.Metadata:
                case TagCodeEnum.DoABC:
                case TagCodeEnum.DefineFontName:
                    //Nothing special
                    break;

                // Any tag code not listed above aborts the SWF read. The exception propagates out
                // of ReadSwf into the EXTRACT_IMAGES catch.
                default:
                    //Stop Animation if you don't know what to do.
                    throw (new NotImplementedException("New SWF tag in Crestron package: " + tagAdded.GetTagCode().ToString()));
            }

            // Provide to the user a visual feedback (percentage)
            this.TaskProgress = ((this.swfBytesRead * 100) / this.swfFileSize);
            this.RaisePropertyChanged("TaskProgress");
        }

        
    }

    /// <summary>
    /// Links an image class name from the theme XML to the style state that uses it. charID is
    /// filled in by RESOLVE_IMAGE_CLASSES.
    /// </summary>
    public class ImportImageClass
    {
        public String className;
        public ThemeStyleState refState;
        /// <summary>
        /// Character ID from the SymbolClass tag. Several classes may share one ID, and all of them
        /// then receive the same image file name.
        /// </summary>
        public UInt32 charID;
    }
}
