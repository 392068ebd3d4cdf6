/*
 * Holds one named state of a theme style, with its own image file and font, serialised as a State
 * element. Its font starts with nothing set, or as a copy of the parent style's font.
 * NormaliseFont and the Change methods then edit that font in place. Most Change methods publish
 * RefreshStateDocumentEvent through the shared event aggregator, with this state as payload. Each
 * returns true on success, or false with a message in msg.
 */
namespace Zenvatix.Apps.ThemeCreator.Model
{
    using System;
    using System.Xml.Serialization;
    using Events;
    using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;

    [XmlType(TypeName = "State")]
    [Serializable]
    public class ThemeStyleState
    {
        [XmlAttribute("uid")]
        public uint UIDAttribute;

        [XmlAttribute("Name")]
        public string NameAttribute;

        /// <summary>
        /// Each instance gets a new GUID, which deserialisation overwrites when the XML holds the
        /// attribute; Clone copies it, so a clone keeps the original's guid.
        /// </summary>
        [XmlAttribute("guid")]
        public string GUIDAttribute = Guid.NewGuid().ToString();

        public string ImageFilename;

        /// <summary>
        /// Starts with every setting unset, so CompleteFromTemplate can later supply them.
        /// </summary>
        public ThemeFontStyle Font = new ThemeFontStyle(false);

        public ThemeStyleState()
        {
        }

        public ThemeStyleState(ThemeStyle parentStyle) : this()
        {
            // Because Clone resolves unset values, every setting of this state's font is set, and
            // later changes to the style's font are not seen. parentStyle must not be null.
            Font = parentStyle.Font.Clone();
        }

        public void NormaliseFont(CrestronThemeFontInfo fontInfo)
        {
            // When no normalised style is found for the current name, the font is left as it is.
            CrestronThemeFontStyle fontStyle = fontInfo.GetNormalisedStyle(Font.Name);

            if (fontStyle != null)
            {
                Font.Normalise(fontStyle);
            }
        }

        public ThemeStyleState Clone()
        {
            // The fresh state already has its own GUID and a blank font. Both are overwritten,
            // except that a null Font leaves the blank one in place.
            ThemeStyleState ret = new ThemeStyleState();

            {
                ret.UIDAttribute = UIDAttribute;
                ret.NameAttribute = NameAttribute;
                ret.GUIDAttribute = GUIDAttribute;
                ret.ImageFilename = ImageFilename;

                if (Font != null)
                {
                    ret.Font = Font.Clone();
                }
            }

            return ret;
        }

        public bool ChangeName(string name, ref string msg)
        {
            // A whitespace-only name is rejected, but an accepted name is stored untrimmed.
            if (string.IsNullOrEmpty(name.Trim()))
            {
                msg = "The new name cannot be empty!";
                return false;
            }

            NameAttribute = name;

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontFamily(string family, ref string msg)
        {
            // make sure family is installed on machine CoreDataSingleton.Instance.InstalledFonts.FamilyList.

            if (!CoreDataSingleton.Instance.InstalledFonts.FamilyList.Contains(family))
            {
                // On rejection the font is unchanged and no event is published.
                msg = $"The font family is not valid on this machine\nYou must install a font in order to use it in Theme Creator";
                return false;
            }

            Font.Name = family;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontSize(int val, ref string msg)
        {
            // No range check is made; the value is cast to uint, the method always returns true,
            // and msg is left untouched.
            Font.Size = (uint)val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontColour(string colour, ref string msg)
        {
            // The colour is stored as given, with no format check.
            Font.Colour = colour;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontBold(bool val, ref string msg)
        {
            Font.IsBold = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontItalic(bool val, ref string msg)
        {
            Font.IsItalic = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontUnderline(bool val, ref string msg)
        {
            Font.IsUnderline = val;
            // do not need to refresh because state preview does not display underline

            return true;
        }

        public bool ChangeFontAntiAliasing(ThemeFontStyle.AntiAlias val, ref string msg)
        {
            Font.AntiAliasing = val;
            // do not need to refresh because state preview does not display anti-aliasing

            return true;
        }

        public bool ChangeFontHorizontalAlignment(ThemeFontStyle.HorzAlign val, ref string msg)
        {
            Font.HorizontalAlign = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }

        public bool ChangeFontVerticalAlignment(ThemeFontStyle.VertAlign val, ref string msg)
        {
            Font.VerticalAlign = val;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Publish(this);

            return true;
        }
    }
}
