/*
 * Holds one font description for a theme style or state, serialised as a Font element, and works
 * out how text finally looks. Most settings live in nullable backing fields so the code can tell
 * "never set" from "set to the default". The public properties hide this by returning a fallback,
 * while CompleteFromTemplate reads the raw fields and copies only unset values from a template.
 * The constructors chain so that hard-coded defaults, then the theme's project defaults, then a
 * parent's values are applied in that order. Each GetFinal method asks its matching StateOverrides
 * check whether a state's font should win, and returns that value or this font's own.
 */
namespace Zenvatix.Apps.ThemeCreator.Model
{
    using System;
    using System.Xml.Serialization;

    using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;

    [XmlType(TypeName = "Font")]
    [Serializable]
    public class ThemeFontStyle
    {
        /// <summary>
        /// Null means the value was never assigned, which CompleteFromTemplate treats as
        /// inheritable; XmlSerializer skips private fields, so the public IsBold property is what
        /// gets written and read.
        /// </summary>
        [XmlIgnore]
        private bool? _isBold = null;

        [XmlIgnore]
        private bool? _isItalic = null;

        /// <summary>
        /// A Size of 0 counts as unset, both in CompleteFromTemplate and when a state's font is
        /// checked for an override.
        /// </summary>
        public uint Size;

        [XmlIgnore]
        private HorzAlign? _horzAlign = null;

        [XmlIgnore]
        private VertAlign? _vertAlign = null;

        [XmlIgnore]
        private AntiAlias? _antiAliasing = null;

        [XmlIgnore]
        private Orient? _orient = null;

        /// <summary>
        /// Rotation 0 is treated as unset by CompleteFromTemplate, so an explicit 0 is replaced by
        /// the template's rotation.
        /// </summary>
        public int Rotation;

        [XmlIgnore]
        private bool? _isUnderline = null;

        [XmlIgnore]
        private bool? _isStrikethrough = null;

        /// <summary>
        /// Written as the Type attribute of the Font element; a null or empty value is filled from
        /// a template.
        /// </summary>
        [XmlAttribute("Type")]
        public string TypeAttribute = "Font";

        public string Name = string.Empty;

        /// <summary>
        /// Reading returns false when unset, so callers cannot tell unset from false; assigning
        /// anything, even false, marks the value as set. During deserialisation the setter runs
        /// only for elements present in the XML, so absent ones stay unset.
        /// </summary>
        public bool IsBold { get { return _isBold ?? false; } set { _isBold = value; } }

        public bool IsItalic { get { return _isItalic ?? false; } set { _isItalic = value; } }

        public string Colour = string.Empty;

        /// <summary>
        /// Falls back to Center when unset; assigning the enum's Null member stores it as a set
        /// value, not as unset.
        /// </summary>
        public HorzAlign HorizontalAlign { get { return _horzAlign ?? HorzAlign.Center; } set { _horzAlign = value; } }

        public VertAlign VerticalAlign { get { return _vertAlign ?? VertAlign.Middle; } set { _vertAlign = value; } }

        public AntiAlias AntiAliasing { get { return _antiAliasing ?? AntiAlias.Normal; } set { _antiAliasing = value; } }

        public Orient Orientation { get { return _orient ?? Orient.Horizontal; } set { _orient = value; } }

        public bool IsUnderline { get { return _isUnderline ?? false; } set { _isUnderline = value; } }

        public bool IsStrikethrough { get { return _isStrikethrough ?? false; } set { _isStrikethrough = value; } }

        /// <summary>
        /// Null is the zero value, and the StateOverrides methods read it as "no override". This is
        /// separate from an unset backing field, which reads as the fallback.
        /// </summary>
        public enum HorzAlign
        {
            Null,
            Left,
            Center,
            Right
        }

        public enum VertAlign
        {
            Null,
            Top,
            Middle,
            Bottom
        }

        public enum AntiAlias
        {
            Null,
            Normal,
            None,
            Advanced
        }

        public enum Orient
        {
            Null,
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Leaves every nullable setting unset and Name and Colour empty; XmlSerializer needs this
        /// parameterless constructor.
        /// </summary>
        public ThemeFontStyle()
        {
        }

        /// <summary>
        /// With true, every setting is assigned, so all nullable fields become set; with false it
        /// acts like the parameterless constructor, which is how Clone and ThemeStyleState get a
        /// blank font.
        /// </summary>
        public ThemeFontStyle(bool initialiseWithDefaults)
            : this()
        {
            if (initialiseWithDefaults)
            {
                Name = "Arial";
                IsBold = false;
                IsItalic = false;
                Size = 10;
                Colour = "#FF000000";
                HorizontalAlign = ThemeFontStyle.HorzAlign.Center;
                VerticalAlign = ThemeFontStyle.VertAlign.Middle;
                AntiAliasing = ThemeFontStyle.AntiAlias.Normal;
                Orientation = ThemeFontStyle.Orient.Horizontal;
                Rotation = 0;
                IsUnderline = false;
                IsStrikethrough = false;
            }
        }

        /// <summary>
        /// Runs the hard-coded defaults first, then overwrites only family, size, bold, italic and
        /// colour from the theme's project defaults. A null theme or a false flag leaves the
        /// chained result unchanged.
        /// </summary>
        public ThemeFontStyle(Theme theme, bool initialiseWithDefaults) : this(initialiseWithDefaults)
        {
            if (theme != null)
            {
                if (initialiseWithDefaults)
                {
                    Name = theme.ProjectDefaults.FontFamily;
                    Size = (uint)theme.ProjectDefaults.FontSize;
                    IsBold = theme.ProjectDefaults.FontIsBold;
                    IsItalic = theme.ProjectDefaults.FontIsItalic;
                    Colour = theme.ProjectDefaults.FontColour;
                }
            }
        }

        /// <summary>
        /// Last link of the chain: after the theme defaults, copies every setting from parent.
        /// Example: theme font size 12 and parent size 16 end at 16; a null parent leaves 12.
        /// Parent values are read through its properties, so the parent's unset settings arrive as
        /// fallbacks and become set here.
        /// </summary>
        public ThemeFontStyle(ThemeFontStyle parent, Theme theme, bool initialiseWithDefaults) : this(theme, initialiseWithDefaults)
        {
            if (parent != null)
            {
                if (initialiseWithDefaults)
                {
                    this.TypeAttribute = parent.TypeAttribute;
                    this.Name = parent.Name;
                    this.IsBold = parent.IsBold;
                    this.IsItalic = parent.IsItalic;
                    this.Size = parent.Size;
                    this.Colour = parent.Colour;
                    this.HorizontalAlign = parent.HorizontalAlign;
                    this.VerticalAlign = parent.VerticalAlign;
                    this.AntiAliasing = parent.AntiAliasing;
                    this.Orientation = parent.Orientation;
                    this.Rotation = parent.Rotation;
                    this.IsUnderline = parent.IsUnderline;
                    this.IsStrikethrough = parent.IsStrikethrough;
                }
            }
        }

        /// <summary>
        /// Copies through the properties rather than the backing fields. The copy therefore has
        /// every nullable setting set to its resolved value, and a later CompleteFromTemplate will
        /// not replace them.
        /// </summary>
        public ThemeFontStyle Clone()
        {
            ThemeFontStyle ret = new ThemeFontStyle(false);
            {
                ret.TypeAttribute = TypeAttribute;
                ret.Name = Name;
                ret.IsBold = IsBold;
                ret.IsItalic = IsItalic;
                ret.Size = Size;
                ret.Colour = Colour;
                ret.HorizontalAlign = HorizontalAlign;
                ret.VerticalAlign = VerticalAlign;
                ret.AntiAliasing = AntiAliasing;
                ret.Orientation = Orientation;
                ret.Rotation = Rotation;
                ret.IsUnderline = IsUnderline;
                ret.IsStrikethrough = IsStrikethrough;
            }

            return ret;
        }

        /// <summary>
        /// Fills each setting this font left unset from template and keeps explicit values. Unset
        /// means a null backing field, a null or empty string, or a zero Size or Rotation. template
        /// is dereferenced only when a check passes; its own unset settings arrive as their
        /// fallbacks.
        /// </summary>
        public void CompleteFromTemplate(ThemeFontStyle template)
        {
            if (string.IsNullOrEmpty(this.TypeAttribute))
            {
                TypeAttribute = template.TypeAttribute;
            }

            if (string.IsNullOrEmpty(this.Name))
            {
                Name = template.Name;
            }

            if (!_isBold.HasValue)
            {
                IsBold = template.IsBold;
            }

            if (!_isItalic.HasValue)
            {
                IsItalic = template.IsItalic;
            }

            // Example: Size 0 with template Size 12 becomes 12; Size 9 stays 9.
            if (Size == 0)
            {
                Size = template.Size;
            }

            if (string.IsNullOrEmpty(Colour))
            {
                Colour = template.Colour;
            }

            if (!_horzAlign.HasValue)
            {
                HorizontalAlign = template.HorizontalAlign;
            }

            if (!_vertAlign.HasValue)
            {
                VerticalAlign = template.VerticalAlign;
            }

            if (!_antiAliasing.HasValue)
            {
                AntiAliasing = template.AntiAliasing;
            }

            if (!_orient.HasValue)
            {
                Orientation = template.Orientation;
            }

            if (Rotation == 0)
            {
                Rotation = template.Rotation;
            }

            if (!_isUnderline.HasValue)
            {
                IsUnderline = template.IsUnderline;
            }

            if (!_isStrikethrough.HasValue)
            {
                IsStrikethrough = template.IsStrikethrough;
            }
        }

        /// <summary>
        /// Replaces only Name with the name given by the Crestron font style; every other setting
        /// is untouched.
        /// </summary>
        public void Normalise(CrestronThemeFontStyle fontStyle)
        {
            Name = fontStyle.GetNormalisedFontName();
        }

        /// <summary>
        /// A state overrides the family only when its font names a non-empty family that differs
        /// from this one; a null state or state font means no override.
        /// </summary>
        public bool StateOverridesFontFamily(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.Name == null || refState.Font.Name == string.Empty || refState.Font.Name == Name)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: this Size 10 against state Size 0 gives false, because 0 means unset; against
        /// state Size 14 it gives true.
        /// </summary>
        public bool StateOverridesFontSize(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.Size == 0 || refState.Font.Size == Size)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The state's IsItalic reads false when unset, so an unset state flag still differs from,
        /// and overrides, a true value here.
        /// </summary>
        public bool StateOverridesFontIsItalic(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.IsItalic == IsItalic)
            {
                return false;
            }

            return true;
        }

        public bool StateOverridesFontIsBold(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.IsBold == IsBold)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a null colour counts as absent; an empty colour that differs from this one is an
        /// override.
        /// </summary>
        public bool StateOverridesFontColour(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.Colour == null || refState.Font.Colour == Colour)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A state alignment of Null means no alignment was chosen, so it never overrides.
        /// </summary>
        public bool StateOverridesFontHorizontalAlign(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.HorizontalAlign == HorizontalAlign || refState.Font.HorizontalAlign == ThemeFontStyle.HorzAlign.Null)
            {
                return false;
            }

            return true;
        }

        public bool StateOverridesFontVerticalAlign(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.VerticalAlign == VerticalAlign || refState.Font.VerticalAlign == ThemeFontStyle.VertAlign.Null)
            {
                return false;
            }

            return true;
        }

        public bool StateOverridesFontAntiAliasing(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.AntiAliasing == AntiAliasing || refState.Font.AntiAliasing == ThemeFontStyle.AntiAlias.Null)
            {
                return false;
            }

            return true;
        }

        public bool StateOverridesFontOrientation(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.Orientation == Orientation || refState.Font.Orientation == ThemeFontStyle.Orient.Null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rotation has no unset value here: any difference, including a state rotation of 0
        /// against a non-zero one, is an override.
        /// </summary>
        public bool StateOverridesFontRotation(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.Rotation == Rotation)
            {
                return false;
            }

            return true;
        }

        public bool StateOverridesFontIsUnderline(ThemeStyleState refState)
        {
            if (refState == null || refState.Font == null || refState.Font.IsUnderline == IsUnderline)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the state's family only when StateOverridesFontFamily passes, so a null state or
        /// state font always yields this font's Name; the other GetFinal methods follow the same
        /// pattern.
        /// </summary>
        public string GetFinalFontFamily(ThemeStyleState refState)
        {
            if (this.StateOverridesFontFamily(refState))
            {
                return refState.Font.Name;
            }

            return Name;
        }

        /// <summary>
        /// Example: Size 10 with state Size 14 returns 14; with state Size 0 or a null state it
        /// returns 10.
        /// </summary>
        public uint GetFinalFontSize(ThemeStyleState refState)
        {
            if (StateOverridesFontSize(refState))
            {
                return refState.Font.Size;
            }

            return Size;
        }

        public bool GetFinalFontIsItalic(ThemeStyleState refState)
        {
            if (StateOverridesFontIsItalic(refState))
            {
                return refState.Font.IsItalic;
            }

            return IsItalic;
        }

        public bool GetFinalFontIsBold(ThemeStyleState refState)
        {
            if (StateOverridesFontIsBold(refState))
            {
                return refState.Font.IsBold;
            }

            return IsBold;
        }

        public string GetFinalFontColour(ThemeStyleState refState)
        {
            if (StateOverridesFontColour(refState))
            {
                return refState.Font.Colour;
            }

            return Colour;
        }

        public HorzAlign GetFinalFontHorizontalAlign(ThemeStyleState refState)
        {
            if (StateOverridesFontHorizontalAlign(refState))
            {
                return refState.Font.HorizontalAlign;
            }

            return HorizontalAlign;
        }

        public VertAlign GetFinalFontVerticalAlign(ThemeStyleState refState)
        {
            if (StateOverridesFontVerticalAlign(refState))
            {
                return refState.Font.VerticalAlign;
            }

            return VerticalAlign;
        }

        public ThemeFontStyle.AntiAlias GetFinalFontAntiAliasing(ThemeStyleState refState)
        {
            if (StateOverridesFontAntiAliasing(refState))
            {
                return refState.Font.AntiAliasing;
            }

            return AntiAliasing;
        }

        public Orient GetFinalFontOrientation(ThemeStyleState refState)
        {
            if (StateOverridesFontOrientation(refState))
            {
                return refState.Font.Orientation;
            }

            return Orientation;
        }

        public int GetFinalFontRotation(ThemeStyleState refState)
        {
            if (StateOverridesFontRotation(refState))
            {
                return refState.Font.Rotation;
            }

            return Rotation;
        }

        public bool GetFinalFontIsUnderline(ThemeStyleState refState)
        {
            if (StateOverridesFontIsUnderline(refState))
            {
                return refState.Font.IsUnderline;
            }

            return IsUnderline;
        }
    }
}
