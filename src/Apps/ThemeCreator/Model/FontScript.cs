/*
 * Builds ActionScript 3 source for a ThemeEditorFontLib class that embeds each font style the
 * theme references, as one [Embed] tag and one private Class variable per style. The constructor
 * generates at once, so AS3 and the out collection are filled when it returns, and GenerateAS3 can
 * be called again to rebuild both.
 */
using System;
using System.Text;

using Zenvatix.Apps.ThemeCreator.Model.Fonts;
using Zenvatix.Apps.ThemeCreator.Properties;

namespace Zenvatix.Apps.ThemeCreator.Model {
    public class FontScript {
        public string AS3 { get; set; } = null;

        public FontScript(Theme theme, out ThemeFontReferenceCollection fontRef, string fontSubstitute = null) {
            GenerateAS3(theme, out fontRef, fontSubstitute);
        }

        public void GenerateAS3(Theme theme, out ThemeFontReferenceCollection fontRef, string fontSubstitute = null) {
            // The loops below walk this same collection, so the emitted classes match the
            // references handed back to the caller.
            fontRef = theme.EnumerateReferencedFontFamilies(fontSubstitute, true);
            StringBuilder sb = new StringBuilder("package {\n");
            sb.Append("import flash.display.Sprite;\nimport flash.text.Font;\nimport flash.text.TextField;\nimport flash.text.TextFormat;\n");
            sb.Append("public class ThemeEditorFontLib extends Sprite {\n");
            foreach (var name in fontRef.FontNames) {
                foreach (var style in name.Styles) {
                    // Backslashes are doubled after formatting because the path sits inside an
                    // ActionScript string literal: C:\Fonts\a.ttf is written as C:\\Fonts\\a.ttf.
                    sb.Append(string.Format("[Embed(source='{0}'\n", style.FilePath).Replace("\\", "\\\\"));
                    sb.Append(string.Format(",fontFamily  ='{0}'\n", style.Family));
                    sb.Append(string.Format(",fontStyle   ='{0}'\n", style.Italic));
                    sb.Append(string.Format(",fontWeight  ='{0}'\n", style.Bold));
                    sb.Append(string.Format(",mimeType    ='application/x-font'\n"));
                    // The range belongs to the family, so every style of that family gets the same
                    // subset; with no ranges the tag carries no unicodeRange.
                    if (name.IncludeUnicodeRange.Count > 0) {
                        FontUnicodeSet set = new FontUnicodeSet(name.IncludeUnicodeRange);
                        sb.Append(string.Format(",unicodeRange='{0}'\n", set.ToString()));
                    }
                    sb.Append(",embedAsCFF='false'\n)]\n");
                    sb.Append(string.Format("private var {0}:Class;\n\n", style.SyntheticClassName));
                }
            }
            sb.Append("}}");
            AS3 = sb.ToString();
        }
    }
}
