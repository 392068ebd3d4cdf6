/*
 * Connects a property grid to one state of a theme style. Getters read straight from the state and
 * its font. Each setter passes the new value to a matching Change method on the state. That method
 * returns whether the change was accepted and can fill an error message, which is shown in a modal
 * dialog when it returns false. Every setter then raises PropertyChanged for its own property,
 * whether or not the change was accepted, so the grid reads the getter again and shows the value
 * the state really holds. The parent style supplies the style name, the ID and the one-based
 * position of the state.
 */
using System;
using System.Collections.Generic;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.Model;
using System.Windows;

namespace Zenvatix.Apps.ThemeCreator.ViewModels.PropertyGrid
{
    /// <summary>
    /// Property grid view model class for theme font attributes
    /// </summary>
    public class PropertyStateViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// Style that owns the edited state. StyleName, ID and Index read it without a null check,
        /// so it must be non-null before any of them is read.
        /// </summary>
        private ThemeStyle _parentStyleRef = null;

        /// <summary>
        /// State being shown and edited. Most members check it and its font for null and fall back
        /// to a placeholder or default value; ImageFilename does not check.
        /// </summary>
        private ThemeStyleState _stateRef = null;

        /// <summary>
        /// Get the name of the font style
        /// </summary>
        /// <returns>Getter</returns>
        public String StyleName
        {
            get
            {
                return _parentStyleRef.NameAttribute;
            }
        }

        /// <summary>
        /// Style type ID
        /// </summary>
        public UInt32 ID
        {
            get
            {
                return _parentStyleRef.UIDAttribute;
            }
        }


        /// <summary>
        /// State name
        /// </summary>
        public String Name
        {
            get
            {
                if( _stateRef != null )
                {
                    return _stateRef.NameAttribute;
                }
                return "Bad StateRef!";
            }
            set
            {
                // Passed by ref to ChangeName, which can write the reason for a refused name into
                // it; that text becomes the detail line of the dialog.
                String errorMsg = "";
                if( _stateRef != null )
                {

                    // On a refusal the stored name is left to ChangeName; this setter only reports
                    // the message and never assigns the name itself.
                    if( _stateRef.ChangeName( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Invalid State Name", "The state name entered cannot be used", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                // Raised even after a refusal or when there is no state, so a grid cell that
                // pushed rejected text reads the getter again and shows the name still stored.
                RaisePropertyChanged( "Name" );
            }
        }

        /// <summary>
        /// The index of this state - relative to the parent ControlStyle
        /// </summary>
        /// <returns></returns>
        public int Index
        {
            get
            {
                // Counting starts at 1, so the first state in the parent's list reports 1. For
                // example, a state that is the third entry of States returns 3 on the third pass
                // of the loop.
                int cnt = 1;
                foreach( ThemeStyleState state in _parentStyleRef.States )
                {
                    // The comparison is against this exact state object, so the result is its
                    // position in the parent's list and not a value stored on the state.
                    if( state == _stateRef )
                    {
                        return cnt;
                    }
                    ++cnt;
                }
                // Reached only when the loop finds no matching entry; -1 marks a state that is not
                // in its parent's list.
                return -1;
            }
        }

        /// <summary>
        /// Attribute for file name (image)
        /// Read Only
        /// </summary>
        /// <returns></returns>
        public String ImageFilename
        {
            get
            {
                // The only state getter with no null check, so it needs a state reference to be
                // set.
                return _stateRef.ImageFilename;
            }
        }


        /// <summary>
        /// List of font families installed
        /// </summary>
        public List<String> FontFamilies
        {
            get
            {
                // Returns the list held by the shared singleton as it is, so the grid offers
                // whatever families that list contains.
                return CoreDataSingleton.Instance.InstalledFonts.FamilyList;
            }
        }


        /// <summary>
        /// State's font family
        /// </summary>
        public String SelectedFont
        {
            get
            {
                // Both the state and its font must exist; otherwise marker text is shown in place
                // of a family name.
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    return _stateRef.Font.Name;
                }
                return "Bad Font Ref!";
            }
            set
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    // The same pattern is used by every font setter below: call the state's Change
                    // method, and on false show the message it filled. When the state or font is
                    // missing, the change is skipped without any message.
                    if( _stateRef.ChangeFontFamily( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "SelectedFont" );
            }
        }

        /// <summary>
        /// State's font size
        /// </summary>
        public int FontSize
        {
            get
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    // The stored size is cast to int for the grid. The setter hands the int back
                    // to ChangeFontSize, which decides whether it is accepted. A missing state or
                    // font shows 0.
                    return ( int )_stateRef.Font.Size;
                }
                return 0;
            }
            set
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontSize( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "FontSize" );
            }
        }

        /// <summary>
        /// State's hex colour
        /// </summary>
        public String HexColour
        {
            get
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    // Returned as stored, with no reformatting. The setter passes the grid's text
                    // to ChangeFontColour unchanged, and that method decides whether the format is
                    // accepted.
                    return _stateRef.Font.Colour;
                }
                // Fixed fallback shown when there is no state or font.
                return "80FF0000";
            }
            set
            {
             if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontColour( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "HexColour" );
            }
        }

        /// <summary>
        /// State's font bold attribute
        /// </summary>
        public bool IsBold
        {
            get
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    // A missing state or font reads as false here and in the italic and underline
                    // getters, so it looks the same as a real false value.
                    return _stateRef.Font.IsBold;
                }
                return false;
            }
            set
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontBold( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "IsBold" );
            }
        }

        /// <summary>
        /// State's font italic attribute
        /// </summary>
        public bool IsItalic
        {
            get
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    return _stateRef.Font.IsItalic;
                }
                return false;
            }
            set
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontItalic( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "IsItalic" );
            }
        }

        /// <summary>
        /// State's font underline attribute
        /// </summary>
        public bool IsUnderline
        {
            get
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    return _stateRef.Font.IsUnderline;
                }
                return false;
            }
            set
            {
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontUnderline( value, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "IsUnderline" );
            }
        }

        /// <summary>
        /// State's font anti-aliasing attribute
        /// </summary>
        public String AntiAliasing
        {
            get
            {
                if( (_stateRef != null) && (_stateRef.Font != null) )
                {
                    // ToString gives the enum member name, which the setter parses back, so a
                    // value read from here can be written back unchanged.
                    return _stateRef.Font.AntiAliasing.ToString();
                }
                return "Error";
            }
            set
            {
                // Parsing runs before the null check and ignores case, so any capitalisation of a
                // member name is accepted. Text that names no member makes Enum.Parse throw
                // ArgumentException, and the line runs even when there is no state. In that case
                // no change is made and PropertyChanged is not raised.
                ThemeFontStyle.AntiAlias antiAlias = ( ThemeFontStyle.AntiAlias )Enum.Parse( typeof( ThemeFontStyle.AntiAlias ), value, true );
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontAntiAliasing( antiAlias, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "AntiAliasing" );
            }
        }

        /// <summary>
        /// State's horizontal alignment
        /// </summary>
        public String HorizontalAlignment
        {
            get
            {
                if( (_stateRef != null) && (_stateRef.Font != null) )
                {
                    // Shown as the member name, in the same form the setter parses back.
                    return _stateRef.Font.HorizontalAlign.ToString();
                }
                return "Error";
            }
            set
            {
                // Parsed the same way as anti-aliasing, ignoring case and before the null check;
                // unknown text throws before anything is changed.
                ThemeFontStyle.HorzAlign align = ( ThemeFontStyle.HorzAlign )Enum.Parse( typeof( ThemeFontStyle.HorzAlign ), value, true );
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontHorizontalAlignment( align, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "HorizontalAlignment" );
            }
        }

        /// <summary>
        /// State's vertical alignment
        /// </summary>
        public String VerticalAlignment
        {
            get
            {
                if( (_stateRef != null) && (_stateRef.Font != null) )
                {
                    return _stateRef.Font.VerticalAlign.ToString();
                }
                return "Error";
            }
            set
            {
                // Same parsing as the horizontal setter, but into the vertical alignment enum.
                ThemeFontStyle.VertAlign align = ( ThemeFontStyle.VertAlign )Enum.Parse( typeof( ThemeFontStyle.VertAlign ), value, true );
                if( ( _stateRef != null ) && ( _stateRef.Font != null ) )
                {
                    String errorMsg = "";
                    if( _stateRef.ChangeFontVerticalAlignment( align, ref errorMsg ) == false )
                    {
                        MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                    }
                }
                RaisePropertyChanged( "VerticalAlignment" );
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyStateViewModel( ThemeStyle parent, ThemeStyleState state )
        {
            // Both references are stored as given, with no check or copy. Edits therefore act on
            // the live state, and reads always reflect its current values.
            _parentStyleRef = parent;

            /// Keep reference
            _stateRef = state;
        }
    }
}
