using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    /// <summary>
    /// On failure Read still hands back a usable empty theme, so callers check the return value and
    /// message rather than null.
    /// </summary>
    public class ThemeReader
    {
        /// <summary>
        /// Kept on the instance and reset to true at the start of each read, so each read reports
        /// only its own result.
        /// </summary>
        private bool bRet = true;

        /// <summary>
        /// Deserialises a theme from XML
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        /// <param name="theme">The theme.</param>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        public bool Read(string filepath, out Theme theme, out string msg)
        {
            bRet = true;
            // Built theme serializer
            XmlSerializer themeSerializer = new XmlSerializer(typeof(Theme));

            // Read the file (deserialize)
            try
            {
                XmlTextReader reader = new XmlTextReader(new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                // Stops the reader from fetching DTDs or external entities referenced by the file.
                reader.XmlResolver = null;
                try
                {
                    theme = (Theme)themeSerializer.Deserialize(reader);
                    msg = "Theme loaded without errors";
                }
                catch (System.Exception ex) // Something went wrong with the file read/deserialise
                {
                    // Create dummy theme and alert the user
                    theme = new Theme();
                    msg = ex.Message;
                    // The empty theme replaces the real one here, so callers must not save it back
                    // over the file without checking.
                    bRet = false;
                }
                finally
                {
                    // Closing the reader also closes the FileStream it wraps.
                    reader.Close();
                }
            }
            catch (FileNotFoundException ex) // Something went wrong with the file read
            {
                // Create dummy theme and alert the user
                theme = new Theme();
                msg = ex.Message;
                bRet = false;
            }
            catch (DirectoryNotFoundException ex) // Something went wrong with the file read
            {
                // Create dummy theme and alert the user
                theme = new Theme();
                msg = ex.Message;
                bRet = false;
            }

            // Clean after
            theme.CleanupOrphanedStyles();

            // Other exceptions, such as access denied, are not caught and leave this method
            // without a theme.
            return bRet;
        }
    }
}
