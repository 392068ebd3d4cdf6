/*
 * Binds one ThemeStyle to the property grid, turning each edit into a call on the style's matching
 * Change method, which reports a refusal by returning false and filling a ref error string. Every
 * setter follows one pattern: call the Change method, show a MessageDialog with that string when
 * it returns false, then raise PropertyChanged for the property either way, so the grid rereads
 * whatever the style now holds. Name and ID edits that succeed are also passed to the
 * ApplicationViewModel kept in the application properties, and nine-slice margin edits publish a
 * RefreshStyleDocumentEvent. The margin values are raised again when the scaling mode changes and
 * when a RefreshNineSliceEvent arrives for this style or for no style.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.Model;
using System.Windows;

namespace Zenvatix.Apps.ThemeCreator.ViewModels.PropertyGrid
{
    /// <summary>
    /// Property grid view model class for theme style attributes
    /// </summary>
    public class PropertyStyleViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// The style being edited, set once by the constructor; every getter and setter
        /// dereferences it, so the view model must not be built with a null style.
        /// </summary>
        private ThemeStyle _styleRef = null;

        /// <summary>
        /// Style name
        /// </summary>
        public String Name
        {
            get
            {
                return _styleRef.NameAttribute;
            }
            set
            {
                String errorMsg = "";
                // ChangeName decides whether the name can be used; when it returns false, errorMsg
                // holds the text passed as the dialog's detail below.
                if( _styleRef.ChangeName( value, ref errorMsg ) == false )
                {
                    // On this path nothing is passed to ApplicationViewModel, so the other views
                    // keep the name they already show.
                    MessageDialog.Show( "Invalid Style Name", "The style name entered cannot be used", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                else
                {
                    // The controls tree and the document tab show the name too.
                    ApplicationViewModel avm = ( ApplicationViewModel )Application.Current.Properties["TheApp"];
                    // Runs only after ChangeName has accepted the value; the cast above expects an
                    // ApplicationViewModel to have been stored under "TheApp" before the grid can
                    // edit a style.
                    avm.UpdateStyleName( _styleRef, value );
                }
                // Raised on both paths, so after a refusal the editor drops the typed text and
                // shows the name read back from the style.
                RaisePropertyChanged( "Name" );
            }
        }

        /// <summary>
        /// Style type ID
        /// </summary>
        public int ID
        {
            get
            {
                // The style keeps the id as an unsigned value; it is cast to int because the grid
                // edits an int, and the setter casts back to UInt32 for UpdateStyleId.
                return ( int )_styleRef.UIDAttribute;
            }
            set
            {
                String errorMsg = "";
                // Any check of the entered id is left to ChangeID; UpdateStyleId is called only
                // when it returns true.
                if( _styleRef.ChangeID( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Invalid Style Id", "The style id entered cannot be used", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                else
                {
                    // ChangeID has already moved the control references, so this only refreshes
                    // the views that show the id.
                    ApplicationViewModel avm = ( ApplicationViewModel )Application.Current.Properties["TheApp"];
                    avm.UpdateStyleId( _styleRef, ( UInt32 )value );
                }
                // Raised whether or not ChangeID succeeded, so a refused id is replaced in the
                // editor by the stored one.
                RaisePropertyChanged( "ID" );
            }
        }

        /// <summary>
        /// List of font families installed
        /// </summary>
        public List<String> FontFamilies
        {
            get
            {
                // Supplies the choices offered for SelectedFont; the setter still hands whatever
                // name arrives to ChangeFontFamily to judge.
                return CoreDataSingleton.Instance.InstalledFonts.FamilyList;
            }
        }

        /// <summary>
        /// Style's font family; the font changes below move only the states that still follow the
        /// style
        /// </summary>
        public String SelectedFont
        {
            get
            {
                // Read from the style's own font, so after an edit the grid shows what the style
                // kept rather than what was typed.
                return _styleRef.Font.Name;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeFontFamily( value, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "SelectedFont" );
            }
        }

        /// <summary>
        /// Style's font size
        /// </summary>
        public int FontSize
        {
            get
            {
                return ( int )_styleRef.Font.Size;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeFontSize( value, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "FontSize" );
            }
        }

        /// <summary>
        /// Style's hex colour
        /// </summary>
        public String HexColour
        {
            get
            {
                // The colour string is returned as the font stores it; checking its format is left
                // to ChangeFontColour.
                return _styleRef.Font.Colour;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeFontColour( value, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "HexColour" );
            }
        }

        /// <summary>
        /// Style's font bold attribute
        /// </summary>
        public bool IsBold
        {
            get
            {
                return _styleRef.Font.IsBold;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeFontBold( value, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "IsBold" );
            }
        }

        /// <summary>
        /// Style's font italic attribute
        /// </summary>
        public bool IsItalic
        {
            get
            {
                return _styleRef.Font.IsItalic;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeFontItalic( value, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "IsItalic" );
            }
        }

        /// <summary>
        /// Style's font underline attribute
        /// </summary>
        public bool IsUnderline
        {
            get
            {
                return _styleRef.Font.IsUnderline;
            }
            set
            {
                // The style applies this change but always returns false, so that its message
                // about the setting is shown.
                String errorMsg = "";
                if( _styleRef.ChangeFontUnderline( value, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "IsUnderline" );
            }
        }

        /// <summary>
        /// Style's font anti-aliasing attribute
        /// </summary>
        public String AntiAliasing
        {
            get
            {
                // ToString gives the enum member's name, which the setter's Enum.Parse turns back
                // into the same member, so the grid's text round-trips.
                return _styleRef.Font.AntiAliasing.ToString();
            }
            set
            {
                // As with underline, the change is applied and the message is always shown.
                ThemeFontStyle.AntiAlias antiAlias = ( ThemeFontStyle.AntiAlias )Enum.Parse( typeof( ThemeFontStyle.AntiAlias ), value, true );
                String errorMsg = "";
                // Reached only when the text parsed; the parsed member, not the string, is handed
                // to the style.
                if( _styleRef.ChangeFontAntiAliasing( antiAlias, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "AntiAliasing" );
            }
        }

        /// <summary>
        /// Style's horizontal alignment
        /// </summary>
        public String HorizontalAlignment
        {
            get
            {
                return _styleRef.Font.HorizontalAlign.ToString();
            }
            set
            {
                // Parsing ignores case, so text that differs from a member name only in letter
                // case still matches; text naming no member makes Enum.Parse throw
                // ArgumentException before ChangeFontHorizontalAlignment is called or
                // PropertyChanged is raised.
                ThemeFontStyle.HorzAlign align = ( ThemeFontStyle.HorzAlign )Enum.Parse( typeof( ThemeFontStyle.HorzAlign ), value, true );
                String errorMsg = "";
                if( _styleRef.ChangeFontHorizontalAlignment( align, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "HorizontalAlignment" );
            }
        }

        /// <summary>
        /// Style's vertical alignment
        /// </summary>
        public String VerticalAlignment
        {
            get
            {
                return _styleRef.Font.VerticalAlign.ToString();
            }
            set
            {
                // Same parsing as HorizontalAlignment, against the VertAlign members, with the
                // same exception for unknown text.
                ThemeFontStyle.VertAlign align = ( ThemeFontStyle.VertAlign )Enum.Parse( typeof( ThemeFontStyle.VertAlign ), value, true );
                String errorMsg = "";
                if( _styleRef.ChangeFontVerticalAlignment( align, ref errorMsg, false ) == false )
                {
                    MessageDialog.Show( "Font Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "VerticalAlignment" );
            }
        }

        /// <summary>
        /// Scaling mode, as the display strings ChangeScalingMode takes. Fill types it does not
        /// offer are read as Stretch, as the theme reader does.
        /// </summary>
        public String ScalingMode
        {
            get
            {
                // The type tests run in this order and the first match wins; a nine-slice fill
                // yields "Nine Slice", with a space, which is display text and not a type or enum
                // name.
                if( _styleRef.FillType is ThemeStyleFillTypeNineSlice )
                {
                    return "Nine Slice";
                }
                if( _styleRef.FillType is ThemeStyleFillTypeStretchAspect )
                {
                    return "Stretch Aspect";
                }
                return "Stretch";
            }
            set
            {
                String errorMsg = "";
                // The string goes to ChangeScalingMode as it arrives; the getter's three strings
                // are what the grid shows, so they are what comes back here.
                if( _styleRef.ChangeScalingMode( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "ScalingMode" );
                // IsNineSlice and the margins derive from FillType, so they are raised even when
                // the change failed; for example, going from Nine Slice to Stretch turns
                // IsNineSlice false and makes every margin getter return 0.
                RaisePropertyChanged( "IsNineSlice" );
                RaiseMarginsChanged();
            }
        }

        /// <summary>
        /// The margins exist only for a nine-slice style; the margin changes throw for any other.
        /// </summary>
        public bool IsNineSlice
        {
            get
            {
                // A type test on FillType rather than a comparison with the mode string; the
                // margin getters use it to guard their casts and GetRightMargin/GetBottomMargin
                // calls.
                return _styleRef.FillType is ThemeStyleFillTypeNineSlice;
            }
        }

        /// <summary>
        /// Default width; 0 means unset
        /// </summary>
        public int DefaultWidth
        {
            get
            {
                // Each of the four size properties reads one field of ScalingConstraint, cast to
                // int, and writes through its own Change method, so they are edited one at a time
                // and no value here is compared with another.
                return ( int )_styleRef.ScalingConstraint.DefaultWidth;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeDefaultWidth( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "DefaultWidth" );
            }
        }

        /// <summary>
        /// Default height; 0 means unset
        /// </summary>
        public int DefaultHeight
        {
            get
            {
                return ( int )_styleRef.ScalingConstraint.DefaultHeight;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeDefaultHeight( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "DefaultHeight" );
            }
        }

        /// <summary>
        /// Maximum width; 0 means no maximum
        /// </summary>
        public int MaxWidth
        {
            get
            {
                return ( int )_styleRef.ScalingConstraint.MaxWidth;
            }
            set
            {
                String errorMsg = "";
                // As with every setter here, the raise below happens whether or not the change was
                // accepted, so the editor ends showing the stored value.
                if( _styleRef.ChangeMaxWidth( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "MaxWidth" );
            }
        }

        /// <summary>
        /// Maximum height; 0 means no maximum
        /// </summary>
        public int MaxHeight
        {
            get
            {
                return ( int )_styleRef.ScalingConstraint.MaxHeight;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeMaxHeight( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaisePropertyChanged( "MaxHeight" );
            }
        }

        /// <summary>
        /// Nine-slice left margin (x1)
        /// </summary>
        public int LeftMargin
        {
            get
            {
                if( IsNineSlice )
                {
                    // The left and top margins are the slice's x1 and y1 as stored, while right
                    // and bottom are computed by the style, so only these two need a cast.
                    return ( int )( ( ThemeStyleFillTypeNineSlice )_styleRef.FillType ).x1;
                }
                // Styles with another fill type report 0, giving the grid a value to bind without
                // attempting the cast above.
                return 0;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeLeftMargin( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaiseStyleDocumentRefresh();
                RaisePropertyChanged( "LeftMargin" );
            }
        }

        /// <summary>
        /// Nine-slice top margin (y1)
        /// </summary>
        public int TopMargin
        {
            get
            {
                if( IsNineSlice )
                {
                    return ( int )( ( ThemeStyleFillTypeNineSlice )_styleRef.FillType ).y1;
                }
                return 0;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeTopMargin( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaiseStyleDocumentRefresh();
                RaisePropertyChanged( "TopMargin" );
            }
        }

        /// <summary>
        /// Nine-slice right margin, measured from the right edge of the first state's image
        /// </summary>
        public int RightMargin
        {
            get
            {
                if( IsNineSlice )
                {
                    // Because this margin is measured from the first state's image edge, it comes
                    // from GetRightMargin instead of being read straight from the slice as the
                    // left margin is.
                    return _styleRef.GetRightMargin();
                }
                return 0;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeRightMargin( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                // Sent whether or not ChangeRightMargin succeeded, so the open document repaints
                // from whatever the style now holds.
                RaiseStyleDocumentRefresh();
                RaisePropertyChanged( "RightMargin" );
            }
        }

        /// <summary>
        /// Nine-slice bottom margin, measured from the bottom edge of the first state's image
        /// </summary>
        public int BottomMargin
        {
            get
            {
                if( IsNineSlice )
                {
                    return _styleRef.GetBottomMargin();
                }
                return 0;
            }
            set
            {
                String errorMsg = "";
                if( _styleRef.ChangeBottomMargin( value, ref errorMsg ) == false )
                {
                    MessageDialog.Show( "Scaling Attribute Error", "There was a problem setting this attribute", errorMsg, MessageIcon.Error, MessageButton.Ok );
                }
                RaiseStyleDocumentRefresh();
                RaisePropertyChanged( "BottomMargin" );
            }
        }

        /// <summary>
        /// The margin changes publish only RefreshNineSliceEvent, which the open document does not
        /// hear, so it is asked to refresh as after the other style edits.
        /// </summary>
        private void RaiseStyleDocumentRefresh()
        {
            // The style itself is the payload, so subscribers can tell which style's document the
            // refresh is for.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Publish( _styleRef );
        }

        /// <summary>
        /// Raises all four margins together because each getter depends on FillType, and right and
        /// bottom also on the first state's image; used after a scaling mode change and when a
        /// nine-slice refresh arrives.
        /// </summary>
        private void RaiseMarginsChanged()
        {
            RaisePropertyChanged( "LeftMargin" );
            RaisePropertyChanged( "TopMargin" );
            RaisePropertyChanged( "RightMargin" );
            RaisePropertyChanged( "BottomMargin" );
        }

        /// <summary>
        /// The adjust thumbs of the open document publish null, the margin changes this style.
        /// </summary>
        private void OnRefreshNineSlice( ThemeStyle style )
        {
            // A null payload names no style, so it is applied to the one shown; an event naming a
            // different style is ignored, so this grid does not reread margins for an edit
            // elsewhere.
            if( ( style == null ) || ( style == _styleRef ) )
            {
                RaiseMarginsChanged();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyStyleViewModel( ThemeStyle style )
        {
            /// Keep reference
            _styleRef = style;

            // Held weakly: the subscription ends with this view model once the grid shows
            // something else.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshNineSliceEvent>().Subscribe( OnRefreshNineSlice, ThreadOption.UIThread );
        }
    }
}
