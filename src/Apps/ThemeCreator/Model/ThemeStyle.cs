/*
 * Holds a theme style: its identity, default font, fill type, states and size limits, and the edit
 * operations a UI calls on it. Each Change method checks its input against the style or the shared
 * theme context, writes the new value, and mostly publishes a refresh event for the style; on a
 * rule breach it fills msg and returns false instead. Font changes go to the states first and to
 * the style's own font last. Structural changes to States always end by renumbering state UIDs.
 * Nine-slice margin methods read the pixel size of the first state's image through the
 * application's project images view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Media;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.ViewModels;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;
using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    /// <summary>
    /// Plain public fields without XmlAttribute are written by XmlSerializer as child elements; the
    /// XmlAttribute fields are written as attributes of the Style element.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Style")]
    public class ThemeStyle
    {
        /// <summary>
        /// The number controls use to refer to this style through their StyleIDs lists, as
        /// IsReferenced and ChangeID rely on.
        /// </summary>
        [XmlAttribute("uid")]
        public UInt32 UIDAttribute;

        [XmlAttribute("Name")]
        public String NameAttribute;

        /// <summary>
        /// Each new instance gets a fresh GUID; deserialising replaces it with the stored
        /// attribute, and Clone copies it, so a clone shares its source's GUID.
        /// </summary>
        [XmlAttribute("guid")]
        public String GUIDAttribute = Guid.NewGuid().ToString();

        /// <summary>
        /// When true, IsReferenced reports the style as used whatever the controls hold.
        /// </summary>
        public Boolean ForceReferenced = false;

        /// <summary>
        /// The style's own font values; the Change methods compare each state's font with these to
        /// decide which states follow a change.
        /// </summary>
        public ThemeFontStyle Font;

        /// <summary>
        /// New styles stretch by default; ChangeScalingMode swaps in another subtype.
        /// </summary>
        public ThemeStyleFillType FillType = new ThemeStyleFillTypeStretch();

        public List<ThemeStyleState> States = new List<ThemeStyleState>();

        /// <summary>
        /// Zero in any field means unset; the Default and Max change methods only check limits that
        /// are above zero.
        /// </summary>
        public ThemeStyleScaling ScalingConstraint = new ThemeStyleScaling();

        public ThemeStyle()
        {
            Font = new ThemeFontStyle(true);
        }

        public ThemeStyle(Theme theme)
            : this()
        {
            // The parameterless constructor runs first, so its font is built and then replaced by
            // one built with the theme.
            Font = new ThemeFontStyle(null, theme, true);
        }

        /// <summary>
        /// Deep copy: the fill type, states, font and scaling are cloned, while null fill type,
        /// font or scaling leave the clone's defaults in place.
        /// </summary>
        public ThemeStyle Clone()
        {
            ThemeStyle ts = new ThemeStyle();
            ts.UIDAttribute = UIDAttribute;
            ts.NameAttribute = NameAttribute;
            ts.GUIDAttribute = GUIDAttribute;
            ts.ForceReferenced = ForceReferenced;
            if(null != FillType)
            {
                ts.FillType = FillType.Clone();
            }
            foreach (ThemeStyleState s in States)
            {
                ts.States.Add(s.Clone());
            }
            if(null != Font)
            {
                ts.Font = Font.Clone();
            }
            if(null != ScalingConstraint)
            {
                ts.ScalingConstraint = ScalingConstraint.Clone();
            }
            return ts;
        }

        /// <summary>
        /// Name must be non-blank and unused by any style in the theme context; the lookup uses the
        /// untrimmed name, so the name is stored as passed.
        /// </summary>
        public bool ChangeName(String name, ref String msg)
        {
            if (String.IsNullOrEmpty(name.Trim()))
            {
                msg = "The new name cannot be empty!";
                return false;
            }
            if(null != CoreDataSingleton.Instance.ThemeContext.GetStyleByName(name))
            {
                msg = "There is already a style with this name - please chose a different name";
                return false;
            }
            NameAttribute = name;
            //Need to induce refresh here.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Ids must be above zero and unused; the int is cast to UInt32 only after the positive
        /// check.
        /// </summary>
        public bool ChangeID(int id, ref String msg)
        {
            if(id <= 0)
            {
                msg = "The new id must be a positive integer!";
                return false;
            }
            if(null != CoreDataSingleton.Instance.ThemeContext.GetStyleByID((UInt32)id))
            {
                msg = "There is already a style with this Id - please chose a different Id";
                return false;
            }
            // Runs before UIDAttribute is overwritten, because it needs the old id to find the
            // control references to move to the new one.
            CoreDataSingleton.Instance.ThemeContext.UpdateStyleIDControlReferences(UIDAttribute, (UInt32)id);
            UIDAttribute = (UInt32)id;
            //Need to induce refresh here.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Accepts only a family found in the installed font family list, by exact string match.
        /// </summary>
        public bool ChangeFontFamily(String family, ref String msg, bool bOverwriteAll)
        {
            if(!CoreDataSingleton.Instance.InstalledFonts.FamilyList.Contains(family))
            {
                msg = String.Format("The font family is not valid on this machine\nYou must install a font in order to use it in Theme Creator");
                return false;
            }
            // A state follows the change when bOverwriteAll is set or its font still equals the
            // style's font, i.e. it was not set apart; for example with style font Arial, states
            // on Arial and Tahoma, only the Arial state changes unless bOverwriteAll.
            foreach (var s in States)
            {
                if(bOverwriteAll || (s.Font.Name == Font.Name))
                {
                    if(!s.ChangeFontFamily(family, ref msg))
                    {
                        // Returns at the first state that refuses, leaving states handled so far
                        // changed and the style's font as it was.
                        return false;
                    }
                }
            }
            // Set only after the loop, since the loop compares states against the old style value.
            Font.Name = family;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Same state-selection rule as ChangeFontFamily, comparing sizes; no range check is made
        /// here beyond what each state applies.
        /// </summary>
        public bool ChangeFontSize(int val, ref String msg, bool bOverwriteAll)
        {
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.Size == Font.Size))
                {
                    if (!s.ChangeFontSize(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.Size = (UInt32)val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Colours are compared as strings, so two spellings of one colour count as different and
        /// that state is left alone.
        /// </summary>
        public bool ChangeFontColour(String colour, ref String msg, bool bOverwriteAll)
        {
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.Colour == Font.Colour))
                {
                    if (!s.ChangeFontColour(colour, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.Colour = colour;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Bold, italic and alignment changes follow the same pattern: matching states first, then
        /// the style's font, then a refresh.
        /// </summary>
        public bool ChangeFontBold(bool val, ref String msg, bool bOverwriteAll)
        {
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.IsBold == Font.IsBold))
                {
                    if (!s.ChangeFontBold(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.IsBold = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        public bool ChangeFontItalic(bool val, ref String msg, bool bOverwriteAll)
        {
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.IsItalic == Font.IsItalic))
                {
                    if (!s.ChangeFontItalic(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.IsItalic = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        public bool ChangeFontUnderline(bool val, ref String msg, bool bOverwriteAll)
        {
            // Set up front so the notice reaches the caller even though every state succeeds; a
            // state may overwrite it.
            msg = "This setting has been changed, but is currently not supported in Crestron Smart Graphics\nand is provided only for compatibility with Crestron Studio";
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.IsUnderline == Font.IsUnderline))
                {
                    if (!s.ChangeFontUnderline(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.IsUnderline = val;
            // No refresh event is published here, unlike the other font changes.
            return false;   //We need to display the message to the user so cause this to fail so that the dialog gets displayed.....
        }

        public bool ChangeFontAntiAliasing(ThemeFontStyle.AntiAlias val, ref String msg, bool bOverwriteAll)
        {
            msg = "This setting has been changed, but is currently not supported in Crestron Smart Graphics\nand is provided only for compatibility with Crestron Studio";
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.AntiAliasing == Font.AntiAliasing))
                {
                    if (!s.ChangeFontAntiAliasing(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            // Like underline, the value is stored and the false return only carries the notice.
            Font.AntiAliasing = val;
            return false;   //We need to display the message to the user so cause this to fail so that the dialog gets displayed
        }

        public bool ChangeFontHorizontalAlignment(ThemeFontStyle.HorzAlign val, ref String msg, bool bOverwriteAll)
        {
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.HorizontalAlign == Font.HorizontalAlign))
                {
                    if (!s.ChangeFontHorizontalAlignment(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.HorizontalAlign = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        public bool ChangeFontVerticalAlignment(ThemeFontStyle.VertAlign val, ref String msg, bool bOverwriteAll)
        {
            foreach (var s in States)
            {
                if (bOverwriteAll || (s.Font.VerticalAlign == Font.VerticalAlign))
                {
                    if (!s.ChangeFontVerticalAlignment(val, ref msg))
                    {
                        return false;
                    }
                }
            }
            Font.VerticalAlign = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// fillType is the UI's display text; any other string throws. Choosing a mode always
        /// builds a new fill type, so picking Nine Slice again resets its margins.
        /// </summary>
        public bool ChangeScalingMode(String fillType, ref String msg)
        {
            if (fillType == "Stretch")
            {
                FillType = new ThemeStyleFillTypeStretch();
            }
            else if (fillType == "Stretch Aspect")
            {
                FillType = new ThemeStyleFillTypeStretchAspect();
            }
            else if (fillType == "Nine Slice")
            {
                // Argument order is x1, y1, x2, y2, so all four start at 8; x2 and y2 are
                // positions from the left and top edges (see ChangeRightMargin), so the right and
                // bottom margins read back as the nominal size minus 8.
                FillType = new ThemeStyleFillTypeNineSlice(8, 8, 8, 8);
            }
            else
            {
                throw new ArgumentException("ChangeScalingMode: The style has been assigned an invalid scaling mode!", "fillType");
            }
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// The maximum only limits the default when it is set (above zero); for example MaxWidth
        /// 200 rejects 250, while MaxWidth 0 accepts any value.
        /// </summary>
        public bool ChangeDefaultWidth(int val, ref String msg)
        {
            if(ScalingConstraint.MaxWidth > 0)
            {
                if(val > ScalingConstraint.MaxWidth)
                {
                    msg = "Default width cannot be greater than maximum width!";
                    return false;
                }
            }
            ScalingConstraint.DefaultWidth = (UInt32)val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        public bool ChangeDefaultHeight(int val, ref String msg)
        {
            if (ScalingConstraint.MaxHeight > 0)
            {
                if (val > ScalingConstraint.MaxHeight)
                {
                    msg = "Default height cannot be greater than maximum height!";
                    return false;
                }
            }
            ScalingConstraint.DefaultHeight = (UInt32)val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// A value of zero or less skips the check and stores 0, which clears the maximum; a
        /// positive value must not be below a set default width.
        /// </summary>
        public bool ChangeMaxWidth(int val, ref String msg)
        {
            if (val > 0)
            {
                if (ScalingConstraint.DefaultWidth > 0)
                {
                    if (val < ScalingConstraint.DefaultWidth)
                    {
                        msg = "Maximum width cannot be less than default width!";
                        return false;
                    }
                }
            }
            ScalingConstraint.MaxWidth = (UInt32)Math.Max(0, val);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        public bool ChangeMaxHeight(int val, ref String msg)
        {
            if (val > 0)
            {
                if (ScalingConstraint.DefaultHeight > 0)
                {
                    if (val < ScalingConstraint.DefaultHeight)
                    {
                        msg = "Maximum height cannot be less than default height!";
                        return false;
                    }
                }
            }
            ScalingConstraint.MaxHeight = (UInt32)Math.Max(0, val);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Only valid on a nine-slice style, otherwise it throws. x1 is the left margin in pixels.
        /// </summary>
        public bool ChangeLeftMargin(int val, ref String msg)
        {
            if (null == FillType || !(FillType is ThemeStyleFillTypeNineSlice))
            {
                throw new ArgumentException("FillType is null or not NineSlice", "FillType");
            }
            ApplicationViewModel avm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            int nw = GetNominalWidth((ProjectImagesViewModel)avm.ProjectImages.DataContext);
            // Clamped to 0..x2 so the left slice line cannot pass the right one; for example x2 56
            // and val 70 store 56.
            int newMargin = Math.Max(0, Math.Min(val, (int)((ThemeStyleFillTypeNineSlice)FillType).x2));
            ((ThemeStyleFillTypeNineSlice)FillType).x1 = (UInt32)newMargin;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshNineSliceEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Top counterpart of ChangeLeftMargin: y1 is the top margin, clamped to 0..y2.
        /// </summary>
        public bool ChangeTopMargin(int val, ref String msg)
        {
            if (null == FillType || !(FillType is ThemeStyleFillTypeNineSlice))
            {
                throw new ArgumentException("FillType is null or not NineSlice", "FillType");
            }
            ApplicationViewModel avm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            int nh = GetNominalHeight((ProjectImagesViewModel)avm.ProjectImages.DataContext);
            int newMargin = Math.Max(0, Math.Min(val, (int)((ThemeStyleFillTypeNineSlice)FillType).y2));
            ((ThemeStyleFillTypeNineSlice)FillType).y1 = (UInt32)newMargin;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshNineSliceEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// x2 holds the right slice line measured from the left, so the margin is stored as nominal
        /// width minus margin.
        /// </summary>
        public bool ChangeRightMargin(int val, ref String msg)
        {
            if (null == FillType || !(FillType is ThemeStyleFillTypeNineSlice))
            {
                throw new ArgumentException("FillType is null or not NineSlice", "FillType");
            }
            ApplicationViewModel avm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            int nw = GetNominalWidth((ProjectImagesViewModel)avm.ProjectImages.DataContext);
            // Margin is clamped to 0..(nw - x1); for example nw 64, x1 8, val 10 gives x2 54, and
            // val 60 is cut to 56, giving x2 8. With nw 0 (no states or no image) the margin
            // becomes 0 and x2 becomes 0.
            int newVal = Math.Max(0, Math.Min(val, nw - (int)((ThemeStyleFillTypeNineSlice)FillType).x1));
            ((ThemeStyleFillTypeNineSlice)FillType).x2 = (UInt32)(nw - newVal);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshNineSliceEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Inverse of ChangeRightMargin: 64 - 54 gives 10. Casts FillType without a type check, so
        /// it needs a nine-slice style.
        /// </summary>
        public int GetRightMargin()
        {
            ApplicationViewModel avm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            int nw = GetNominalWidth((ProjectImagesViewModel)avm.ProjectImages.DataContext);
            return Math.Max(0, nw - (int)((ThemeStyleFillTypeNineSlice)FillType).x2);
        }


        /// <summary>
        /// Bottom counterpart of ChangeRightMargin: y2 stores nominal height minus the clamped
        /// bottom margin.
        /// </summary>
        public bool ChangeBottomMargin(int val, ref String msg)
        {
            if (null == FillType || !(FillType is ThemeStyleFillTypeNineSlice))
            {
                throw new ArgumentException("FillType is null or not NineSlice", "FillType");
            }
            ApplicationViewModel avm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            int nh = GetNominalHeight((ProjectImagesViewModel)avm.ProjectImages.DataContext);
            int newVal = Math.Max(0, Math.Min(val, nh - (int)((ThemeStyleFillTypeNineSlice)FillType).y1));
            ((ThemeStyleFillTypeNineSlice)FillType).y2 = (UInt32)(nh - newVal);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshNineSliceEvent>().Publish(this);
            return true;
        }

        /// <summary>
        /// Reads back nominal height minus y2, never below zero; like GetRightMargin it needs a
        /// nine-slice fill type.
        /// </summary>
        public int GetBottomMargin()
        {
            ApplicationViewModel avm = (ApplicationViewModel)Application.Current.Properties["TheApp"];
            int nh = GetNominalHeight((ProjectImagesViewModel)avm.ProjectImages.DataContext);
            return Math.Max(0, nh - (int)((ThemeStyleFillTypeNineSlice)FillType).y2);
        }

        /// <summary>
        /// Pixel width of the first state's image thumbnail, or 0 when there are no states or the
        /// file is not among the project images.
        /// </summary>
        public int GetNominalWidth(ProjectImagesViewModel pivm)
        {
            int nw = 0;
            if (States.Count > 0)
            {
                ProjectImage pi = pivm.GetImageByFilename(States[0].ImageFilename);
                if (null != pi)
                {
                    nw = pi.Thumbnail.PixelWidth;
                }
            }
            return nw;
        }

        /// <summary>
        /// Same as GetNominalWidth but for pixel height.
        /// </summary>
        public int GetNominalHeight(ProjectImagesViewModel pivm)
        {
            int nh = 0;
            if (States.Count > 0)
            {
                ProjectImage pi = pivm.GetImageByFilename(States[0].ImageFilename);
                if (null != pi)
                {
                    nh = pi.Thumbnail.PixelHeight;
                }
            }
            return nh;
        }

        /// <summary>
        /// Looks up Crestron style data by the font name and applies it only when a match exists;
        /// otherwise the font is left unchanged.
        /// </summary>
        public void NormaliseFont(CrestronThemeFontInfo fontInfo)
        {
            CrestronThemeFontStyle fontStyle = fontInfo.GetNormalisedStyle(Font.Name);
            if(null != fontStyle)
            {
                Font.Normalise(fontStyle);
            }
        }

        /// <summary>
        /// Scans every control style of every control for this style's UID and stops at the first
        /// hit.
        /// </summary>
        public bool IsReferenced(List<ThemeControl> ctrlList)
        {
            if (ForceReferenced)
            {
                return true;
            }
            else
            {
                foreach (ThemeControl tc in ctrlList)
                {
                    foreach (ThemeControlStyle ts in tc.ControlStyles)
                    {
                        if (ts.StyleIDs.Contains(UIDAttribute))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves one state: insert a copy of the reference first, then remove the old entry. If
        /// dstIdx is before srcIdx the old entry has shifted to srcIdx + 1; otherwise it is still
        /// at srcIdx, so moving index 1 with dstIdx 4 leaves it at index 3, before the item that
        /// sat at 4.
        /// </summary>
        public void ReorderState(Int32 srcIdx, Int32 dstIdx)
        {
            // dstIdx may equal States.Count to move a state to the end; out-of-range indices make
            // the call do nothing.
            if ((srcIdx < States.Count) && (dstIdx <= States.Count))
            {
                ThemeStyleState s = States[srcIdx];
                States.Insert(dstIdx, s);
                if (dstIdx < srcIdx)
                {
                    States.RemoveAt(srcIdx + 1);
                }
                else
                {
                    States.RemoveAt(srcIdx);
                }
                //Now we need to ensure the states have the correct UIDs!
                ReorderStateUIDs();
            }
        }

        /// <summary>
        /// States are inserted one after another from dstIdx, keeping the image list's order; each
        /// is named from its source file name without extension and points at the project image by
        /// Name.
        /// </summary>
        public void AddStatesFromProjectImagesAtIndex(List<ProjectImage> imgList, Int32 dstIdx)
        {
            Int32 idx = dstIdx;
            foreach (ProjectImage pi in imgList)
            {
                ThemeStyleState s = new ThemeStyleState(this);
                s.NameAttribute = Path.GetFileNameWithoutExtension(pi.SourcePath);
                s.ImageFilename = pi.Name;
                States.Insert(idx++, s);
            }
            ReorderStateUIDs();
        }

        /// <summary>
        /// Existing states from dstIdx onward keep their names and only get the new image; images
        /// beyond the end of the list become new states. A dstIdx above States.Count makes
        /// List.Insert throw.
        /// </summary>
        public void UpdateStatesFromProjectImagesAtIndex(List<ProjectImage> imgList, Int32 dstIdx)
        {
            Int32 idx = dstIdx;
            foreach (ProjectImage pi in imgList)
            {
                if (idx < States.Count)
                {
                    States[idx++].ImageFilename = pi.Name;
                }
                else
                {
                    ThemeStyleState s = new ThemeStyleState(this);
                    s.NameAttribute = Path.GetFileNameWithoutExtension(pi.SourcePath);
                    s.ImageFilename = pi.Name;
                    States.Insert(idx++, s);
                }
            }
            ReorderStateUIDs();
        }
        /// <summary>
        /// Renumbers states 0, 1, 2, ... in list order, so a state's UID always equals its position
        /// after any add, move or delete.
        /// </summary>
        public void ReorderStateUIDs()
        {
            UInt32 newUid = 0;
            foreach (ThemeStyleState s in States)
            {
                s.UIDAttribute = newUid++;
            }
        }

        /// <summary>
        /// Removing a state that is not in the list changes nothing, but the UIDs are still
        /// renumbered.
        /// </summary>
        public void DeleteState(ThemeStyleState state)
        {
            States.Remove(state);
            ReorderStateUIDs();
        }
    }

    /// <summary>
    /// FillTypes determine how the image scaling is performed when in the context of a control
    /// Multi Image controls don't use this
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "FillType")]
    [XmlInclude(typeof(ThemeStyleFillTypeNone))]
    [XmlInclude(typeof(ThemeStyleFillTypeStretch))]
    [XmlInclude(typeof(ThemeStyleFillTypeStretchAspect))]
    [XmlInclude(typeof(ThemeStyleFillTypeCenter))]
    [XmlInclude(typeof(ThemeStyleFillTypeTile))]
    [XmlInclude(typeof(ThemeStyleFillTypeNineSlice))]
    public class ThemeStyleFillType
    {
        //Not sure why we need this, but it appears we have to implement it as if we
        //call these methods and they are not implemented then the parent is called
        //and consequently the wrong object is created.
        //This works, but isn't particularly nice.
        public virtual ThemeStyleFillType Clone()
        {
            return new ThemeStyleFillType();
        }
    }

    /// <summary>
    /// The subtypes without fields differ only in type; the XmlInclude list on the base lets
    /// XmlSerializer write and read each by its type name.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "FillTypeNone")]
    public class ThemeStyleFillTypeNone : ThemeStyleFillType
    {
        public override ThemeStyleFillType Clone()
        {
            return new ThemeStyleFillTypeNone();
        }
    }

    [Serializable]
    [XmlType(TypeName = "FillTypeStretch")]
    public class ThemeStyleFillTypeStretch : ThemeStyleFillType
    {
        public override ThemeStyleFillType Clone()
        {
            return new ThemeStyleFillTypeStretch();
        }
    }

    [Serializable]
    [XmlType(TypeName = "FillTypeStretchAspect")]
    public class ThemeStyleFillTypeStretchAspect : ThemeStyleFillType
    {
        public override ThemeStyleFillType Clone()
        {
            return new ThemeStyleFillTypeStretchAspect();
        }
    }

    [Serializable]
    [XmlType(TypeName = "FillTypeCenter")]
    public class ThemeStyleFillTypeCenter : ThemeStyleFillType
    {
        public override ThemeStyleFillType Clone()
        {
            return new ThemeStyleFillTypeCenter();
        }
    }

    [Serializable]
    [XmlType(TypeName = "FillTypeTile")]
    public class ThemeStyleFillTypeTile : ThemeStyleFillType
    {
        public override ThemeStyleFillType Clone()
        {
            return new ThemeStyleFillTypeTile();
        }
    }

    [Serializable]
    [XmlType(TypeName = "FillTypeNineSlice")]
    public class ThemeStyleFillTypeNineSlice : ThemeStyleFillType
    {
        /// <summary>
        /// x1 and y1 are the left and top margins; x2 and y2 are the right and bottom slice lines
        /// measured from the left and top edges.
        /// </summary>
        public UInt32 x1, x2, y1, y2;

        public ThemeStyleFillTypeNineSlice()
        {
        }

        public ThemeStyleFillTypeNineSlice(UInt32 nsx1, UInt32 nsy1, UInt32 nsx2, UInt32 nsy2)
        {
            x1 = nsx1;
            y1 = nsy1;
            x2 = nsx2;
            y2 = nsy2;
        }
        
        public override ThemeStyleFillType Clone()
        {
            // Copies all four slice values so the clone keeps the margins.
            ThemeStyleFillTypeNineSlice fts = new ThemeStyleFillTypeNineSlice();
            fts.x1 = x1;
            fts.x2 = x2; fts.y1 = y1;
            fts.y2 = y2;
            return fts;
        }
    }

    /// <summary>
    /// Size limits for a style; ThemeStyle's Change methods enforce default not above a set
    /// maximum.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Scaling")]
    public class ThemeStyleScaling
    {
        public UInt32 DefaultHeight = 0;
        public UInt32 DefaultWidth = 0;
        public UInt32 MaxHeight = 0;
        public UInt32 MaxWidth = 0;

        /// <summary>
        /// Field-by-field copy; all fields are value types, so the clone is independent.
        /// </summary>
        public ThemeStyleScaling Clone()
        {
            ThemeStyleScaling ss = new ThemeStyleScaling();
            ss.DefaultHeight = DefaultHeight;
            ss.DefaultWidth = DefaultWidth;
            ss.MaxHeight = MaxHeight;
            ss.MaxWidth = MaxWidth;
            return ss;
        }
    }
}
