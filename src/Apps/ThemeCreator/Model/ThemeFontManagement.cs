using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    /// <summary>
    /// A font the theme uses. Only the name and the included Unicode ranges are serialised. The
    /// styles and the installed state are rebuilt from the machine.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "FontName")]
    public class ThemeFontName
    {
        [XmlAttribute("Name")]
        public String Name { get; set; }

        [XmlIgnore]
        public List<FontStyle> Styles { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; private set; }

        [XmlElement("IncludeUnicodeRange")]
        public List<FontUnicodeLanguage> IncludeUnicodeRange { get; set; }

        public ThemeFontName()
        {
            Name = string.Empty;
            Styles = new List<FontStyle>();
            IsInstalled = false;
            IncludeUnicodeRange = new List<FontUnicodeLanguage>();
        }

        /// <summary>
        /// A null installedFont leaves IsInstalled false and Styles empty. That marks the font as
        /// missing.
        /// </summary>
        public ThemeFontName(String fontName, FontName installedFont)
            : this()
        {
            Name = fontName;
            if (null != installedFont)
            {
                IsInstalled = true;
                foreach (FontStyle fs in installedFont.Styles)
                {
                    Styles.Add(fs);
                }
            }
        }

        public ThemeFontName Clone()
        {
            ThemeFontName fn = new ThemeFontName();
            fn.Name = Name;
            foreach (FontStyle fs in Styles)
            {
                FontStyle clone = fs.Clone();
                fn.Styles.Add(clone);
            }
            fn.IsInstalled = IsInstalled;
            foreach(FontUnicodeLanguage irange in IncludeUnicodeRange)
            {
                // Enum values, so copying them into a new list fully separates the clone's ranges.
                fn.IncludeUnicodeRange.Add(irange);
            }
            return fn;
        }

        //These are used to determine if we need to synthesise these styles
        public bool HasStyleRegular() { return (Styles.FirstOrDefault(item => item.IsStyleRegular)) != null; }
        public bool HasStyleBold() { return (Styles.FirstOrDefault(item => item.IsStyleBold)) != null; }
        public bool HasStyleItalic() { return (Styles.FirstOrDefault(item => item.IsStyleItalic)) != null; }
        public bool HasStyleBoldItalic() { return (Styles.FirstOrDefault(item => item.IsStyleBoldItalic)) != null; }

        /// <summary>
        /// Across all the font styles contained within this font, find the set of common supported unicode ranges
        /// </summary>
        /// <returns>A set of unicode languages</returns>
        public SortedSet<FontUnicodeLanguage> GetCommonSupportedUnicodeRanges()
        {
            // An empty Styles list yields an empty set. Seeding with the first style and then
            // intersecting leaves only the ranges that every style supports.
            var commonSupported = new SortedSet<FontUnicodeLanguage>();
            if (Styles.Count > 0)
            {
                commonSupported.UnionWith(Styles[0].SupportedUnicodeRanges);
                foreach (var style in Styles)
                {
                    commonSupported.IntersectWith(style.SupportedUnicodeRanges);
                }
            }

            return commonSupported;
        }
    }

    [Serializable]
    [XmlType(TypeName = "FontManagement")]
    public class ThemeFontReferenceCollection
    {
        [XmlElement("FontName")]
        public List<ThemeFontName> FontNames { get; set; }

        public ThemeFontReferenceCollection()
        {
            FontNames = new List<ThemeFontName>();
        }

        /// <summary>
        /// Falls back to the substitute name only when the requested font is missing and the
        /// substitute is installed. If neither is found, the original name is stored as not
        /// installed. A name already present is not added again.
        /// </summary>
        public void AddFontName(string fontName, string fontSubstituteName)
        {
            FontCollection fc = Zenvatix.Apps.ThemeCreator.Model.CoreDataSingleton.Instance.InstalledFonts;
            FontName fn = fc.GetFontFamilyByName(fontName);
            string targetFontName = fontName;
            if ((null == fn) && (!String.IsNullOrEmpty(fontSubstituteName)))
            {
                fn = fc.GetFontFamilyByName(fontSubstituteName);
                if(null != fn)
                {
                    targetFontName = fontSubstituteName;
                }
            }
            if (null == FontNames.FirstOrDefault(item => item.Name == targetFontName))
            {
                FontNames.Add(new ThemeFontName(targetFontName, fn));
            }
        }

        public int CountMissingFonts()
        {
            int count = 0;
            foreach(var fn in FontNames)
            {
                if(!fn.IsInstalled)
                {
                    count++;
                }
            }
            return count;
        }

        public ThemeFontName GetFontByName(string fontName)
        {
            return (FontNames.FirstOrDefault(item => item.Name == fontName));
        }

        /// <summary>
        /// Set the IncludeUnicodeRange collection for all fonts (used when updating the UI)
        /// </summary>
        /// <param name="theme"></param>
        public void PopulateRequiredUnicodeRanges(Theme theme)
        {
            // Set the default unicode langauge ranges, which are only latin, and if supported
            foreach (var font in this.FontNames)
            {
                // Each font first gets the default ranges: Latin only if every style supports it,
                // otherwise none. A missing font has no styles, so it ends up with none.
                font.IncludeUnicodeRange.Clear();
                if (font.GetCommonSupportedUnicodeRanges().Contains(FontUnicodeLanguage.Latin))
                {
                    // If possible, the default unicode langauge is latin
                    font.IncludeUnicodeRange.Add(FontUnicodeLanguage.Latin);
                }
            }

            // If the theme has serialized the unicode ranges, set the value for each font that is included in the theme font management
            if (null != theme.FontManagement)
            {
                foreach (var serializedFont in theme.FontManagement.FontNames)
                {
                    var font = this.GetFontByName(serializedFont.Name);
                    if (null != font)
                    {
                        // The serialised list is copied, so clearing this font's list on a later
                        // call leaves theme.FontManagement's as saved. Saved ranges replace the
                        // defaults even if they include ranges the font no longer supports.
                        font.IncludeUnicodeRange = new List<FontUnicodeLanguage>(serializedFont.IncludeUnicodeRange);
                    }
                }
            }
        }
    }
}
