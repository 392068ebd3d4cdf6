/*
 * Refers to one theme image file and builds a class name for it from the file name plus a suffix
 * unique to each instance.
 */
namespace Zenvatix.Apps.ThemeCreator.Model
{
    using System;
    using System.IO;

    public class ThemeImageReference
    {
        private string _compileUID;

        public ThemeImageReference()
        {
            string guid = System.Guid.NewGuid().ToString();
            // Keeps the last 12 characters of a new GUID string, so two references to the same
            // file get different class names.
            _compileUID = guid.Substring(guid.Length - 12);
        }

        public string ImageFilename { get; set; }

        public bool ImageExists { get; set; }

        public string ImageClassNoPrefix { get; set; }

        public string ImageClassnameEncodedNoExt
        {
            get
            {
                string classname = Path.GetFileNameWithoutExtension(ImageFilename);

                string invalid = " !\"#$%&'()*+,-./:;<=>?[]{}^@";

                foreach (char c in invalid)
                {
                    // Example: "my logo.png" becomes "img_my_logo" followed by the 12-character
                    // suffix.
                    classname = classname.Replace(c, '_');
                }

                return "img_" + classname + _compileUID;
            }
        }
    }
}
