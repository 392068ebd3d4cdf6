/*
 * Holds a code-point range type and an XML-serialisable font catalogue: a FontInfo root contains
 * FontFamily elements, each holding FontStyle elements whose attributes describe one font variant.
 * ReadFontInfo deserialises such a document and copies its families into an existing catalogue
 * object. The catalogue maps a font name to a style whose FontName matches it ignoring case but
 * differs from its family, and reports that style's family as the normalised name. The style's
 * weight and italic helpers turn a requested bold or italic flag off when the style's own
 * attribute is not regular.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
    /// <summary>
    /// Both bounds are unsigned and start at zero.
    /// </summary>
    public class FontUnicodeRange
    {
        public uint from = 0;
        public uint to = 0;
    }

    namespace Crestron
    {
        [Serializable]
        [XmlType(TypeName = "FontInfo")]
        public class CrestronThemeFontInfo
        {
            /// <summary>
            /// XmlElement on a list maps repeated FontFamily elements directly under the root, with
            /// no wrapping list element.
            /// </summary>
            [XmlElement("FontFamily")]
            public List<CrestronThemeFontFamily> Families { get; set; }

            /// <summary>
            /// Starts with an empty list so lookups and ReadFontInfo can use Families without a
            /// null check.
            /// </summary>
            public CrestronThemeFontInfo()
            {
                Families = new List<CrestronThemeFontFamily>();
            }

            /// <summary>
            /// Walks families then styles in stored order and returns the first style whose
            /// FontName equals fontName ignoring case, skipping any style whose FontName equals its
            /// own FontFamily; returns null when none qualifies. For example, FontName "Arial Bold"
            /// in family "Arial" matches "arial bold", while a style named "Arial" in family
            /// "Arial" never matches. A null fontName throws once any style is examined.
            /// </summary>
            public CrestronThemeFontStyle GetNormalisedStyle(string fontName)
            {
                foreach (var f in Families)
                {
                    foreach (var s in f.Styles)
                    {
                        if (s.FontName.ToLower() == fontName.ToLower()
                            &&
                            s.FontName.ToLower() != s.FontFamily.ToLower())
                        {
                            return s;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Returns the matched style's FontFamily, or fontName unchanged when no style matches;
            /// so "Arial Bold" in family "Arial" becomes "Arial".
            /// </summary>
            public string GetNormalisedFontName(string fontName)
            {
                CrestronThemeFontStyle style = GetNormalisedStyle(fontName);

                if (style != null)
                {
                    return style.GetNormalisedFontName();
                }

                return fontName;
            }
        }

        /// <summary>
        /// One named family; each FontStyle child element becomes an entry in Styles.
        /// </summary>
        [Serializable]
        [XmlType(TypeName = "FontFamily")]
        public class CrestronThemeFontFamily : IComparable
        {
            [XmlAttribute("name")]
            public string Name { get; set; }

            [XmlElement("FontStyle")]
            public List<CrestronThemeFontStyle> Styles { get; set; }

            public CrestronThemeFontFamily()
            {
                Styles = new List<CrestronThemeFontStyle>();
            }

            /// <summary>
            /// Orders families by Name with culture-sensitive string comparison; against any object
            /// that is not a family it returns -1, so this family sorts first.
            /// </summary>
            public int CompareTo(object obj)
            {
                var otherFamily = obj as CrestronThemeFontFamily;

                if (otherFamily == null)
                {
                    return -1;
                }

                return Name.CompareTo(otherFamily.Name);
            }
        }

        public class CrestronThemeFontInfoSerialisation
        {
            /// <summary>
            /// Any exception during deserialisation yields false and leaves fontInfo untouched. On
            /// success it returns true, including when fontInfo is null, in which case the read
            /// result is discarded.
            /// </summary>
            public static bool ReadFontInfo(System.Xml.XmlReader reader, CrestronThemeFontInfo fontInfo)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CrestronThemeFontInfo));
                CrestronThemeFontInfo info;

                try
                {
                    info = (CrestronThemeFontInfo) serializer.Deserialize(reader);
                }
                catch (Exception)
                {
                    return false;
                }

                if (fontInfo != null && info != null)
                {
                    // Clear then Add reuses the existing list instance, so code already holding
                    // fontInfo.Families sees the new entries.
                    fontInfo.Families.Clear();

                    foreach (var family in info.Families)
                    {
                        fontInfo.Families.Add(family);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// One font variant; every property maps to an XML attribute of a FontStyle element.
        /// </summary>
        [Serializable]
        [XmlType(TypeName = "FontStyle")]
        public class CrestronThemeFontStyle : IComparable
        {
            [XmlAttribute("DisplayName")]
            public string DisplayName { get; set; }

            [XmlAttribute("FontFamily")]
            public string FontFamily { get; set; }

            [XmlAttribute("FontStyle")]
            public string FontStyle { get; set; }

            [XmlAttribute("FontWeight")]
            public string FontWeight { get; set; }

            [XmlAttribute("FontName")]
            public string FontName { get; set; }

            /// <summary>
            /// Returns FontFamily, which the catalogue's GetNormalisedFontName uses as the
            /// replacement for a matched FontName.
            /// </summary>
            public string GetNormalisedFontName()
            {
                return FontFamily;
            }

            /// <summary>
            /// Returns false when bold is requested but FontWeight is anything other than "regular"
            /// ignoring case, otherwise isBold unchanged; e.g. FontWeight "Bold" with true gives
            /// false, "Regular" with true gives true. The non-short-circuit &amp; evaluates ToLower
            /// even when isBold is false, so a null FontWeight throws in both cases.
            /// </summary>
            public bool GetNormalisedFontWeight(bool isBold)
            {
                if (FontWeight.ToLower() != "regular" & isBold)
                {
                    return false;
                }
                else
                {
                    return isBold;
                }
            }

            /// <summary>
            /// Same rule applied to FontStyle and the italic flag: a style such as "Italic" turns a
            /// requested italic off, while "Regular" passes isItalic through.
            /// </summary>
            public bool GetNormalisedFontStyle(bool isItalic)
            {
                if (FontStyle.ToLower() != "regular" & isItalic)
                {
                    return false;
                }
                else
                {
                    return isItalic;
                }
            }

            /// <summary>
            /// Orders styles by DisplayName; returns -1 for any object that is not a style.
            /// </summary>
            public int CompareTo(object obj)
            {
                var otherStyle = obj as CrestronThemeFontStyle;

                if (otherStyle == null)
                {
                    return -1;
                }

                return DisplayName.CompareTo(otherStyle.DisplayName);
            }
        }
    }
}
