using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    public class ThemeWriter
    {
        /// <summary>
        /// Reset to true at the start of each write, so each write reports only its own result.
        /// </summary>
        private bool bRet = true;

        /// <summary>
        /// Write the theme.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        /// <param name="theme">The theme.</param>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        public bool Write(string filepath, Theme theme, out string msg)
        {
            bRet = true;
            // Built theme serializer
            XmlSerializer themeSerializer = new XmlSerializer(typeof(Theme));

            // Open file for writing, ensure any folders exist first, and overwrite any existing file
            Directory.CreateDirectory(Path.GetDirectoryName(filepath));
            // FileMode.Create truncates an existing file before serialising, so a failed serialise
            // leaves a partial or empty file behind.
            XmlTextWriter writer = new XmlTextWriter(new FileStream(filepath, FileMode.Create), Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            try
            {
                // The theme's name always follows the file name, so "Blue.xml" saves a theme named
                // "Blue" whatever it was called before.
                theme.Name = Path.GetFileNameWithoutExtension(filepath);
                themeSerializer.Serialize(writer, theme);
                msg = "Theme saved without errors";
            }
            catch (System.Exception ex)
            {
                msg = ex.Message;
                bRet = false;
            }
            finally
            {
                // Closing the writer flushes the XML and closes the underlying file.
                writer.Close();
            }

            return bRet;
        }
    }
}
