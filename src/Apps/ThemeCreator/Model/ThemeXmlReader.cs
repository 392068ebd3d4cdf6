/*
 * Builds a Theme object from a theme XML file, using one forward-only XmlReader that is held in a
 * field and shared by a family of recursive-descent parse methods, one per element kind. Each
 * parse method starts with the reader on its own element and reads until its matching closing tag.
 * It leaves the reader on that tag, so the caller's loop carries on with the next sibling;
 * ReadValue keeps the same positioning for single values. Element names are compared after
 * lower-casing, while attribute names are matched exactly. In most sections an unknown element or
 * a bad value throws, and ReadTheme catches that to warn and return an empty Theme.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;
using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.Model
{
  /// <summary>
  /// One instance keeps the reader, the theme being built and the caller's objects in fields, so a
  /// ReadTheme call must finish before another starts on the same instance.
  /// </summary>
  public class ThemeXmlReader
  {

    /// <summary>
    /// The single reader that every parse method advances; each method relies on the one before
    /// having left it either on this method's element or on the closing tag of a finished child.
    /// </summary>
    private XmlReader rdr;
    /// <summary>
    /// The theme under construction; parse methods that need values beyond their own argument, such
    /// as the image id prefix or the font and image paths, read and write this field directly.
    /// </summary>
    private Theme theme = new Theme();

    /// <summary>
    /// Caller's list that ParseStateEntity appends image references to; it may be null, in which
    /// case the references are built and dropped.
    /// </summary>
    private List<ImportImageClass> imgClassList;
    /// <summary>
    /// Caller's font info, filled by the font-info reader when a fontinfo element appears under
    /// Theme, and used afterwards to normalise the theme's fonts.
    /// </summary>
    CrestronThemeFontInfo _fontInfo;

    /// <summary>
    /// Parses the file into the theme field and returns it; fonts are normalised in every case,
    /// including after a failure.
    /// </summary>
    public Theme ReadTheme(string filename, CrestronThemeFontInfo fontInfo, List<ImportImageClass> list)
    {
      _fontInfo = fontInfo;
      imgClassList = list;
      try
      {
        // The outer loop scans the whole document and parses each element named exactly Theme
        // (this check is case-sensitive, unlike the lower-cased names inside), so several Theme
        // elements would all be merged into the same theme.
        rdr = XmlReader.Create(filename);        
        while (rdr.Read())
        {
          if (rdr.NodeType == XmlNodeType.Element && rdr.Name == "Theme")
          {
            ParseThemeEntity(theme);
          }
        }
      }
      catch (Exception e)
      {
        // Any exception ends the import here, whether from an unhandled element, a bad number or
        // enum name, malformed XML or a missing file; the partly built theme is dropped for a
        // fresh empty one.
        System.Windows.MessageBox.Show("Failed reading Smart Graphics theme:\n\n" + e.Message, "Theme Import Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        theme = new Theme();
      }
      finally
      {
        // Runs on success and failure alike so the file is released.
        if (rdr != null)
          rdr.Close();
      }

      // Runs after the catch too, so even an empty theme is normalised against the font info,
      // which may already be partly filled when a failure happened.
      theme.NormaliseFonts(_fontInfo);

      return theme;
    }
     

    /// <summary>
    /// Parses the children of a Theme element into the given theme and returns true at its closing
    /// tag. The flag b only ever takes the results of child parsers, and a false from any of them
    /// stops the loop and is returned.
    /// </summary>
    private bool ParseThemeEntity(Theme theme)
    {
      bool b = true;

      // An empty <Theme/> has no closing tag, so without this check the loop would read past it
      // into later content; every parse method below starts with the same check for the same
      // reason.
      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            // Names are lower-cased first, so ThemeId and THEMEID both match. Values go through
            // ReadValue with XML Schema types, so IsSwitchable accepts only true, false, 1 or 0 in
            // lower case, and Version must be an unsigned integer; anything else throws.
            if (rdr.Name.ToLower() == "themeid")
              theme.ThemeId = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "name")
              theme.Name = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "description")
              theme.Description = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "themegroup")
            {
              // Example: a ThemeGroup of Modern is stored as Imported Theme: Modern.
              theme.ThemeGroup = "Imported Theme: " + (string)ReadValue(typeof(string));
            }
            else if (rdr.Name.ToLower() == "isswitchable")
              theme.IsSwitchable = (bool)ReadValue(typeof(bool));
            else if (rdr.Name.ToLower() == "version")
              theme.Version = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "createdbyapp")
              theme.Metadata.OriginalSourceApp = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "createdbyappversion")
              theme.Metadata.OriginalSourceAppVersion = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "savedbyapp")
              theme.Metadata.LastSavedByApp = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "savedbyappversion")
              theme.Metadata.LastSavedByAppVersion = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "designstudioversion")
              theme.DesignStudioVersion = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "themeeditorversion")
              theme.ThemeEditorVersion = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "compiledate")
              theme.CompileDate = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "previewimage")
              theme.PreviewImageFilename = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "fonts")
              b = ParseFontsEntity();
            else if (rdr.Name.ToLower() == "imageidprefix")
              theme.ImageIdPrefix = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "images")
              b = ParseImagesEntity(theme.Images);
            else if (rdr.Name.ToLower() == "categorylist")
              b = ParseCategoryListEntity(null, "categorylist");
            else if (rdr.Name.ToLower() == "defaultstyles")
            {
              // The default styles block is skipped as a whole and its content is never read.
              ParseAndDiscardEntity("defaultstyles");
            }
            else if (rdr.Name.ToLower() == "controlstyles")
              b = ParseControlStylesCollection(theme.Controls);
            else if (rdr.Name.ToLower() == "styles")
              b = ParseStylesEntity(theme.Styles);
            else if (rdr.Name.ToLower() == "stylesbycategory")
              b = ParseStylesByCategoryEntity();
            else if (rdr.Name.ToLower() == "fontinfo")
              CrestronThemeFontInfoSerialisation.ReadFontInfo(rdr, _fontInfo);
            else
              throw new Exception("XML Theme - Unhandled entity:" + rdr.Name);
            break;
          // Text directly inside Theme, such as whitespace between children, is ignored.
          case XmlNodeType.Text:
            break;
          // Closing tags of nested elements never reach this check, because each child parser, and
          // ReadValue, leaves the reader on the child's own closing tag, which the next Read steps
          // over.
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "theme")
              return true;
            break;
          default:
            break;
        }


      }

      // Reached when the loop stops without meeting the Theme closing tag.
      return b;

    }

    /// <summary>
    /// Reads a value element's content as ReadElementContentAs does, but leaves the reader on the
    /// element's closing tag (or on the element itself when it is empty), where the loops below
    /// read on from. ReadElementContentAs would move onto the next node, and the loop's Read would
    /// then skip it when no whitespace came between.
    /// </summary>
    private object ReadValue(Type type)
    {
      using (XmlReader value = rdr.ReadSubtree())
      {
        value.Read();
        return value.ReadElementContentAs(type, null);
      }
    }

    /// <summary>
    /// Reads past everything inside the current element up to the first closing tag whose name
    /// equals closingTag, ignoring case, and discards all content.
    /// </summary>
    private void ParseAndDiscardEntity(string closingTag)
    {
      if (rdr.IsEmptyElement)
        return;

      while (rdr.Read())
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == closingTag.ToLower())
              return;
            break;
          default:
            break;
        }
      }

    }






    /// <summary>
    /// Reads the fonts section, where library is the only child allowed; any other element throws.
    /// </summary>
    private bool ParseFontsEntity()
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "library")
              ParseFontsLibraryEntity();
            else
              throw new Exception("XML Fonts - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "fonts")
              return true;
            break;
          default:
            break;
        }
      }
      return b;
    }

    /// <summary>
    /// Reads one font library: its path is stored on the theme, where a later library's path
    /// replaces an earlier one, and its font classes are skipped.
    /// </summary>
    private bool ParseFontsLibraryEntity()
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "path")
              theme.ImportFontSWF = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "fontclasses")
              ParseFontsLibraryFontClassesEntity();
            else
              throw new Exception("XML Font Library - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "library")
              return true;
            break;
          default:
            break;
        }
      }
      return b;
    }


    /// <summary>
    /// Skips the whole fontclasses content; nested elements are passed over without being read.
    /// </summary>
    private bool ParseFontsLibraryFontClassesEntity()
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "fontclasses")
              return true;
            break;
          default:
            break;
        }
      }
      return b;
    }


    /// <summary>
    /// Adds one ThemeImage per image child, in document order, with its Type attribute (null when
    /// absent); the image is added to the list before its content is parsed.
    /// </summary>
    private bool ParseImagesEntity(List<ThemeImage> themeImages)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "image")
            {
              ThemeImage themeImagesImage = new ThemeImage();
              themeImagesImage.TypeAttribute = rdr.GetAttribute("Type");
              themeImages.Add(themeImagesImage);
              b = ParseImagesImageEntity(themeImagesImage);
            }
            else
              throw new Exception("XML Images - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "images")
              return true;
            break;
          default:
            break;
        }
      }
      return b;
    }

    /// <summary>
    /// The only child allowed is path, and its value goes to the theme rather than to this image,
    /// so with several images the last path read is the one kept.
    /// </summary>
    private bool ParseImagesImageEntity(ThemeImage themeImagesImage)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "path")
              theme.ImportImageSWF = (string)ReadValue(typeof(string));
            else
              throw new Exception("XML Image - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "image")
              return true;
            break;
          default:
            break;
        }
      }
      return b;
    }


    /// <summary>
    /// Skips a category list up to the named closing tag; nothing is added to categories.
    /// </summary>
    private bool ParseCategoryListEntity(List<ThemeCategory> categories, string closingTag)
    {
      bool b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == closingTag.ToLower())
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }

    /// <summary>
    /// Every child element is taken as a category, whatever its name, and that name is handed to
    /// ParseCategoryStyleCollection so it can stop at the matching closing tag.
    /// </summary>
    private bool ParseStylesByCategoryEntity()
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            b = ParseCategoryStyleCollection(rdr.Name);
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "stylesbycategory")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }
    

    /// <summary>
    /// The style ids are read and discarded; they are still converted, so a value that is not an
    /// unsigned integer throws and fails the whole import.
    /// </summary>
    private bool ParseCategoryStyleCollection(string catName)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "styleid")
              _ = (uint)ReadValue(typeof(uint));
            else
              throw new Exception("XML StylesByCategory - Unknown Element: " + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == catName.ToLower())
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }


    /// <summary>
    /// Attribute names here are case-sensitive (name in lower case, Type and Category capitalised),
    /// unlike the lower-cased element names; a missing attribute gives null.
    /// </summary>
    private bool ParseControlStylesCollection(List<ThemeControl> controls)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "control")
            {
              ThemeControl control = new ThemeControl();
              control.NameAttribute = rdr.GetAttribute("name");
              control.TypeAttribute = rdr.GetAttribute("Type");
              control.CategoryAttribute = rdr.GetAttribute("Category");
              controls.Add(control);
              b = ParseControlEntity(control);
            }
            else
              throw new Exception("XML Control Styles - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "controlstyles")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }

    /// <summary>
    /// Every child element of a control, whatever its name, becomes a ThemeControlStyle built from
    /// that element name and its title attribute, and is added before its content is parsed.
    /// </summary>
    private bool ParseControlEntity(ThemeControl control)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            ThemeControlStyle style = new ThemeControlStyle(rdr.Name);
            style.TitleAttribute = rdr.GetAttribute("title");
        
            control.ControlStyles.Add(style);
            b = ParseControlStyleEntity(style);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "control")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }


    /// <summary>
    /// styleid may repeat, each one adding an id, while defaultid sets a single value that a later
    /// defaultid overwrites.
    /// </summary>
    private bool ParseControlStyleEntity(ThemeControlStyle style)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "styleid")
              style.AddStyleByID((uint)ReadValue(typeof(uint)));
            else if (rdr.Name.ToLower() == "defaultid")
              style.DefaultStyleID = (uint)ReadValue(typeof(uint));
            else
              throw new Exception("XML Control Style Ref - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            // The closing tag is matched against style.StyleEntity, so that property must hold the
            // element name passed to the constructor for this loop to stop at the end of the
            // style.
            if (rdr.Name.ToLower() == style.StyleEntity.ToLower())
              return true;
            break;
          default:
            break;
        }
      }
      return b;
    }




    private bool ParseStylesEntity(List<ThemeStyle> styles)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "style")
            {
              ThemeStyle style = new ThemeStyle();
              // uid goes through Convert.ToUInt16: a missing attribute gives null and therefore 0,
              // while a non-number throws FormatException and a value such as 70000 throws
              // OverflowException, which fails the import.
              style.UIDAttribute = Convert.ToUInt16(rdr.GetAttribute("uid"));
              style.NameAttribute = rdr.GetAttribute("Name");
              style.GUIDAttribute = rdr.GetAttribute("guid");
              styles.Add(style);
              b = ParseThemeStyleEntity(style);
            }
            else
              throw new Exception("XML Styles - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "styles")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }


    /// <summary>
    /// Parses one style: categories are skipped, and the fill type, states, font and scaling
    /// constraint each go to their own parser.
    /// </summary>
    private bool ParseThemeStyleEntity(ThemeStyle style)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "categories")
              b = ParseStyleCategoriesEntity(null, style.UIDAttribute);
            else if (rdr.Name.ToLower() == "filltype")
              b = ParseFillTypeEntity(style);
            else if (rdr.Name.ToLower() == "states")
              b = ParseStatesCollection(style);
            else if (rdr.Name.ToLower() == "font")
            {
              // A new font object replaces any earlier one before this element's children are read
              // into it.
              style.Font = new ThemeFontStyle(true);
              style.Font.TypeAttribute = rdr.GetAttribute("Type");
              b = ParseFontEntity(style.Font);
            }
            else if (rdr.Name.ToLower() == "scalingconstraint")
            {
              style.ScalingConstraint = new ThemeStyleScaling();
              b = ParseScalingEntity(style.ScalingConstraint);
            }
            else
              throw new Exception("XML Style - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "style")
            {
              // States' fonts are completed only once the whole style has been read, so the style
              // font is final whichever order the font and states elements appear in.
              if (style.States != null)
                foreach (var state in style.States)
                  state.Font.CompleteFromTemplate(style.Font);
              return true;
            }
            break;
          default:
            break;
        }
      }

      return b;
    }

    /// <summary>
    /// Skips the categories content up to its closing tag; neither argument is used.
    /// </summary>
    private bool ParseStyleCategoriesEntity(List<ThemeCategory> categories, uint styleID)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read() && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "categories")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }



    private bool ParseStatesCollection(ThemeStyle style)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "state")
            {
              ThemeStyleState state = new ThemeStyleState();
              // Same uid rule as for styles: a missing attribute gives 0, and a non-number or a
              // value above 65535 throws.
              state.UIDAttribute = Convert.ToUInt16(rdr.GetAttribute("uid"));
              state.NameAttribute = rdr.GetAttribute("Name");
              state.GUIDAttribute = rdr.GetAttribute("guid");
              style.States.Add(state);
              b = ParseStateEntity(state, style);
            }
            else
              throw new Exception("XML States - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "states")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }

    private bool ParseStateEntity(ThemeStyleState state, ThemeStyle parent)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "imageid")
            {
              // Each imageid adds a reference back to this state, with a class name made of the
              // theme prefix plus the value, e.g. prefix btn_ and value Ok give btn_Ok. The prefix
              // is taken from the theme as it stands now, so an ImageIdPrefix element placed after
              // the styles doesn't affect these names.
              ImportImageClass refImageID = new ImportImageClass();
              refImageID.refState = state;

              // Add Theme's 'Image ID Prefix'  
              refImageID.className = theme.ImageIdPrefix + (string)ReadValue(typeof(string));
              if (imgClassList != null)
                imgClassList.Add(refImageID);
            }
            else if (rdr.Name.ToLower() == "font")
            {
              // The state font is built from the style font as it stands at this point and then
              // overwritten by the state's own children; it is completed again from the style font
              // when the style closes.
              state.Font = new ThemeFontStyle(parent.Font, theme, false);
              b = ParseFontEntity(state.Font);
            }
            else
              throw new Exception("XML State - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "state")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }

    /// <summary>
    /// Booleans here use bool.Parse, which ignores case, so True is accepted but 1 throws, the
    /// reverse of IsSwitchable on the theme. Enum values use Enum.Parse, which is case-sensitive
    /// and also accepts numeric strings.
    /// </summary>
    private bool ParseFontEntity(ThemeFontStyle font)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "name")
              font.Name = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "isbold")
              font.IsBold = bool.Parse((string)ReadValue(typeof(string)));
            else if (rdr.Name.ToLower() == "isitalic")
              font.IsItalic = bool.Parse((string)ReadValue(typeof(string)));
            else if (rdr.Name.ToLower() == "size")
              font.Size = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "color")
              font.Colour = (string)ReadValue(typeof(string));
            else if (rdr.Name.ToLower() == "horizontalalign")
              font.HorizontalAlign = (ThemeFontStyle.HorzAlign)Enum.Parse(typeof(ThemeFontStyle.HorzAlign), (string)ReadValue(typeof(string)));
            else if (rdr.Name.ToLower() == "verticalalign")
              font.VerticalAlign = (ThemeFontStyle.VertAlign)Enum.Parse(typeof(ThemeFontStyle.VertAlign), (string)ReadValue(typeof(string)));
            else if (rdr.Name.ToLower() == "antialiasing")
              font.AntiAliasing = (ThemeFontStyle.AntiAlias)Enum.Parse(typeof(ThemeFontStyle.AntiAlias), (string)ReadValue(typeof(string)));
            else if (rdr.Name.ToLower() == "orientation")
              font.Orientation = (ThemeFontStyle.Orient)Enum.Parse(typeof(ThemeFontStyle.Orient), (string)ReadValue(typeof(string)));
            else if (rdr.Name.ToLower() == "rotation")
              font.Rotation = (int)ReadValue(typeof(int));
            else if (rdr.Name.ToLower() == "isunderline")
              font.IsUnderline = bool.Parse((string)ReadValue(typeof(string)));
            else
              throw new Exception("XML Font - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "font")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }


    /// <summary>
    /// Each fill child replaces style.FillType, so the last one counts; none, center and tile are
    /// all stored as plain stretch. Apart from nineslice, the content of a fill element is not
    /// read, so any child element inside one reaches this loop and throws as unhandled.
    /// </summary>
    private bool ParseFillTypeEntity(ThemeStyle style)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "stretchaspect")
              style.FillType = new ThemeStyleFillTypeStretchAspect();
            else if (rdr.Name.ToLower() == "nineslice")
            {
              style.FillType = new ThemeStyleFillTypeNineSlice();
              b = ParseFillTypeNineSliceEntity((ThemeStyleFillTypeNineSlice)style.FillType);
            }
            else if (rdr.Name.ToLower() == "stretch")
              style.FillType = new ThemeStyleFillTypeStretch();
            else if (rdr.Name.ToLower() == "none")
              style.FillType = new ThemeStyleFillTypeStretch();
            else if (rdr.Name.ToLower() == "center")
              style.FillType = new ThemeStyleFillTypeStretch();
            else if (rdr.Name.ToLower() == "tile")
              style.FillType = new ThemeStyleFillTypeStretch();
            else
              throw new Exception("XML FillType - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "filltype")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }

    /// <summary>
    /// Reads the four slice values as unsigned integers; a repeated one overwrites the earlier
    /// value, and any other child throws.
    /// </summary>
    private bool ParseFillTypeNineSliceEntity(ThemeStyleFillTypeNineSlice fillType)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "x1")
              fillType.x1 = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "x2")
              fillType.x2 = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "y1")
              fillType.y1 = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "y2")
              fillType.y2 = (uint)ReadValue(typeof(uint));

            else
              throw new Exception("XML FillType Nine Slice - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "nineslice")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }


    /// <summary>
    /// Reads default and maximum width and height as unsigned integers; any other child throws.
    /// </summary>
    private bool ParseScalingEntity(ThemeStyleScaling scaling)
    {
      var b = true;

      if (rdr.IsEmptyElement)
        return true;

      while (rdr.Read()  && b == true)
      {
        switch (rdr.NodeType)
        {
          case XmlNodeType.Element:
            if (rdr.Name.ToLower() == "defaultheight")
              scaling.DefaultHeight = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "defaultwidth")
              scaling.DefaultWidth = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "maxheight")
              scaling.MaxHeight = (uint)ReadValue(typeof(uint));
            else if (rdr.Name.ToLower() == "maxwidth")
              scaling.MaxWidth = (uint)ReadValue(typeof(uint));

            else
              throw new Exception("XML Scaling Constraint - Unhandled entity:" + rdr.Name);
            break;
          case XmlNodeType.Text:
            break;
          case XmlNodeType.EndElement:
            if (rdr.Name.ToLower() == "scalingconstraint")
              return true;
            break;
          default:
            break;
        }
      }

      return b;
    }

  }

}
