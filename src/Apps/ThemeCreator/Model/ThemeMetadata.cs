using System;
using System.Xml.Serialization;

namespace Zenvatix.Apps.ThemeCreator.Model
{
    /// <summary>
    /// Serialised as the "Metadata" XML element; every field is a plain string so it round-trips
    /// unchanged, including dates and versions.
    /// </summary>
    [Serializable, XmlType(TypeName = "Metadata")]
    public class ThemeMetadata
    {
        /// <summary>
        /// Gets or sets the source app.
        /// </summary>
        /// <value>
        /// The source app.
        /// </value>
        public string OriginalSourceApp { get; set; }

        /// <summary>
        /// Gets or sets the source app version.
        /// </summary>
        /// <value>
        /// The source app version.
        /// </value>
        public string OriginalSourceAppVersion { get; set; }

        /// <summary>
        /// Gets or sets the author.
        /// </summary>
        /// <value>
        /// The author.
        /// </value>
        public string OriginalAuthor { get; set; }

        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        /// <value>
        /// The company.
        /// </value>
        public string OriginalCompany { get; set; }

        /// <summary>
        /// Gets or sets the file creation date.
        /// </summary>
        /// <value>
        /// The file creation date.
        /// </value>
        public string OriginalCreationDate { get; set; }

        /// <summary>
        /// Gets or sets the last editing app.
        /// </summary>
        /// <value>
        /// The last editing app.
        /// </value>
        public string LastSavedByApp { get; set; }

        /// <summary>
        /// Gets or sets the last editing app version.
        /// </summary>
        /// <value>
        /// The last editing app version.
        /// </value>
        public string LastSavedByAppVersion { get; set; }

        /// <summary>
        /// Update the license details if any of them have changed
        /// </summary>
        /// <param name="author">The author.</param>
        /// <param name="company">The company.</param>
        public void UpdateAuthor(string author, string company)
        {
            // Only fills an empty or "Unlicenced" author, so a real original author is never
            // overwritten by whoever edits the file later.
            if ((String.IsNullOrEmpty(this.OriginalAuthor)) || (this.OriginalAuthor == "Unlicenced"))
                this.OriginalAuthor = author;

            // Checked separately from the author, so a file can gain a company while keeping its
            // existing author, or the reverse.
            if ((String.IsNullOrEmpty(this.OriginalCompany)) || (this.OriginalCompany == "Unlicenced"))
                this.OriginalCompany = company;
        }

        /// <summary>
        /// Clones the current metadata, and returns the copy object
        /// </summary>
        /// <returns></returns>
        public ThemeMetadata Clone()
        {
            // Every field is a string, so copying the references gives an independent copy; a new
            // property must be added here too or the clone will drop it.
            return new ThemeMetadata()
            {
                OriginalSourceApp = this.OriginalSourceApp,
                OriginalSourceAppVersion = this.OriginalSourceAppVersion,
                OriginalAuthor = this.OriginalAuthor,
                OriginalCompany = this.OriginalCompany,
                OriginalCreationDate = this.OriginalCreationDate,
                LastSavedByApp = this.LastSavedByApp,
                LastSavedByAppVersion = this.LastSavedByAppVersion
            };
        }
    }

    /// <summary>
    /// Serialises/deserialises default fonts for canvasCells (in a project)
    /// </summary>
    [Serializable, XmlType(TypeName = "ProjectDefaults")]
    public class ThemeProjectDefaults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeProjectDefaults"/> class.
        /// </summary>
        public ThemeProjectDefaults()
        {
            // These defaults also apply when deserialising, since XmlSerializer runs this
            // constructor first and only overwrites elements present in the file.
            FontFamily = "Arial";
            FontSize = 10;
            FontIsBold = false;
            FontIsItalic = false;
            // ARGB hex string with full alpha, so the default text colour is opaque black.
            FontColour = "#FF000000";
        }

        /// <summary>
        /// Gets or sets the name of the font.
        /// </summary>
        /// <value>
        /// The name of the font.
        /// </value>
        public string FontFamily { get; set; }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>
        /// The size of the font.
        /// </value>
        public int FontSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [font is bold].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [font is bold]; otherwise, <c>false</c>.
        /// </value>
        public bool FontIsBold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [font is italic].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [font is italic]; otherwise, <c>false</c>.
        /// </value>
        public bool FontIsItalic { get; set; }

        /// <summary>
        /// Gets or sets the foreground colour for the text.
        /// </summary>
        /// <value>
        /// The foreground colour.
        /// </value>
        public string FontColour { get; set; }

        /// <summary>
        /// Clones the config, and returns the copy object
        /// </summary>
        /// <returns></returns>
        public ThemeProjectDefaults Clone()
        {
            // Starts from the constructor defaults and then overwrites every field, so nothing
            // from the defaults leaks into the copy.
            return new ThemeProjectDefaults()
            {
                FontFamily = this.FontFamily,
                FontSize = this.FontSize,
                FontIsBold = this.FontIsBold,
                FontIsItalic = this.FontIsItalic,
                FontColour = this.FontColour
            };
        }
    }
}
