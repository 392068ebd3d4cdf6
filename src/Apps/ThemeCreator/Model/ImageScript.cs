/*
 * Builds ActionScript 3 source for a ThemeEditorImgLib class holding one [Embed] tag and private
 * Class variable per image the theme references, and stores on each returned reference the class
 * name it was given. Images marked as existing are embedded from an Images folder; the rest keep
 * their filename as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Zenvatix.Apps.ThemeCreator.Model.Fonts;
using Zenvatix.Apps.ThemeCreator.Properties;

namespace Zenvatix.Apps.ThemeCreator.Model {
    public class ImageScript {
        public string AS3 { get; set; } = null;

        public ImageScript(Theme theme,
                           out List<ThemeImageReference> imgRef) {
            GenerateAS3(theme, out imgRef);
        }

        public void GenerateAS3(Theme theme,
                                out List<ThemeImageReference> imgRef) {
            imgRef = theme.GenerateReferencedImages(false);
            // The folder comes from the saved last project path, not from the theme passed in.
            string projFolder = string.Format("{0}\\Images", Path.GetDirectoryName(Settings.Default.LastProjectFilepath));
            StringBuilder sb = new StringBuilder("package {\n");
            sb.Append("import flash.display.Sprite;\n");
            sb.Append("public class ThemeEditorImgLib extends Sprite {\n");
            sb.Append("public function ThemeEditorImgLib() {\n");            // Hack in a constructor to stop unused img classes being optimised out of compilation
            sb.Append("}\n");
            foreach (ThemeImageReference img in imgRef) {
                if (img.ImageExists == true) {
                    // The "\\" in the format is a single backslash; Replace then doubles every
                    // backslash for the ActionScript string, so Proj\Images\a.png is written as
                    // Proj\\Images\\a.png.
                    sb.Append(string.Format("[Embed(source='{0}\\{1}'", projFolder, img.ImageFilename).Replace("\\", "\\\\"));
                } else {
                    sb.Append(string.Format("[Embed(source='{0}'", img.ImageFilename).Replace("\\", "\\\\"));
                }
                sb.Append(")]\n");
                sb.Append(string.Format("private var {0}:Class;\n\n", img.ImageClassnameEncodedNoExt));
                img.ImageClassNoPrefix = img.ImageClassnameEncodedNoExt;
                // Removed prefix as needed in another script, so that we can mix and match prefixes when using the library.
            }
            sb.Append("}}");
            AS3 = sb.ToString();
        }
    }
}
