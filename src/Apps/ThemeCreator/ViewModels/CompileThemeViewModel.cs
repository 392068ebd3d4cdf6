/*
 * Packs the application's current theme into a zipped theme archive and, when a registry value
 * names a theme folder, copies the archive there. CompileTheme is the entry point. It steps
 * through a state machine that checks the Flex SDK, builds font and image ActionScript with
 * FontScript and ImageScript, and compiles each to a SWF by running mxmlc under Java. It then
 * writes the theme XML through WriteThemeXML and its XMLWrite helpers, zips the XML, both SWFs and
 * any preview image, and deletes the loose files. The fontRefs and imageRefs fields are filled by
 * the font and image steps and read later while writing XML, so those steps must come first.
 * Failures are published as CompilationFailedEvent, which the constructor routes to an error
 * dialog on the UI thread.
 */
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Properties;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Win32;

using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// Runs the whole compile synchronously inside CompileTheme and exposes its progress through
    /// four properties that are raised by name for binding.
    /// </summary>
    class CompileThemeViewModel : ViewModelBase
    {
        /// <summary>
        /// Steps of CompileTheme in the order they run. Each case advances with state++, so the
        /// declared order is the execution order. COMPLETE's ordinal (11) is the divisor for
        /// OverallProgress, so inserting a value before it changes every percentage. TERMINATE must
        /// stay last because it is the loop's exit value.
        /// </summary>
        private enum CompileStates
        {
            START,
            CHECK_SDK,
            CREATE_OUPTUT_DIR,
            UPDATE_METADATA,
            BUILD_FONTS_SWF,
            BUILD_IMAGES_SWF,
            COPY_THEME_IMAGE,
            BUILD_XML,
            CREATE_THEME,
            CLEAN_UP,
            DEPLOY_THEME,
            COMPLETE,
            TERMINATE
        }
        /// <summary>
        /// Steps of WriteThemeXML, which also advance with state++, so the declared order is the
        /// order of elements in the XML. COMPLETE (14) is the TaskProgress divisor; STYLES (9)
        /// shows as 900 / 14 = 64 percent under integer division.
        /// </summary>
        private enum XMLStates
        {
            START,
            HEADER,
            PREVIEW_IMAGE,
            FONTS,
            IMAGE_PREFIX,
            IMAGE_LIBRARY,
            CATEGORY_LIST,
            DEFAULT_STYLES,
            CONTROL_STYLES,
            STYLES,
            STYLES_BY_CATEGORY,
            FONT_INFO,
            CLOSE,
            WRITE,
            COMPLETE,
            TERMINATE
        }
        /// <summary>
        /// Application view model taken from the application's property bag in the constructor.
        /// Every step reads the theme being compiled through its CurrentTheme.
        /// </summary>
        public ApplicationViewModel refApp;
        #region Properties

        /// <summary>
        /// These four progress properties are plain auto-properties that raise no change
        /// notification themselves. Every assignment below is therefore followed by an explicit
        /// RaisePropertyChanged with the property's name, and a new assignment without that call
        /// will not update bound controls.
        /// </summary>
        public UInt32 OverallProgress { get; set; }
        public UInt32 TaskProgress { get; set; }
        public string CurrentTask { get; set; }
        public bool TaskIsIndeterminate { get; set; }

        #endregion

        #region Data

        /// <summary>
        /// Font families and styles produced by FontScript in the BUILD_FONTS_SWF step.
        /// XMLWriteFontReferences and XMLWriteFontInfo iterate it, so the XML step has to run after
        /// that step.
        /// </summary>
        private ThemeFontReferenceCollection fontRefs;
        /// <summary>
        /// Image references produced by ImageScript in BUILD_IMAGES_SWF. XMLWriteStyleStates looks
        /// up each state's image here to get the class name it writes as ImageID.
        /// </summary>
        private List<ThemeImageReference> imageRefs;

        #endregion

        #region Constructor

        /// <summary>
        /// The failure subscription is made once per instance with the UI thread option, so a
        /// failure published from any step ends in a dialog raised on the UI thread.
        /// </summary>
        public CompileThemeViewModel()
        {
            // The cast needs the application to have stored its ApplicationViewModel under the
            // "TheApp" key before this view model is created.
            refApp = (ApplicationViewModel)System.Windows.Application.Current.Properties["TheApp"];

            CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEvent>().Subscribe(this.OnCompilationFailedEventHandler, ThreadOption.UIThread);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Shows the generic compilation error dialog, with the published payload msg as the
        /// dialog's detail text.
        /// </summary>
        private void OnCompilationFailedEventHandler(string msg)
        {
            MessageDialog.Show("Compilation Error", "One of the SWF compilation steps has failed in generation the theme file. This may be a Java or Flex SDK path issue?", msg, MessageIcon.Error, MessageButton.Ok, null);

        }
        /// <summary>
        /// The payload is the three-string array built in CREATE_THEME: header, description and
        /// recommendation, in that order, so it needs at least three entries.
        /// </summary>
        private void OnCompilationFailedExtendedEventHandler(string[] payload)
        {
            MessageDialog.Show(payload[0], payload[1], payload[2], MessageIcon.Error, MessageButton.Ok, null);

        }
        #endregion

        #region Zip Methods
        /// <summary>
        /// Files to be added, in the context of an already opened zip stream
        /// </summary>
        /// <param name="zipStream">Zip Output Stream</param>
        /// <param name="folder">File folder</param>
        /// <param name="filename">Filename to add to stream</param>
        /// <returns></returns>
        private bool AddFileToZip(ZipOutputStream zipStream, string folder, string filename)
        {
            // A missing file is reported by returning false rather than throwing. CompileTheme
            // counts these returns to decide whether the archive is usable.
            if (!File.Exists(folder + filename))
            {
                return false;
            }

            // folder must end with a separator because it is joined to filename by plain
            // concatenation, as with the Output folders passed in by CompileTheme.
            FileInfo fi = new FileInfo(folder + filename);

            // Only filename, not folder, forms the entry name, so each file lands at the archive
            // root. CleanName puts it in zip form, with forward slashes and no drive or leading
            // slash.
            ZipEntry entry = new ZipEntry(ZipEntry.CleanName(filename));
            entry.DateTime = fi.LastWriteTime;

            // Zip the file in buffered chunks
            // The "using" will close the stream even if an exception occurs
            entry.Size = fi.Length;
            // Size is set before PutNextEntry so the entry header carries the length up front, and
            // the bytes copied below have to match it.
            zipStream.PutNextEntry(entry);
            // The 4096-byte buffer only bounds each read; files of any length are streamed in
            // chunks of up to that size.
            byte[] buffer = new byte[4096];
            using (FileStream streamReader = File.OpenRead(folder + filename))
            {
                StreamUtils.Copy(streamReader, zipStream, buffer);
            }
            // Closing the entry finishes it so the next PutNextEntry starts a fresh one. The zip
            // stream itself stays open for the caller.
            zipStream.CloseEntry();
            return true;
        }
        #endregion

        #region XML Writing Methods

        /// <summary>
        /// Compile theme XML
        /// </summary>
        /// <param name="xmlFilename">Path</param>
        /// <returns>Successful</returns>
        private bool WriteThemeXML(string xmlFilename)
        {
            // Runs as its own state machine. If a writer call throws NotImplementedException, the
            // method closes the writer, publishes the message and returns false; other exceptions
            // leave the method.
            XMLStates state = XMLStates.START;
            // Built once and shared by the category list, styles and styles-by-category steps, so
            // all three see the same categories.
            List<ThemeCategory> categories = refApp.CurrentTheme.GenerateStyleListByCategory();

            // Indent only changes layout; the element order comes from the state order below.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            // xmlFilename is created or overwritten. The using disposes the writer on any exit,
            // including the early returns.
            using (XmlWriter writer = XmlWriter.Create(xmlFilename, settings))
            {
                try
                {
                    while (state != XMLStates.TERMINATE)
                    {
                        // Integer percentage of XML steps done: HEADER gives 1 * 100 / 14 = 7, and
                        // CLOSE gives 12 * 100 / 14 = 85.
                        TaskProgress = ((UInt32)state * 100) / (UInt32)XMLStates.COMPLETE;
                        RaisePropertyChanged("TaskProgress");
                        switch (state)
                        {
                            case XMLStates.START:
                                {
                                    state++;
                                    break;
                                }
                            case XMLStates.HEADER:
                                {
                                    // Opens the document and the Theme root element. The root
                                    // stays open until CLOSE, so every later step writes children
                                    // of Theme.
                                    writer.WriteStartDocument();
                                    writer.WriteStartElement("Theme");
                                    // Metadata
                                    XMLWriteMetaData(writer);
                                    state++;
                                    break;
                                }
                            case XMLStates.PREVIEW_IMAGE:
                                {
                                    // Image compiles itself
                                    if (!String.IsNullOrEmpty(refApp.CurrentTheme.PreviewImageFilename) && File.Exists((CoreDataSingleton.Instance.ThemeContextDirectory + "\\Images\\" + refApp.CurrentTheme.PreviewImageFilename)))
                                    {
                                        // Dump the compiled output into a byte[] array, not with standard read (comments metadata kills it)
                                        MemoryStream outImageStream = new MemoryStream();
                                        // BitmapImage is used here only to read the pixel width
                                        // and height written as attributes; the image data itself
                                        // is not placed in the XML.
                                        var previewImage = new BitmapImage();
                                        var imageBytes = File.ReadAllBytes(CoreDataSingleton.Instance.ThemeContextDirectory + "\\Images\\" + refApp.CurrentTheme.PreviewImageFilename);
                                        outImageStream.Write(imageBytes, 0, imageBytes.Length);
                                        outImageStream.Position = 0;
                                        // StreamSource has to be set between BeginInit and
                                        // EndInit. Decoding happens at EndInit, so PixelWidth and
                                        // PixelHeight are known after it.
                                        previewImage.BeginInit();
                                        previewImage.StreamSource = outImageStream;
                                        previewImage.EndInit();

                                        // Write out the preview image, if it exists
                                        XMLWriteProjectPreviewImageReference(writer, refApp.CurrentTheme.PreviewImageFilename, previewImage.PixelWidth, previewImage.PixelHeight);
                                    }

                                    // With no preview filename, or no file at that path, this step
                                    // writes nothing and still moves on, so PreviewImage is
                                    // optional in the output.
                                    state++;
                                }
                                break;
                            case XMLStates.FONTS:
                                {
                                    // Fonts compiled into SWF
                                    XMLWriteFontReferences(writer);
                                    state++;
                                    break;
                                }
                            case XMLStates.IMAGE_PREFIX:
                                {
                                    // The element is written even when the prefix is null or
                                    // empty; it then has no text.
                                    writer.WriteElementString("ImageIdPrefix", refApp.CurrentTheme.ImageIdPrefix);
                                    state++;
                                    break;
                                }
                            case XMLStates.IMAGE_LIBRARY:
                                {
                                    // Compiled into SWF
                                    XMLWriteImageLibraries(writer);
                                    state++;
                                    break;
                                }
                            case XMLStates.CATEGORY_LIST:
                                {
                                    XMLWriteCategoryList(writer, categories);
                                    state++;
                                    break;
                                }
                            case XMLStates.DEFAULT_STYLES:
                                {
                                    // DefaultStyles is always written as an empty element, because
                                    // a null value still produces the element.
                                    writer.WriteElementString("DefaultStyles", null);
                                    state++;
                                    break;
                                }
                            case XMLStates.CONTROL_STYLES:
                                {
                                    XMLWriteControlStyles(writer);
                                    state++;
                                    break;
                                }
                            case XMLStates.STYLES:
                                {
                                    XMLWriteStyles(writer, categories);
                                    state++;
                                    break;
                                }
                            case XMLStates.STYLES_BY_CATEGORY:
                                {
                                    XMLWriteStylesByCategory(writer, categories);
                                    state++;
                                    break;
                                }
                            case XMLStates.FONT_INFO:
                                {
                                    XMLWriteFontInfo(writer);
                                    state++;
                                    break;
                                }
                            case XMLStates.CLOSE:
                                {
                                    // Together these close every element still open, the Theme
                                    // root included, and end the document.
                                    writer.WriteEndElement();
                                    writer.WriteEndDocument();
                                    state++;
                                    break;
                                }
                            case XMLStates.WRITE:
                                {
                                    // Flush pushes buffered output to the file before Close. The
                                    // using's later dispose of the already closed writer adds
                                    // nothing.
                                    writer.Flush();
                                    writer.Close();
                                    state++;
                                    break;
                                }
                            case XMLStates.COMPLETE:
                                {
                                    // COMPLETE sets TERMINATE directly to end the loop.
                                    state = XMLStates.TERMINATE;
                                    break;
                                }
                            // Every value from START to COMPLETE has a case, so this return is
                            // reached only by a state outside those values.
                            default:
                                return false;
                        }
                    }
                }
                catch(NotImplementedException e)
                {
                    // Closing here releases the file before the failure is published.
                    if (writer != null)
                    {
                        writer.Close();
                    }
                    // The exception message becomes the dialog's detail text through the
                    // constructor's subscription.
                    CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEvent>().Publish(e.Message);
                    return false;
                }
            }
            // True is returned only after the loop reaches TERMINATE.
            return true;
        }

        /// <summary>
        /// Write XML metadata
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        private void XMLWriteMetaData(XmlWriter writer)
        {
            // Writes the metadata children of the open Theme root in a fixed order. ThemeId and
            // Version go through ToString, and IsSwitchable is lower-cased so it reads "true" or
            // "false".
            writer.WriteElementString("ThemeId", refApp.CurrentTheme.ThemeId.ToString());
            writer.WriteElementString("Name", refApp.CurrentTheme.Name);
            writer.WriteElementString("Description", refApp.CurrentTheme.Description);
            writer.WriteElementString("ThemeGroup", refApp.CurrentTheme.ThemeGroup);
            writer.WriteElementString("IsSwitchable", refApp.CurrentTheme.IsSwitchable.ToString().ToLower());
            writer.WriteElementString("Version", refApp.CurrentTheme.Version.ToString());
            writer.WriteElementString("CreatedByApp", refApp.CurrentTheme.Metadata.OriginalSourceApp);
            writer.WriteElementString("CreatedByAppVersion", refApp.CurrentTheme.Metadata.OriginalSourceAppVersion);
            // The SavedBy values describe the tool running this compile, while the CreatedBy
            // values are copied from the theme's stored metadata.
            writer.WriteElementString("SavedByApp", "Zenvatix Theme Creator");
            writer.WriteElementString("SavedByAppVersion", CoreDataSingleton.Instance.AppVersion);
            writer.WriteElementString("DesignStudioVersion", refApp.CurrentTheme.DesignStudioVersion);
            writer.WriteElementString("ThemeEditorVersion", refApp.CurrentTheme.ThemeEditorVersion.ToString());
            // CompileDate is the value UPDATE_METADATA stored just before, in the en-US general
            // format.
            writer.WriteElementString("CompileDate", refApp.CurrentTheme.CompileDate);
        }

        /// <summary>
        /// Write Font Reference data
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        private void XMLWriteFontReferences(XmlWriter writer)
        {
            // Produces Fonts > Library (Type FontLibrary) > Path, followed by one FontClasses
            // element per family. Both outer elements are closed at the end of the method.
            writer.WriteStartElement("Fonts");
            writer.WriteStartElement("Library");
            writer.WriteAttributeString("Type", "FontLibrary");
            writer.WriteStartElement("Path");
            // The path is the font SWF name only, with no folder. It matches the entry name
            // CREATE_THEME gives the SWF at the archive root.
            writer.WriteCData(refApp.CurrentTheme.GetFontLibrarySWF());
            writer.WriteEndElement();
            // Write out <FontClasses> elements Font Family
            foreach (var fontRef in this.fontRefs.FontNames)
            {
                writer.WriteStartElement("FontClasses");
                writer.WriteAttributeString("FontFamily", fontRef.Name);
                foreach (var style in fontRef.Styles)
                {
                    writer.WriteStartElement("ClassName");
                    // Each class name is "ThemeEditorFontLib_" plus the style's synthetic name;
                    // for example, a synthetic name BoldItalic1 gives
                    // ThemeEditorFontLib_BoldItalic1. The prefix is the same text as the base name
                    // of the font AS3 file that CompileTheme writes.
                    writer.WriteCData("ThemeEditorFontLib_" + style.SyntheticClassName);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write Font Reference data
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        private void XMLWriteFontInfo(XmlWriter writer)
        {
            // Writes one FontFamily element per family in fontRefs. Each holds one FontStyle per
            // style, carrying the display name and the family, italic and bold values as strings.
            writer.WriteStartElement("FontInfo");

            // Write out <FontClasses> elements Font Family
            foreach (var fontRef in this.fontRefs.FontNames)
            {
                writer.WriteStartElement("FontFamily");
                writer.WriteAttributeString("name", fontRef.Name);

                foreach (var style in fontRef.Styles)
                {
                    writer.WriteStartElement("FontStyle");
                    writer.WriteAttributeString("DisplayName", style.StyleName);
                    writer.WriteAttributeString("FontFamily", style.Family);
                    writer.WriteAttributeString("FontStyle", style.Italic);
                    writer.WriteAttributeString("FontWeight", style.Bold);
                    // FontName is filled from style.Family, the same value as the FontFamily
                    // attribute.
                    writer.WriteAttributeString("FontName", style.Family);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Write Image Library data
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        private void XMLWriteImageLibraries(XmlWriter writer)
        {
            // Writes a single Images > Image (Type Library) > Path entry. Like the font path, it
            // is the image SWF name alone, matching that file's entry at the archive root.
            writer.WriteStartElement("Images");
            writer.WriteStartElement("Image");
            writer.WriteAttributeString("Type", "Library");
            writer.WriteStartElement("Path");
            writer.WriteCData(refApp.CurrentTheme.GetImageLibrarySWF());
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write category list data (legacy XML)
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        /// <param name="categoryList">Category list</param>
        private void XMLWriteCategoryList(XmlWriter writer, List<ThemeCategory> categoryList)
        {
            // Each category becomes an empty element named by its CategoryEntity, so that value
            // has to be a valid XML name or the writer throws. An empty list gives an empty
            // Categorylist.
            writer.WriteStartElement("Categorylist");
            foreach (var category in categoryList)
            {
                writer.WriteStartElement(category.CategoryEntity);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write style data per control (legacy XML)
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        private void XMLWriteControlStyles(XmlWriter writer)
        {
            writer.WriteStartElement("ControlStyles");
            foreach (var control in refApp.CurrentTheme.Controls)
            {
                // Controls for which IncludeInTheme returns false are left out entirely, together
                // with their styles.
                if (control.IncludeInTheme() == true)
                {
                    writer.WriteStartElement("Control");
                    writer.WriteAttributeString("name", control.NameAttribute);
                    writer.WriteAttributeString("Type", control.TypeAttribute);
                    // Category is omitted for a null or empty value rather than written as an
                    // empty attribute.
                    if ((control.CategoryAttribute != string.Empty) && (control.CategoryAttribute != null))
                    {
                        writer.WriteAttributeString("Category", control.CategoryAttribute);
                    }

                    foreach (var cs in control.ControlStyles)
                    {
                        // The element name comes from StyleEntity, so it must be a valid XML name.
                        writer.WriteStartElement(cs.StyleEntity);
                        writer.WriteAttributeString("title", cs.TitleAttribute);
                        foreach (var styleref in cs.StyleIDs)
                        {
                            writer.WriteElementString("StyleID", styleref.ToString());
                        }
                        // A DefaultStyleID of 0 means no default, so DefaultID is written only for
                        // non-zero IDs; a style with ID 0 cannot be named as a default.
                        if (cs.DefaultStyleID != 0)
                        {
                            writer.WriteElementString("DefaultID", cs.DefaultStyleID.ToString());
                        }
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write all theme control styles
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        /// <param name="categoryList">Category list</param>
        private void XMLWriteStyles(XmlWriter writer, List<ThemeCategory> categoryList)
        {
            // Each Style element holds Categories, FillType, States, Font and ScalingConstraint,
            // in that order.
            writer.WriteStartElement("Styles");
            // Styles
            foreach (var style in refApp.CurrentTheme.Styles)
            {
                // Only styles referenced by at least one control are written, so unused styles in
                // the theme never reach the XML.
                if (style.IsReferenced(refApp.CurrentTheme.Controls) == true)
                {
                    writer.WriteStartElement("Style");
                    writer.WriteAttributeString("uid", style.UIDAttribute.ToString());
                    writer.WriteAttributeString("Name", style.NameAttribute);
                    writer.WriteAttributeString("guid", style.GUIDAttribute);

                    // Category on style
                    writer.WriteStartElement("Categories");
                    foreach (var cat in categoryList)
                    {
                        // A style is listed under each category whose StyleID collection holds its
                        // uid. The element name is the category name with spaces removed, so "Main
                        // Buttons" becomes MainButtons.
                        if (cat.StyleID.Contains(style.UIDAttribute) == true)
                        {
                            writer.WriteStartElement(cat.nameAttribute.Replace(" ", ""));
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();

                    // Fill Type
                    writer.WriteStartElement("FillType");
                    // FillType is matched on exact runtime type. A subclass of one of these types
                    // matches none of the branches and leaves FillType empty.
                    if (style.FillType.GetType() == typeof(ThemeStyleFillTypeStretch))
                    {
                        writer.WriteStartElement("Stretch");
                        writer.WriteEndElement();
                    }
                    else if (style.FillType.GetType() == typeof(ThemeStyleFillTypeCenter))
                    {
                        writer.WriteStartElement("Center");
                        writer.WriteEndElement();
                    }
                    else if (style.FillType.GetType() == typeof(ThemeStyleFillTypeStretchAspect))
                    {
                        writer.WriteStartElement("StretchAspect");
                        writer.WriteEndElement();
                    }
                    else if (style.FillType.GetType() == typeof(ThemeStyleFillTypeTile))
                    {
                        writer.WriteStartElement("Tile");
                        writer.WriteEndElement();
                    }
                    else if (style.FillType.GetType() == typeof(ThemeStyleFillTypeNone))
                    {
                        writer.WriteStartElement("Center");
                        writer.WriteEndElement();
                    }
                    else if (style.FillType.GetType() == typeof(ThemeStyleFillTypeNineSlice))
                    {
                        writer.WriteStartElement("NineSlice");
                        // Only the nine-slice fill carries data: its four cut positions are
                        // written as x1, x2, y1, y2, in that order.
                        ThemeStyleFillTypeNineSlice fillType = (ThemeStyleFillTypeNineSlice)style.FillType;
                        writer.WriteElementString("x1", fillType.x1.ToString());
                        writer.WriteElementString("x2", fillType.x2.ToString());
                        writer.WriteElementString("y1", fillType.y1.ToString());
                        writer.WriteElementString("y2", fillType.y2.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    // States - Most Important
                    writer.WriteStartElement("States");
                    // States are written through XMLWriteStyleStates, which depends on the
                    // imageRefs filled in BUILD_IMAGES_SWF.
                    XMLWriteStyleStates(writer, style);
                    writer.WriteEndElement();

                    // Font 
                    writer.WriteStartElement("Font");
                    writer.WriteAttributeString("Type", "Font");
                    // The style-level Font block writes every property. Booleans here use
                    // bool.ToString, giving "True" or "False", unlike the lower-cased values
                    // written for state overrides.
                    writer.WriteElementString("Name", style.Font.Name);
                    writer.WriteElementString("IsBold", style.Font.IsBold.ToString());
                    writer.WriteElementString("IsItalic", style.Font.IsItalic.ToString());
                    writer.WriteElementString("Size", style.Font.Size.ToString());
                    writer.WriteElementString("Color", style.Font.Colour);
                    writer.WriteElementString("HorizontalAlign", style.Font.HorizontalAlign.ToString());
                    writer.WriteElementString("VerticalAlign", style.Font.VerticalAlign.ToString());
                    writer.WriteElementString("AntiAliasing", style.Font.AntiAliasing.ToString());
                    writer.WriteElementString("Orientation", style.Font.Orientation.ToString());
                    writer.WriteElementString("Rotation", style.Font.Rotation.ToString());
                    writer.WriteElementString("IsUnderline", style.Font.IsUnderline.ToString());
                    writer.WriteEndElement();

                    // Scaling Constraint
                    writer.WriteStartElement("ScalingConstraint");
                    writer.WriteElementString("DefaultHeight", style.ScalingConstraint.DefaultHeight.ToString());
                    writer.WriteElementString("DefaultWidth", style.ScalingConstraint.DefaultWidth.ToString());
                    writer.WriteElementString("MaxHeight", style.ScalingConstraint.MaxHeight.ToString());
                    writer.WriteElementString("MaxWidth", style.ScalingConstraint.MaxWidth.ToString());
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write control style states
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        /// <param name="style">Control style</param>
        private void XMLWriteStyleStates(XmlWriter writer, ThemeStyle style)
        {
            // Each state gets uid, Name and guid attributes, an ImageID, and a Font element
            // holding only the properties it overrides.
            foreach (var state in style.States)
            {
                writer.WriteStartElement("State");
                writer.WriteAttributeString("uid", state.UIDAttribute.ToString());
                writer.WriteAttributeString("Name", state.NameAttribute);
                writer.WriteAttributeString("guid", state.GUIDAttribute);
                // The image class is found by an exact filename match against imageRefs. Without a
                // match, the first reference whose ImageExists is false is used instead. If
                // neither is found, a fixed error text is written as the ImageID so the XML still
                // completes.
                var imageRef = imageRefs.FirstOrDefault(item => item.ImageFilename == state.ImageFilename);
                string imageId = String.Empty;
                if (imageRef == null)
                {
                    imageRef = imageRefs.FirstOrDefault(item => item.ImageExists == false);
                    if (imageRef == null)
                    {
                        imageId = "ERROR! Image Class Not Defined";
                    }
                    else
                    {
                        imageId = imageRef.ImageClassNoPrefix;
                    }
                }
                else
                {
                    imageId = imageRef.ImageClassNoPrefix;
                }

                writer.WriteElementString("ImageID", imageId);

                writer.WriteStartElement("Font");
                // Each property is written only when the style's matching StateOverrides check
                // returns true for this state, so a state with no overrides gets an empty Font
                // element.
                if (style.Font.StateOverridesFontFamily(state) == true)
                {
                    writer.WriteElementString("Name", state.Font.Name);
                }
                if (style.Font.StateOverridesFontSize(state) == true)
                {
                    writer.WriteElementString("Size", state.Font.Size.ToString());
                }
                if (style.Font.StateOverridesFontIsBold(state) == true)
                {
                    // Boolean overrides are lower-cased here, giving "true" or "false".
                    writer.WriteElementString("IsBold", state.Font.IsBold.ToString().ToLower());
                }
                if (style.Font.StateOverridesFontIsItalic(state) == true)
                {
                    writer.WriteElementString("IsItalic", state.Font.IsItalic.ToString().ToLower());
                }
                if (style.Font.StateOverridesFontColour(state) == true)
                {
                    writer.WriteElementString("Color", state.Font.Colour);
                }
                if (style.Font.StateOverridesFontHorizontalAlign(state) == true)
                {
                    writer.WriteElementString("HorizontalAlign", state.Font.HorizontalAlign.ToString());
                }
                if (style.Font.StateOverridesFontVerticalAlign(state) == true)
                {
                    writer.WriteElementString("VerticalAlign", state.Font.VerticalAlign.ToString());
                }
                if (style.Font.StateOverridesFontAntiAliasing(state) == true)
                {
                    writer.WriteElementString("AntiAliasing", state.Font.AntiAliasing.ToString());
                }
                if (style.Font.StateOverridesFontOrientation(state) == true)
                {
                    writer.WriteElementString("Orientation", state.Font.Orientation.ToString());
                }
                if (style.Font.StateOverridesFontRotation(state) == true)
                {
                    writer.WriteElementString("Rotation", state.Font.Rotation.ToString());
                }
                if (style.Font.StateOverridesFontIsUnderline(state) == true)
                {
                    writer.WriteElementString("IsUnderline", state.Font.IsUnderline.ToString().ToLower());
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Write styles by category (legacy XML)
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        /// <param name="categoryList">Category list</param>
        private void XMLWriteStylesByCategory(XmlWriter writer, List<ThemeCategory> categoryList)
        {
            // Unlike the plain category list, each category element here also gets a name
            // attribute and one StyleID child per id. The id is cast to int before conversion, so
            // StyleID entries must be convertible to int.
            writer.WriteStartElement("StylesByCategory");
            foreach (var category in categoryList)
            {
                writer.WriteStartElement(category.CategoryEntity);
                writer.WriteAttributeString("name", category.nameAttribute);
                foreach (var id in category.StyleID)
                {
                    writer.WriteElementString("StyleID", Convert.ToString((int)id));
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write reference to preview image
        /// </summary>
        /// <param name="writer"XMLWriter></param>
        /// <param name="image">Raw image</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        private void XMLWriteProjectPreviewImageReference(XmlWriter writer, string image, int width, int height)
        {
            // Width and height go in attributes. The text is the fixed name plus the source file's
            // extension, so shot.png gives "Theme Preview Image.png". That is the same name
            // COPY_THEME_IMAGE gives the copied file and CREATE_THEME looks for in Output.
            writer.WriteStartElement("PreviewImage");
            writer.WriteAttributeString("Width", width.ToString());
            writer.WriteAttributeString("Height", height.ToString());
            writer.WriteString("Theme Preview Image" + Path.GetExtension(image));
            writer.WriteEndElement();
        }
        #endregion

        #region SWF Methods

        /// <summary>
        /// Compile AS3 to a SWF using external executable
        /// </summary>
        /// <param name="sourceAS3">Source AS3</param>
        /// <param name="srcFilename">Intermediate AS3 filename</param>
        /// <param name="dstFilename">SWF meging target</param>
        /// <param name="removeSource">Remove source files after completion?</param>
        /// <returns>Success</returns>
        private bool CompileAS3toSWF(string sourceAS3, string srcFilename, string dstFilename, bool removeSource = true)
        {
            // Any exception, whether from writing the source, starting Java or reading its output,
            // is published as a compilation failure and turns into false.
            try
            {
                // The AS3 source is written to a file first, because the compiler is given a file
                // path, not source text. The using declaration closes the file if the write throws.
                using StreamWriter file = new StreamWriter(srcFilename);
                file.Write(sourceAS3);
                file.Close();

                // JavaHeapMax picks the maximum Java heap: 1 gives 500 MB, 2 gives 1 GB and 3
                // gives 2 GB. Any other value adds no -Xmx flag and leaves Java's own default.
                // Each string ends in a space because it is placed directly before -jar.
                string heapString = string.Empty;
                switch (Settings.Default.JavaHeapMax)
                {
                    case 1: heapString = "-Xmx500m ";  break;
                    case 2: heapString = "-Xmx1g ";   break;
                    case 3: heapString = "-Xmx2g ";   break;
                    default: heapString = string.Empty; break;
                }

                // With no JavaLocation setting, plain "java" is started and resolved through the
                // system path. Otherwise the setting is treated as the folder that holds java.
                string javaLocation = "java";
                if (!string.IsNullOrEmpty(Settings.Default.JavaLocation))
                {
                    javaLocation = (Settings.Default.JavaLocation + "\\java");
                }

                // For example, heap setting 2 and SDK folder C:\sdk give -Xmx1g -jar
                // "C:\sdk\lib\mxmlc.jar" +flexlib="C:\sdk\frameworks", then the quoted source
                // path, -static-link-runtime-shared-libraries, and -output with the quoted SWF
                // path.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(javaLocation, string.Format("{3}-jar \"{0}\\lib\\mxmlc.jar\" +flexlib=\"{0}\\frameworks\" \"{1}\" -static-link-runtime-shared-libraries -output=\"{2}\"",
                    Settings.Default.FlexSDKLocation, srcFilename, dstFilename, heapString));
                // Redirecting both streams requires UseShellExecute to be false, and
                // CreateNoWindow keeps a console from appearing.
                procStartInfo.RedirectStandardOutput = true;
                procStartInfo.RedirectStandardError = true;
                procStartInfo.UseShellExecute = false;
                procStartInfo.CreateNoWindow = true;

                Process process = new Process() { StartInfo = procStartInfo };
                process.Start();
                // Standard output is drained and dropped in the background, so a full pipe cannot
                // stall the compiler.
                process.BeginOutputReadLine();
                // ReadToEnd blocks until the compiler closes its error stream, which is how this
                // method waits for the compile to end.
                string compilerOutput = process.StandardError.ReadToEnd();
                // The check is a case-sensitive substring match. Output containing "Error" fails
                // the step, while "Warning" only publishes a message and goes on to success.
                if (compilerOutput.Contains("Error") == true)
                {
                    CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEvent>().Publish("This may be an issue with your Flex SDK?\n\n" + compilerOutput);
                    return false;
                }
                else if (compilerOutput.Contains("Warning") == true)
                {
                    CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEvent>().Publish("This may be an issue with your Flex SDK?\nThis may be a problem, but we'll continue anyway...\n\n" + compilerOutput);
                }
            }
            catch (Exception e)
            {
                CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEvent>().Publish(e.Message);
                return false;
            }
            // The intermediate source file is deleted only on success, warnings included; after a
            // failure it stays in Output.
            File.Delete(srcFilename);
            return true;
        }
        #endregion
        #region Compilation

        /// <summary>
        /// Compile theme and deploy
        /// </summary>
        /// <returns>Success</returns>
        public bool CompileTheme()
        {
            // Returns false with no message when no theme is loaded. The failure paths below
            // report through events before returning false.
            if (refApp.CurrentTheme == null)
            {
                return false;
            }

            CompileStates state = CompileStates.START;
            // All output goes to an Output folder beside the last saved project file, and the
            // preview image is read from that folder's Images subfolder.
            string curFolder = System.IO.Path.GetDirectoryName(Settings.Default.LastProjectFilepath);
            
            while (state != CompileStates.TERMINATE)
            {
                // The overall percentage comes from the step ordinal: BUILD_XML is 7 * 100 / 11 =
                // 63. TaskProgress is reset for each step.
                OverallProgress = ((UInt32)state * 100) / (UInt32)CompileStates.COMPLETE;
                RaisePropertyChanged("OverallProgress");
                TaskProgress = 0;
                RaisePropertyChanged("TaskProgress");

                switch (state)
                {
                    case CompileStates.START:
                        {
                            CurrentTask = "Initialising...";
                            RaisePropertyChanged("CurrentTask");
                            state++;
                            break;
                        }
                    case CompileStates.CHECK_SDK:
                        {
                            CurrentTask = "Checking SDK pre-requisites...";
                            RaisePropertyChanged("CurrentTask");
                            // A fresh SettingsViewModel is made only to read its
                            // FlexSDKLocationIsGood check. Failing it stops the compile before
                            // anything is written.
                            SettingsViewModel settingsViewModel = new SettingsViewModel();
                            if (settingsViewModel.FlexSDKLocationIsGood == false)
                            {
                                CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEvent>().Publish("It looks like the Flex SDK location is invalid?\nWithout this, you can't compile themes.");
                                return false;
                            }
                            state++;
                            break;
                        }
                    case CompileStates.CREATE_OUPTUT_DIR:
                        {
                            CurrentTask = "Preparing output directory...";
                            RaisePropertyChanged("CurrentTask");
                            // Creation is skipped if Output already exists. Files left from an
                            // earlier run are overwritten by the later steps, which all create or
                            // copy with overwrite.
                            if (!Directory.Exists(curFolder + "\\Output"))
                            {
                                Directory.CreateDirectory(curFolder + "\\Output");
                            }
                            state++;
                            break;
                        }
                    case CompileStates.UPDATE_METADATA:
                        {
                            CurrentTask = "Updating metadata...";
                            RaisePropertyChanged("CurrentTask");
                            // A theme without an id gets a new one here. This changes the
                            // in-memory theme itself, not only the output.
                            if (String.IsNullOrEmpty(refApp.CurrentTheme.ThemeId))
                            {
                                refApp.CurrentTheme.ThemeId = Zenvatix.Apps.ThemeCreator.Model.Theme.NewId();
                            }
                            // The date is formatted with the en-US general pattern, month/day/year
                            // and a 12-hour time, whatever the user's culture. XMLWriteMetaData
                            // reads it back.
                            refApp.CurrentTheme.CompileDate = DateTime.Now.ToString("G", new CultureInfo("en-US"));
                            state++;
                            break;
                        }
                    case CompileStates.BUILD_FONTS_SWF:
                        {
                            CurrentTask = "Compiling fonts...";
                            RaisePropertyChanged("CurrentTask");
                            // The SWF compile gives no measurable progress, so the task bar stays
                            // indeterminate until COPY_THEME_IMAGE clears it.
                            TaskIsIndeterminate = true;
                            RaisePropertyChanged("TaskIsIndeterminate");
                            // FontScript returns AS3 source and fills fontRefs through its out
                            // parameter; the string argument is a fixed font family passed to it.
                            // The AS3 goes to ThemeEditorFontLib.as and compiles to the font SWF
                            // name that the XML later refers to.
                            FontScript fonts = new FontScript(refApp.CurrentTheme, out fontRefs, "Crestron Sans Pro");
                            if (this.CompileAS3toSWF(fonts.AS3, (curFolder + "\\Output\\ThemeEditorFontLib.as"), (curFolder + "\\Output\\" + refApp.CurrentTheme.GetFontLibrarySWF())) == false)
                            {
                                return false;
                            }
                            state++;
                            break;
                        }
                    case CompileStates.BUILD_IMAGES_SWF:
                        {
                            CurrentTask = "Compiling images...";
                            RaisePropertyChanged("CurrentTask");
                            TaskIsIndeterminate = true;
                            RaisePropertyChanged("TaskIsIndeterminate");
                            // Images follow the same pattern: imageRefs is filled here and used by
                            // XMLWriteStyleStates during BUILD_XML.
                            ImageScript images = new ImageScript(refApp.CurrentTheme, out imageRefs);
                            if (this.CompileAS3toSWF(images.AS3, (curFolder + "\\Output\\ThemeEditorImgLib.as"), (curFolder + "\\Output\\" + refApp.CurrentTheme.GetImageLibrarySWF())) == false)
                            {
                                return false;
                            }
                            state++;
                            break;
                        }
                    case CompileStates.COPY_THEME_IMAGE:
                        {
                            CurrentTask = "Compiling theme image...";
                            RaisePropertyChanged("CurrentTask");
                            TaskIsIndeterminate = false;
                            RaisePropertyChanged("TaskIsIndeterminate");
                            // The preview copy is optional. With no filename, or no file in
                            // Images, nothing is copied and the step still succeeds; otherwise any
                            // earlier copy is overwritten.
                            if (!String.IsNullOrEmpty(refApp.CurrentTheme.PreviewImageFilename) && File.Exists((curFolder + "\\Images\\" + refApp.CurrentTheme.PreviewImageFilename)))
                            {
                                System.IO.File.Copy(curFolder + "\\Images\\" + refApp.CurrentTheme.PreviewImageFilename, curFolder + "\\Output\\"  + "Theme Preview Image" + System.IO.Path.GetExtension(refApp.CurrentTheme.PreviewImageFilename), true);
                            }
                            state++;
                            break;
                        }
                    case CompileStates.BUILD_XML:
                        {
                            CurrentTask = "Compiling theme (step 1)...";
                            RaisePropertyChanged("CurrentTask");
                            TaskIsIndeterminate = false;
                            RaisePropertyChanged("TaskIsIndeterminate");
                            // The XML file is named after the theme, so a theme named Blue gives
                            // Output\Blue.xml, the name CREATE_THEME adds to the archive.
                            if (this.WriteThemeXML(curFolder + "\\Output\\" + refApp.CurrentTheme.Name + ".xml") == false)
                            {
                                this.CurrentTask = "Compilation failure!";
                                RaisePropertyChanged("CurrentTask");
                                return false;
                            }
                            state++;
                            break;
                        }
                    case CompileStates.CREATE_THEME:
                        {
                            CurrentTask = "Compiling theme (step 2)...";
                            RaisePropertyChanged("CurrentTask");
                            TaskIsIndeterminate = true;
                            RaisePropertyChanged("TaskIsIndeterminate");
                            // The archive is named after the theme, so theme names must be valid
                            // in a file name. The same name is used for the XML entry and for the
                            // deployed copy.
                            // The using declaration also closes the archive, and its file, when
                            // adding a file throws.
                            using var zipResult = new ZipOutputStream(File.Create(curFolder + "\\Output\\" + refApp.CurrentTheme.Name + ".core3_theme"));
                            // Level 3 on SharpZipLib's 0 to 9 scale trades some compression for
                            // speed.
                            zipResult.SetLevel(3);
                            int addFailCount = 0;
                            // Each required file (the XML and both SWFs) adds 1 to addFailCount
                            // when AddFileToZip finds it missing; for example, a missing image SWF
                            // gives a count of 1.
                            addFailCount += AddFileToZip(zipResult, (curFolder + "\\Output\\"), (refApp.CurrentTheme.Name + ".xml")) ? 0 : 1;
                            addFailCount += AddFileToZip(zipResult, (curFolder + "\\Output\\"), (refApp.CurrentTheme.GetFontLibrarySWF())) ? 0 : 1;
                            addFailCount += AddFileToZip(zipResult, (curFolder + "\\Output\\"), (refApp.CurrentTheme.GetImageLibrarySWF())) ? 0 : 1;

                            // The preview image's result is not counted, so a theme without a
                            // preview still packs.
                            AddFileToZip(zipResult, (curFolder + "\\Output\\"), ("Theme Preview Image" + System.IO.Path.GetExtension(refApp.CurrentTheme.PreviewImageFilename)));
                            // IsStreamOwner makes Close also close the FileStream from
                            // File.Create, so the archive is complete on disk before the later
                            // steps check for it.
                            zipResult.IsStreamOwner = true;
                            zipResult.Close();
                            // state advances before the failure check, but the failure path below
                            // sets TERMINATE and returns. CLEAN_UP is then skipped and the loose
                            // files remain in Output.
                            state++;

                            // Any missing required file is reported with the Java heap dialog text
                            // below. The archive written above is still left in Output.
                            if (addFailCount > 0)
                            {
                                var header = "Out of Memory Error Occurred";
                                var description = "Theme Creator requires a larger Java working heap to compile this theme.  The instructions below may help to resolve the problem.";
                                var recommendation =
                                "• If you are using a 64-bit machine, ensure you're using the 64-bit version of Java to access the largest available heap setting." +
                                "\n" +
                                "• If you are using a 32-bit machine, Java cannot use a 2Gb heap. Reduce the size of the Java Max Heap (within Theme Creator settings) to a lower value." +
                                "\n" +
                                "• If the above steps do not fix the problem, you can try reducing the size of the theme by removing the number of images and fonts used within the theme.";

                                string[] error = new string[3] { header, description, recommendation };
                                // The extended event is subscribed just before publishing so that
                                // OnCompilationFailedExtendedEventHandler shows the three-part
                                // dialog on the UI thread.
                                CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEventExtended>().Subscribe(this.OnCompilationFailedExtendedEventHandler, ThreadOption.UIThread);
                                CoreDataSingleton.Instance.EventAggregator.GetEvent<CompilationFailedEventExtended>().Publish(error);
                                state = CompileStates.TERMINATE;
                                return false;
                            }
                            break;
                        }
                    case CompileStates.CLEAN_UP:
                        {
                            // Removes the XML, both SWFs and the copied preview image from Output,
                            // leaving only the theme archive. Each delete is guarded because the
                            // preview may not exist.
                            if (File.Exists(curFolder + "\\Output\\" + refApp.CurrentTheme.Name + ".xml"))
                            {
                                File.Delete(curFolder + "\\Output\\" + refApp.CurrentTheme.Name + ".xml");
                            }
                            if (File.Exists(curFolder + "\\Output\\" + refApp.CurrentTheme.GetFontLibrarySWF()))
                            {
                                File.Delete(curFolder + "\\Output\\" + refApp.CurrentTheme.GetFontLibrarySWF());
                            }
                            if (File.Exists(curFolder + "\\Output\\" + refApp.CurrentTheme.GetImageLibrarySWF()))
                            {
                                File.Delete(curFolder + "\\Output\\" + refApp.CurrentTheme.GetImageLibrarySWF());
                            }
                            if (File.Exists(curFolder + "\\Output\\" + "Theme Preview Image" + System.IO.Path.GetExtension(refApp.CurrentTheme.PreviewImageFilename)))
                            {
                                File.Delete(curFolder + "\\Output\\" + "Theme Preview Image" + System.IO.Path.GetExtension(refApp.CurrentTheme.PreviewImageFilename));
                            }
                            state++;
                            break;
                        }
                    case CompileStates.DEPLOY_THEME:
                        {
                            CurrentTask = "Deploying theme...";
                            RaisePropertyChanged("CurrentTask");
                            TaskIsIndeterminate = false;
                            RaisePropertyChanged("TaskIsIndeterminate");
                            // Deployment happens only if the archive exists. The theme folder is
                            // read from a value under a LocalMachine key in the 32-bit registry
                            // view. A missing key or value skips the copy without any error, and
                            // the compile still succeeds.
                            if (File.Exists(curFolder + "\\Output\\" + refApp.CurrentTheme.Name + ".core3_theme"))
                            {
                                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Crestron Electronics Inc.\Crestron Core 3 UI Controls", false))
                                {
                                    var themeLib = baseKey != null ? (string)baseKey.GetValue("UserThemes Path") : null;
                                    if (themeLib != null)
                                    {
                                        // The folder is created on demand, and an existing theme
                                        // archive of the same name is overwritten.
                                        if (!Directory.Exists(themeLib))
                                        {
                                            Directory.CreateDirectory(themeLib);
                                        }
                                        System.IO.File.Copy(curFolder + "\\Output\\" + refApp.CurrentTheme.Name + ".core3_theme", themeLib + "\\" + refApp.CurrentTheme.Name + ".core3_theme", true);
                                    }
                                }
                            }
                            state++;
                            break;
                        }
                    case CompileStates.COMPLETE:
                        {
                            CurrentTask = "Complete!";
                            RaisePropertyChanged("CurrentTask");
                            // TaskProgress was reset to 0 at the top of this iteration, so both
                            // bars are set to 100 here to show the finished state.
                            OverallProgress = 100;
                            RaisePropertyChanged("OverallProgress");
                            TaskProgress = 100;
                            RaisePropertyChanged("TaskProgress");
                            state = CompileStates.TERMINATE;
                            break;
                        }
                    // Every step from START to COMPLETE has a case, so this exception is reached
                    // only by a state outside those values.
                    default:
                        state = CompileStates.TERMINATE;
                        throw new NotSupportedException("Theme compile state machine failure");
                }
            }
            return true;
        }
        #endregion
    }
}
