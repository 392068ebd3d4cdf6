/*
 * Holds the family, subfamily, install state, path, style and weight of one font a theme uses, and
 * derives from them a class name for the embedded font.
 */
using Zenvatix.Apps.ThemeCreator.Model.Fonts;

namespace Zenvatix.Apps.ThemeCreator.Model {
    public class ThemeFontReference {
        public string FontFamily {
            get;
            set;
        }
        public string FontSubFamily {
            get;
            set;
        }
        public bool IsInstalled {
            get;
            set;
        }
        public string FontPath {
            get;
            set;
        }
        public string FontStyle {
            get;
            set;
        }
        public string FontWeight {
            get;
            set;
        }
        public string FontClass {
            get {
                // Regular, empty or missing subfamilies add nothing, and spaces, hyphens and
                // underscores are stripped: Open Sans with Bold Italic gives OpenSansBoldItalic,
                // with Regular gives OpenSans.
                string classname = FontFamily;
                if (FontSubFamily != null && FontSubFamily != "" && FontSubFamily != "Regular") {
                    classname += FontSubFamily;
                }
                classname = classname.Replace(" ", "");
                classname = classname.Replace("-", "");
                classname = classname.Replace("_", "");
                return classname;
            }
        }
        public string FontClassWithPrefix {
            get {
                return "ThemeEditorFontLib_" + FontClass;
            }
        }
    }
}
