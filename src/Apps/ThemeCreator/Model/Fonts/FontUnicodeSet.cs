using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
    /// <summary>
    /// The code point ranges of a set of languages, written as the unicodeRange of a Flex [Embed],
    /// for example "U+0020-U+007E,U+00A0-U+024F".
    /// </summary>
    public class FontUnicodeSet
    {
        private readonly List<FontUnicodeRange> _ranges = new List<FontUnicodeRange>();

        public FontUnicodeSet(List<FontUnicodeLanguage> languages)
        {
            // A language listed twice adds its ranges twice; overlaps are merged below.
            List<FontUnicodeRange> all = languages.SelectMany(RangesOf).OrderBy(r => r.from).ToList();

            foreach (FontUnicodeRange range in all)
            {
                FontUnicodeRange last = _ranges.LastOrDefault();

                if (last != null && range.from <= last.to + 1)
                {
                    last.to = Math.Max(last.to, range.to);
                }
                else
                {
                    _ranges.Add(new FontUnicodeRange { from = range.from, to = range.to });
                }
            }
        }

        /// <summary>
        /// The blocks of each language: those of the OS/2 unicode range bits that
        /// FontInfo.EnumerateSupportedUnicodeRanges reads, plus the ideographs for CJK.
        /// </summary>
        private static IEnumerable<FontUnicodeRange> RangesOf(FontUnicodeLanguage language)
        {
            switch (language)
            {
                case FontUnicodeLanguage.Latin:
                    return Ranges(0x0020, 0x007E, 0x00A0, 0x024F);
                case FontUnicodeLanguage.Cyrillic:
                    return Ranges(0x0400, 0x052F);
                case FontUnicodeLanguage.Arabic:
                    return Ranges(0x0600, 0x06FF);
                case FontUnicodeLanguage.Hebrew:
                    return Ranges(0x0590, 0x05FF);
                case FontUnicodeLanguage.CJK:
                    return Ranges(0x3000, 0x33FF, 0x4E00, 0x9FFF, 0xAC00, 0xD7AF, 0xFF00, 0xFFEF);
                case FontUnicodeLanguage.CrestronInt:
                    // The punctuation, currency, letterlike and arrow blocks that every language shares.
                    return Ranges(0x2000, 0x206F, 0x20A0, 0x20CF, 0x2100, 0x21FF);
                default:
                    return Enumerable.Empty<FontUnicodeRange>();
            }
        }

        private static IEnumerable<FontUnicodeRange> Ranges(params uint[] bounds)
        {
            for (int i = 0; i < bounds.Length; i += 2)
            {
                yield return new FontUnicodeRange { from = bounds[i], to = bounds[i + 1] };
            }
        }

        public override string ToString()
        {
            return string.Join(",", _ranges.Select(r => string.Format("U+{0:X4}-U+{1:X4}", r.from, r.to)));
        }
    }
}
