using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;
using Zenvatix.Apps.ThemeCreator.Model.StringUtility;
using Zenvatix.Apps.ThemeCreator.Properties;
using Zenvatix.Apps.ThemeCreator.UI.Imaging;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    [Serializable]
    public class Theme
    {
        public string ThemeId;
        public string Name;
        public string Description;
        public string ThemeGroup;
        public bool IsSwitchable;
        public uint Version;
        public string DesignStudioVersion;
        public uint ThemeEditorVersion;
        public string CompileDate;
        
        [XmlIgnore]
        public string ImportFontSWF;
        [XmlIgnore]
        public string ImportImageSWF;

        public string PreviewImageFilename;
        public ThemePreviewImage PreviewImage;
        public string ImageIdPrefix;

        public ThemeMetadata Metadata = new ThemeMetadata();

        public ThemeProjectDefaults ProjectDefaults = new ThemeProjectDefaults();

        public List<ThemeImage> Images;
        public List<ThemeControl> Controls;
        public List<ThemeStyle> Styles;

        /// <summary>
        /// Not set by the constructor and not copied by CloneAsTemplate, so it stays null unless
        /// loaded.
        /// </summary>
        public List<ThemeControl> DefaultStyles;

        public ThemeFontReferenceCollection FontManagement = new ThemeFontReferenceCollection();

        public Theme()
        {
            ThemeId = string.Empty;
            Name = "New Theme";
            Description = "Created with Zenvatix Theme Creator";
            ThemeGroup = "Zenvatix Theme";
            IsSwitchable = true;
            Version = 1;
            
            // we're not going to worry about compatibility here.  any import will overwrite these values
            
            Metadata.OriginalSourceApp = "Zenvatix Theme Creator";
            // Reads the application version from the singleton, so it must exist before any Theme
            // is constructed, including during XML deserialisation.
            Metadata.OriginalSourceAppVersion = CoreDataSingleton.Instance.AppVersion;
            Metadata.LastSavedByApp = "Zenvatix Theme Creator";
            Metadata.LastSavedByAppVersion = CoreDataSingleton.Instance.AppVersion;

            DesignStudioVersion = "0.0.0.0"; //no default designed studio - cross compatibility needs to be negotiated by other means
            ThemeEditorVersion = 0;
            CompileDate = string.Empty;
            ImageIdPrefix = "ThemeEditorImgLib_";

            Images = new List<ThemeImage>();
            Controls = new List<ThemeControl>();
            Styles = new List<ThemeStyle>();
        }

        /// <summary>
        /// 64bit GUID Generator
        /// </summary>
        /// <returns></returns>
        public static string NewId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= (b + 1);
            }
            // Multiplies (byte + 1) over all 16 GUID bytes, letting the product wrap in 64 bits,
            // then subtracts the current tick count. "X16" pads the result to exactly 16 hex
            // digits, so every ID has the same length.
            return string.Format("{0:X16}", i - DateTime.Now.Ticks);

        }

        public void InitialiseMetadata(string version, string importSource, string author, string company)
        {
            UpdateMetadataAuthor(author, company);

            // "s" gives a sortable local time without a time-zone offset.
            Metadata.OriginalCreationDate = DateTime.Now.ToString("s");
            // A null importSource marks the theme as created in this application. Otherwise the
            // source is recorded with a prefix.
            Metadata.OriginalSourceApp = importSource == null ? "Zenvatix Theme Creator" : "Imported from: " + importSource;
            UpdateMetadataLastSaved(version);
        }

        public void UpdateMetadataLastSaved(string version)
        {
            Metadata.LastSavedByApp = "Zenvatix Theme Creator";
            Metadata.LastSavedByAppVersion = version;
        }

        public void UpdateMetadataAuthor(string author, string company)
        {
            Metadata.UpdateAuthor(author, company);
        }

        /// <summary>
        /// Both names come straight from Name, so renaming the theme changes the expected SWF file
        /// names.
        /// </summary>
        public string GetImageLibrarySWF()
        {
            return string.Format("{0}_image.swf", Name);
        }

        public string GetFontLibrarySWF()
        {
            return string.Format("{0}.swf", Name);
        }

        /// <summary>
        /// Create a new theme based on this one, but cloning everything except the unique ID
        /// </summary>
        /// <returns>A new Theme object</returns>
        public Theme CloneAsTemplate()
        {
            Theme clone = new Theme();

            clone.Metadata = Metadata.Clone();
            clone.ProjectDefaults = ProjectDefaults.Clone();

            // An empty ThemeId marks the clone as not yet identified. PreviewImageFilename is
            // cleared because the images do not come across.
            clone.ThemeId = string.Empty;
            clone.Name = Name;
            clone.Description = Description;
            clone.ThemeGroup = ThemeGroup;
            clone.IsSwitchable = IsSwitchable;
            clone.Version = Version;
            clone.DesignStudioVersion = DesignStudioVersion;
            clone.ThemeEditorVersion = ThemeEditorVersion;
            clone.CompileDate = "From Template";
            clone.PreviewImageFilename = string.Empty;
            clone.ImageIdPrefix = ImageIdPrefix;

            foreach (ThemeStyle ts in Styles)
            {
                ThemeStyle styleClone = ts.Clone();
                styleClone.States.Clear();
                clone.Styles.Add(styleClone);
            }

            foreach (ThemeControl tc in Controls)
            {
                ThemeControl controlClone = tc.Clone(true);
                clone.Controls.Add(controlClone);
            }

            foreach (var fontName in FontManagement.FontNames)
            {
                // Only FontNames is copied. Any other data in FontManagement starts fresh.
                var fontClone = fontName.Clone();
                clone.FontManagement.FontNames.Add(fontClone);
            }

            return clone;
        }

        /// <summary>
        /// Checks whether the image is referenced by any styles (includeing the preview image)
        /// </summary>
        /// <param name="imgName"></param>
        /// <returns></returns>
        public bool IsImageUsed(string imgName)
        {
            // the preview image counts as a use
            if (PreviewImageFilename == imgName)
            {
                return true;
            }

            foreach (ThemeStyle t in Styles)
            {
                foreach (ThemeStyleState ts in t.States)
                {
                    if (imgName == ts.ImageFilename)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //build list of images that styles use for creation of importImages.swf
        public List<ThemeImageReference> GenerateReferencedImages(bool bAllImages = false)
        {
            // get project directory
            var sProjectDir = Path.GetDirectoryName(Settings.Default.LastProjectFilepath); 
            // get list of all image names in project img directory as a list
            var imagesInDir = Directory.GetFiles($@"{sProjectDir}\Images").ToList();

            ThemeImageReference missingImgRef = new ThemeImageReference();
            missingImgRef.ImageExists = false;
            // A single placeholder logo from the application folder stands in for every missing
            // image. It is added once, at the end, and only if at least one image was missing.
            missingImgRef.ImageFilename = $@"{Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location)}\Images\zenvatix-logo.png";

            List<ThemeImageReference> imageReferences = new List<ThemeImageReference>();

            var setMissingImage = false;
            foreach (ThemeStyle t in Styles)
            {
                // for each style in project styles list
                // determine whether it's referenced
                // if it is referenced for each state within it
                // check whether the image exists
                // if it does then add to the image reference list if it's not already present
                // if any image wasn't found add the default missing image to the list
                if (t.IsReferenced(Controls) || bAllImages)
                {
                    foreach (ThemeStyleState ts in t.States)
                    {
                        var imgName = ts.ImageFilename;
                        // A state with no image name counts as missing here, but
                        // GenerateMissingImages skips such states.
                        if (imgName == null ||
                            imagesInDir.FirstOrDefault(item => Path.GetFileName(item) == imgName) == null)
                        {
                            setMissingImage = true;
                        }
                        else
                        {
                            // Avoids duplicates when several states or styles share the same image
                            // file.
                            if (imageReferences.Find(item => item.ImageFilename == imgName) == null)
                            {
                                ThemeImageReference newImgRef = new ThemeImageReference()
                                {
                                    ImageFilename = imgName,
                                    ImageExists = true
                                };

                                imageReferences.Add(newImgRef);
                            }
                        }
                    }
                }
            }
            if (setMissingImage)
            {
                imageReferences.Add(missingImgRef);
            }

            return imageReferences;
        }

        //return set of images referenced by styles but missing from image directory
        public SortedSet<string> GenerateMissingImages(ref List<ThemeStyle> affectedStyles)
        {
            var sProjectDir = Path.GetDirectoryName(Settings.Default.LastProjectFilepath);
            var imagesInDir = Directory.GetFiles($@"{sProjectDir}\Images").ToList();
            SortedSet<string> imageSet = new SortedSet<string>();

            foreach (ThemeStyle t in Styles)
            {
                if (t.IsReferenced(Controls))
                {
                    bool bIncrement = false;
                    foreach (ThemeStyleState ts in t.States)
                    {
                        var imgName = ts.ImageFilename;
                        if (imgName != null &&
                            imagesInDir.FirstOrDefault(item => Path.GetFileName(item) == imgName) == null)
                        {
                            imageSet.Add(imgName);
                            bIncrement = true;
                        }
                    }
                    if (bIncrement)
                    {
                        affectedStyles.Add(t);
                    }
                }
            }
            return imageSet;
        }

        /// <summary>
        /// By default, fonts from every style are gathered. Pass onlyAssignedFonts to restrict the
        /// scan to styles used by controls. Empty font names are skipped.
        /// </summary>
        public ThemeFontReferenceCollection EnumerateReferencedFontFamilies(string familySubstitute = null, bool onlyAssignedFonts = false)
        {
            var collection = new ThemeFontReferenceCollection();
            foreach (ThemeStyle style in this.Styles)
            {
                if (style.IsReferenced(Controls) || !onlyAssignedFonts)
                {
                    if (!string.IsNullOrEmpty(style.Font.Name))
                    {
                        collection.AddFontName(style.Font.Name, familySubstitute);
                    }

                    foreach (var state in style.States)
                    {
                        if (!string.IsNullOrEmpty(state.Font.Name))
                        {
                            collection.AddFontName(state.Font.Name, familySubstitute);
                        }
                    }
                }
            }

            // Runs after all names are added, so the ranges cover the whole collection.
            collection.PopulateRequiredUnicodeRanges(this);

            return collection;
        }

        public int CountMissingFonts()
        {
            return this.EnumerateReferencedFontFamilies().CountMissingFonts();
        }

        public void GlobalReplaceFontFamily(string from, string to)
        {
            foreach (ThemeStyle style in this.Styles)
            {
                // Exact, case-sensitive match. Passing null as from changes nothing.
                if (style.Font.Name != null && style.Font.Name == from)
                {
                    style.Font.Name = to;
                }

                foreach (var state in style.States)
                {
                    if (state.Font.Name != null && state.Font.Name == from)
                    {
                        state.Font.Name = to;
                    }
                }
            }
        }

        public void NormaliseFonts(CrestronThemeFontInfo fontInfo)
        {
            foreach (ThemeStyle style in this.Styles)
            {
                style.NormaliseFont(fontInfo);

                foreach (var state in style.States)
                {
                    state.NormaliseFont(fontInfo);
                }
            }
        }

        /// <summary>
        /// Counts each entry, so an ID listed under several controls or several times is counted
        /// each time.
        /// </summary>
        public int CountReferencedStyles()
        {
            int ret = 0;
            foreach (ThemeControl control in Controls)
            {
                foreach (ThemeControlStyle controlstyle in control.ControlStyles)
                {
                    ret += controlstyle.StyleIDs.Count;
                }
            }
            return ret;
        }

        //Prepare a list that groups styles by their controls' categories
        public List<ThemeCategory> GenerateStyleListByCategory()
        {
            List<ThemeCategory> categories = new List<ThemeCategory>();
            
            // for every control included in the theme
            //      find the matching category object for this control's category attribute
            //          if the category doesn't exist create it and add it to the category list
            //      for each styleset
            //          add every styleid for this control to the category's styleid list unless it already exists
            //
            // categories are sorted by the category attribute
            
            foreach (ThemeControl control in Controls)
            {
                if (control.IncludeInTheme())
                {
                    // Controls are grouped by exact category text. A null category matches a
                    // category object created earlier for null.
                    ThemeCategory category = categories.FirstOrDefault(item => item.nameAttribute == control.CategoryAttribute);

                    if (category == null)
                    {
                        category = new ThemeCategory();
                        category.nameAttribute = control.CategoryAttribute;
                        if (control.CategoryAttribute != null)
                        {
                            category.CategoryEntity = control.CategoryAttribute.Replace(" ", "_");
                        }

                        // Null and "Deprecated" categories are still built and filled with style
                        // IDs, but they are never added to the result, so their styles are left
                        // out of it.
                        if (category.nameAttribute != null && category.nameAttribute != "Deprecated")
                        {
                            categories.Add(category);
                        }
                    }

                    foreach (ThemeControlStyle controlstyle in control.ControlStyles)
                    {
                        foreach (uint styleId in controlstyle.StyleIDs)
                        {
                            if (!category.StyleID.Contains((styleId)))
                            {
                                category.StyleID.Add(styleId);
                            }
                        }
                    }
                }               
            }
            // Sorting uses CategoryEntity, where spaces are replaced by underscores, not the
            // display name.
            categories.Sort((x, y) => string.Compare(x.CategoryEntity, y.CategoryEntity));
            return categories;
        }

        public void RemoveStatesByImageName(string imgFilename)
        {
            foreach (ThemeStyle ts in Styles)
            {
                // Enumerates a snapshot so that removing from ts.States does not break the
                // enumeration.
                var states = ts.States.ToList();
                foreach (var t in states.Where(t => t.ImageFilename == imgFilename))
                {
                    ts.States.Remove(t);
                }
            }
        }

        public bool IsStyleInUse(uint styleID)
        {
            foreach (ThemeControl tc in Controls)
            {
                // Deprecated controls do not count as uses, unlike in EnumerateStyleUsage, which
                // lists them.
                if (tc.CategoryAttribute != "Deprecated")
                {
                    foreach (ThemeControlStyle tcs in tc.ControlStyles)
                    {
                        if (tcs.StyleIDs.Contains(styleID))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public string EnumerateStyleUsage(uint styleID)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ThemeControl tc in Controls)
            {
                foreach (ThemeControlStyle tcs in tc.ControlStyles)
                {
                    if (tcs.StyleIDs.Contains(styleID))
                    {
                        sb.AppendLine($"\t{tc.NameAttribute} ({tcs.TitleAttribute})");
                    }
                }
            }
            return sb.ToString();
        }

        public void AddStyle(ThemeStyle tStyle)
        {
            Styles.Add(tStyle);
        }

        public void DeleteStyleFromTheme(uint styleID)
        {
            // If no style has this ID, Remove(null) finds nothing, but the control references are
            // still stripped.
            Styles.Remove(GetStyleByID(styleID));
            foreach (ThemeControl tc in Controls)
            {
                foreach (ThemeControlStyle tcs in tc.ControlStyles)
                {
                    // RemoveAll drops every duplicate of the ID, and a slot that lost it re-chooses
                    // its default as single removal does.
                    if (tcs.StyleIDs.RemoveAll(delegate(uint item) { return item == styleID; }) > 0)
                        tcs.ResetDefaultStyle();
                }
            }
        }

        /// <summary>
        /// Cleanup orphaned styles - that is, styles referenced by the master control list that don't actually exist.
        /// Can occur when a theme file is imported that deleted a style but failed to remove styles from a control mapping
        /// </summary>
        public int CleanupOrphanedStyles()
        {
            int removed = 0;
            foreach (ThemeControl tc in Controls)
            {
                foreach (ThemeControlStyle tcs in tc.ControlStyles)
                {
                    // Iterates over a copy because RemoveAll below changes the live StyleIDs list
                    // during the loop.
                    var listedIDs = new List<uint>(tcs.StyleIDs);

                    foreach (var styleID in listedIDs)
                    {
                        //if can't find a style for the ID
                        if (Styles.FirstOrDefault(item => item.UIDAttribute == styleID) == null)
                        {
                            // remove
                            removed++;

                            tcs.StyleIDs.RemoveAll(delegate (uint item) { return item == styleID; });

                            // and fix the default ID if it's now orphaned
                            if (tcs.DefaultStyleID == styleID)
                            {
                                // A default that is no longer valid falls back to the first
                                // remaining ID, or to 0 when the list is empty. This matches
                                // ResetDefaultStyle.
                                if (tcs.StyleIDs.Count > 0)
                                {
                                    tcs.DefaultStyleID = tcs.StyleIDs[0];
                                }
                                else
                                {
                                    tcs.DefaultStyleID = 0;
                                }
                            }
                        }
                    }
                }
            }
            return removed;
        }
        //Find the highest Style UID in the theme
        public uint GetMaxStyleID()
        {
            uint maxId = 0;
            foreach (ThemeStyle tStyle in Styles)
            {
                maxId = Math.Max(maxId, tStyle.UIDAttribute);
            }
            return maxId;
        }
        //Return a single style that matches the given name from the list
        public ThemeStyle GetStyleByName(string name)
        {
            foreach (ThemeStyle tStyle in Styles)
            {
                if (tStyle.NameAttribute == name)
                {
                    return tStyle;
                }
            }
            return null;
        }
        //Return a single style that matches the given UID from the list
        public ThemeStyle GetStyleByID(uint id)
        {
            foreach (ThemeStyle tStyle in Styles)
            {
                if (tStyle.UIDAttribute == id)
                {
                    return tStyle;
                }
            }
            return null;
        }
        //Replace all Style UIDs found in the controls (not the styles themselves) with another given UID
        public void UpdateStyleIDControlReferences(uint oldId, uint newId)
        {
            // Refuses a target ID that already belongs to a style, so two styles never end up
            // sharing one reference. The styles themselves are not renumbered here; the caller
            // must change the style's UIDAttribute separately.
            if (GetStyleByID(newId) != null)
            {
                throw new ArgumentException("New style id already exists", "newId");
            }
            foreach (ThemeControl tc in Controls)
            {
                foreach (ThemeControlStyle tcs in tc.ControlStyles)
                {
                    // Only the first occurrence of oldId in each list is replaced. Any duplicate
                    // entries keep the old ID.
                    int index = tcs.StyleIDs.FindIndex(delegate(uint item) { return item == oldId; });
                    if (index >= 0)
                    {
                        tcs.StyleIDs[index] = newId;
                    }

                    if (tcs.DefaultStyleID == oldId)
                    {
                        tcs.DefaultStyleID = newId;
                    }
                }
            }
        }

        // Return the original ID, or the highest style ID + 1 if a style with srcId already exists
        public uint GetUniqueStyleID(uint srcId)
        {
            foreach (ThemeStyle tStyle in Styles)
            {
                if (tStyle.UIDAttribute == srcId)
                {
                    return GetMaxStyleID() + 1;
                }
            }
            return srcId;
        }

        /// <summary>
        /// Passing a name that already exists returns the same base with the next free copy index.
        /// For example, "Red" with "Red" and "Red (1)" present gives "Red (2)".
        /// </summary>
        public string GetUniqueStyleName(string name)
        {
            var checker = new Uniqueness(name);

            foreach (ThemeStyle tStyle in Styles)
            {
                checker.Compare(tStyle.NameAttribute);
            }

            return checker.Unique;
        }

        //return a theme control with the specified name from a list of theme controls
        public ThemeControl GetControlByName(List<ThemeControl> controls, string name)
        {
            foreach (ThemeControl control in controls)
            {
                if (control.NameAttribute == name)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Controls missing from the theme are added as copies with empty slots, so the theme's edits
        /// stay out of refControls and the next theme merged from them. Existing controls keep their
        /// own category unless it is null.
        /// </summary>
        public void MergeInstalledControls(List<ThemeControl> refControls)
        {
            foreach (ThemeControl theirControl in refControls)
            {
                ThemeControl myControl = GetControlByName(Controls, theirControl.NameAttribute);
                // Theme controls absent from refControls are not marked uninstalled here.
                if (myControl == null)
                {
                    Controls.Add(theirControl.Clone(false));
                }
                else
                {
                    if (myControl.CategoryAttribute == null)
                    {
                        myControl.CategoryAttribute = theirControl.CategoryAttribute;
                    }
                    // Even if we have values, we need to update install status
                    myControl.IsInstalled = true;
                    myControl.Thumbnail = theirControl.Thumbnail;
                }
            }

            // Runs after merging so that newly added controls are checked as well.
            CompareInstalledControls(refControls);
        }

        public void CompareInstalledControls(List<ThemeControl> refControls)
        {
            foreach (ThemeControl tc in Controls)
            {
                tc.CompareInstalledControls(this, refControls);
            }
        }

        /// <summary>
        /// Walks the theme's own containers. Data loss means a container that still holds style IDs
        /// has no match by entity name in the installed control.
        /// </summary>
        public bool IsDataLossOnUpdateControlStructure(ThemeControl tCtrl)
        {
            ThemeControl reference = GetControlByName(CoreDataSingleton.Instance.InstalledControls, tCtrl.NameAttribute);

            if (reference == null)
            {
                return false; //if the control doesn't exist in the installed control reference there is no data loss
            }

            foreach (ThemeControlStyle thisStyle in tCtrl.ControlStyles)
            {
                //find the style container that matches
                ThemeControlStyle refStyle = reference.GetStyleTargetByEntityName(thisStyle.StyleEntity);

                //if we don't contain that style but contain style IDs within it then there is a problem
                if (refStyle == null && thisStyle.StyleIDs.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws when the control is not installed. Call IsDataLossOnUpdateControlStructure first,
        /// because containers missing from the reference are dropped together with their IDs.
        /// </summary>
        public void UpdateControlStructure(ThemeControl tCtrl)
        {
            // Use the reference set of controls (from the CoreData installed controls) as the updated master copy of that control
            // Get the IDs from this theme for ones that are consistent with the reference
            // Anything that is in the reference but not in this theme is left at the defaults otherwise

            var updatedControlStyles = new List<ThemeControlStyle>();

            ThemeControl reference = GetControlByName(CoreDataSingleton.Instance.InstalledControls, tCtrl.NameAttribute);

            if (reference == null)
            {
                throw new ArgumentException("There is no installed reference control to compare against!");
            }

            foreach (ThemeControlStyle refStyle in reference.ControlStyles)
            {
                // Cloning with false takes only the reference's entity and title; the IDs and
                // default come from the theme's matching container below, or stay empty.
                ThemeControlStyle updatedStyle = refStyle.Clone(false);

                updatedStyle.IsConsistent = true;

                //find the style container that matches
                ThemeControlStyle thisStyle = tCtrl.GetStyleTargetByEntityName(refStyle.StyleEntity);

                if (thisStyle != null)
                {
                    updatedStyle.DefaultStyleID = thisStyle.DefaultStyleID;

                    foreach (uint i in thisStyle.StyleIDs)
                    {
                        updatedStyle.StyleIDs.Add(i);
                    }
                }
                updatedControlStyles.Add(updatedStyle);
            }

            tCtrl.ControlStyles = updatedControlStyles;
            tCtrl.IsConsistent = true;

        }

        public void UpdateProjectImageReference(string oldName, string newName)
        {
            foreach (ThemeStyle ts in Styles)
            {
                foreach (ThemeStyleState tss in ts.States)
                {
                    if (tss.ImageFilename == oldName)
                    {
                        tss.ImageFilename = newName;
                    }
                }
            }
        }
    }

    [XmlType(TypeName = "Category")]
    public class ThemeCategory
    {
        [XmlAttribute("EntityName")]
        public string CategoryEntity;
        [XmlAttribute("Name")]
        public string nameAttribute;
        [XmlElement("StyleID")]
        public List<uint> StyleID = new List<uint>();
        public bool AssertStyleExistsWithinCategory(uint styleID)
        {
            foreach (uint id in StyleID)
            {
                if (id == styleID)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [XmlType(TypeName = "PreviewImage")]
    public class ThemePreviewImage
    {
        [XmlAttribute("Width")]
        public uint WidthAttribute;
        [XmlAttribute("Height")]
        public uint HeightAttribute;
        public string Filename;
    }


    public class ThemeImage
    {
        [XmlAttribute("Type")]
        public string TypeAttribute; //eg, Image, or Project File
        public string Path;
    }

    [XmlType(TypeName = "Control")]
    public class ThemeControl : IComparable<ThemeControl>
    {
        [XmlAttribute("Name")]
        public string NameAttribute;
        [XmlAttribute("Type")]
        public string TypeAttribute;
        [XmlAttribute("Category")]
        public string CategoryAttribute;
        public bool WillCompile;
        [XmlIgnore]
        public ColourKeyBitmap Thumbnail;
        [XmlIgnore]
        public bool IsInstalled;
        [XmlIgnore]
        public bool IsConsistent;

        public List<ThemeControlStyle> ControlStyles = new List<ThemeControlStyle>();

        public ThemeControl()
        {
            WillCompile = true;
            TypeAttribute = "Control Style";
        }

        public ThemeControl Clone(bool bCopyAssociatedStyles = true)
        {
            var clone = new ThemeControl();

            clone.NameAttribute = NameAttribute;
            clone.TypeAttribute = TypeAttribute;
            clone.CategoryAttribute = CategoryAttribute;
            clone.WillCompile = WillCompile;
            clone.Thumbnail = Thumbnail;
            clone.IsInstalled = IsInstalled;
            clone.IsConsistent = IsConsistent;

            foreach (var controlstyle in ControlStyles)
            {
                clone.ControlStyles.Add(controlstyle.Clone(bCopyAssociatedStyles));
            }

            return clone;
        }

        /// <summary>
        /// Null names sort first, as string.Compare does. A null other throws.
        /// </summary>
        public int CompareTo(ThemeControl other)
        {
            return string.Compare(this.NameAttribute, other.NameAttribute);
        }

        //refControls are the default installed controls that we are checking against
        public void CompareInstalledControls(Theme refTheme, List<ThemeControl> refControls)
        {
            // Everything is reset to consistent first, so that flags from an earlier comparison do
            // not persist. A control with no installed match stays consistent.
            IsConsistent = true;

            foreach (ThemeControlStyle tcs in this.ControlStyles)
            {
                tcs.IsConsistent = true;
            }

            //find the control being used that matches installed default
            ThemeControl refTc = refTheme.GetControlByName(refControls, NameAttribute);
            //compare what this control contains against installed controls
            if (refTc != null)
            {
                //first check the control has the same number of styles
                if (this.ControlStyles.Count != refTc.ControlStyles.Count)
                {
                    IsConsistent = false;
                }

                foreach (ThemeControlStyle thisControlStyle in ControlStyles)
                {
                    if (refTc.GetStyleTargetByEntityName(thisControlStyle.StyleEntity) == null)//find the cooresponding default style in the target
                    {
                        thisControlStyle.IsConsistent = false;
                        IsConsistent = false;
                    }
                }
            }
        }

        public ThemeControlStyle GetStyleTargetByEntityName(string name)
        {
            foreach (ThemeControlStyle controlStyle in ControlStyles)
            {
                if (controlStyle.StyleEntity == name)
                {
                    return controlStyle;
                }
            }
            return null;
        }
        //Returns the total count of styles that are assigned to this control, in its various states
        public int CountAssignedStyles() //Used by the front end to determine if controls are under utilised
        {
            int ret = 0;
            foreach (ThemeControlStyle controlStyle in ControlStyles)
            {
                ret += controlStyle.StyleIDs.Count;
            }
            return ret;
        }

        //Called when generating a list of styles, to determine if this control's styles should be copied over
        public bool IncludeInTheme()
        {
            // "Button" is included even when WillCompile is false or it has no assigned styles.
            if (this.NameAttribute == "Button")
            {
                return true;
            }
            return WillCompile && CountAssignedStyles() > 0;
        }

        // Controls must be non-Deprecated and have a category
        // to be selectable in Control Settings
        public bool IsValidForTheming()
        {
            // "Project" is excluded here too, even though GenerateStyleListByCategory only
            // excludes "Deprecated".
            return (!string.IsNullOrEmpty(this.CategoryAttribute)
                    && this.CategoryAttribute != "Project"
                    && this.CategoryAttribute != "Deprecated");
        }
    }

    [XmlType(TypeName = "ControlStyle")]
    public class ThemeControlStyle
    {
        [XmlAttribute("Name")]
        public string StyleEntity;
        [XmlAttribute("Title")]
        public string TitleAttribute;
        [XmlElement("DefaultID")]
        public uint DefaultStyleID;
        [XmlIgnore]
        public bool IsConsistent;
        [XmlElement("StyleID")]
        public List<uint> StyleIDs = new List<uint>();

        public ThemeControlStyle()
        {
        }

        public ThemeControlStyle(string entity)
        {
            StyleEntity = entity;
        }

        /// <summary>
        /// When false, DefaultStyleID stays 0 and StyleIDs stays empty, giving an empty container
        /// with the same entity and title.
        /// </summary>
        public ThemeControlStyle Clone(bool bCopyAssociatedStyles = true)
        {
            var clone = new ThemeControlStyle();

            clone.StyleEntity = StyleEntity;
            clone.TitleAttribute = TitleAttribute;
            clone.IsConsistent = IsConsistent;

            if (bCopyAssociatedStyles)
            {
                clone.DefaultStyleID = DefaultStyleID;

                foreach (uint i in StyleIDs)
                {
                    clone.StyleIDs.Add(i);
                }
            }

            return clone;
        }

        /// <summary>
        /// Leaves the default alone while it is still listed. Otherwise it falls back to the first
        /// ID, or to 0 when none are left.
        /// </summary>
        public void ResetDefaultStyle()
        {
            if (StyleIDs.Count == 0)
            {
                // Handle invalid List Control
                DefaultStyleID = 0;
                return;
            }

            if (!StyleIDs.Contains(DefaultStyleID))
            {
                DefaultStyleID = StyleIDs[0];
            }
        }

        public void RemoveStyleByID(uint styleID)
        {
            // Removes only the first occurrence.
            StyleIDs.Remove(styleID);

            ResetDefaultStyle();
        }

        /// <summary>
        /// DefaultStyleID is left unchanged; call ResetDefaultStyle to clear it.
        /// </summary>
        public void RemoveAllStyles()
        {
            StyleIDs.Clear();
        }

        public bool ContainsStyleByID(uint styleID)
        {
            return this.StyleIDs.Contains(styleID);
        }

        public void AddStyleByID(uint styleID)
        {
            if (!ContainsStyleByID(styleID))
            {
                StyleIDs.Add(styleID);
            }
        }

        public void ReplaceStyleByID(uint oldStyleID, uint newStyleID)
        {
            // The default is replaced even when oldStyleID is not in the list. Only the first
            // occurrence in the list is replaced.
            if (DefaultStyleID == oldStyleID)
            {
                DefaultStyleID = newStyleID;
            }

            if (StyleIDs.Contains(oldStyleID))
            {
                var ind = StyleIDs.IndexOf(oldStyleID);
                this.StyleIDs[ind] = newStyleID;
            }
        }
    }
}

namespace Zenvatix.Apps.ThemeCreator.Model.StringUtility
{
    /// <summary>
    /// Builds a name that does not clash with a set of existing labels by appending or raising a "
    /// (n)" copy index. Call Compare once for each existing label, then read Unique.
    /// </summary>
    public class Uniqueness
    {
        public string Target { get; set; }

        public string Suffix { get; set; }

        public int MaxCopyIndex { get; set; }

        public string Unique
        {
            get
            {
                // An index of 0 means no suffix, so a name with no clashes is returned unchanged.
                if (MaxCopyIndex > 0)
                {
                    return string.Format("{0} ({1})", Target, MaxCopyIndex);
                }

                return Target;
            }
        }

        public Uniqueness(string target)
        {
            // A target that already carries a copy index is split into its base and that index, so
            // "Style (2)" starts at 2 rather than 0.
            Target = RemoveCopyIndex(target);
            MaxCopyIndex = GetCopyIndex(target);
        }

        /// <summary>
        /// Suffix is stored here, but Unique does not read it.
        /// </summary>
        public Uniqueness(string target, string suffix) : this(target)
        {
            Suffix = suffix;
        }

        public void Compare(string comp)
        {
            var compTarget = RemoveCopyIndex(comp);
            var compCopyidx = GetCopyIndex(comp);

            // Only names with the same base and an index at or above the current maximum raise it.
            // The result is always one past the highest index seen. For base "Style", existing
            // "Style", "Style (1)" and "Style (3)" make MaxCopyIndex 4.
            if (compTarget == Target && compCopyidx >= MaxCopyIndex)
            {
                // Because of the guard above, compCopyidx is never below MaxCopyIndex here, so
                // this is compCopyidx + 1.
                MaxCopyIndex = Math.Max(MaxCopyIndex, compCopyidx) + 1;
            }
        }

        private string RemoveCopyIndex(string label)
        {
            string ret = string.Empty;

            // Group 1 lazily captures the label before any trailing " (n)" groups. "Copy (2)"
            // gives "Copy", and "Copy (2) (3)" also gives "Copy". With no suffix, the whole label
            // is returned with trailing spaces trimmed.
            Regex re = new Regex(@"^(.*?)\s*(\s+\(\d+?\))*$", RegexOptions.IgnoreCase);
            Match m = re.Match(label);
            if (m.Success)
            {
                ret = m.Groups[1].Value;
            }

            return ret;
        }

        private int GetCopyIndex(string label)
        {
            int idx = 0;

            // Only a "(n)" at the very end of the label counts, so "A (2) b" has copy index 0.
            // Convert.ToInt32 throws on a number too large for an int.
            Regex re = new Regex(@"\((\d+?)\)$", RegexOptions.IgnoreCase);
            Match m = re.Match(label);
            if (m.Success)
            {
                idx = Convert.ToInt32(m.Groups[1].Value);
            }

            return idx;
        }
    }
}
