using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Zenvatix;
using Zenvatix.Apps.ThemeCreator;
using Zenvatix.Apps.ThemeCreator.Model;


namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// Extra dropdowns for font style import
    /// </summary>
    public class ScaleFactor
    {
        /// <summary>
        /// Description for display
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Factor the new font size will be sized to
        /// </summary>
        public double Factor { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public ScaleFactor( string disp, double factor )
        {
            DisplayName = disp;
            Factor      = factor;
        }
    }


    /// <summary>
    /// View model for the edit style state dockable view.
    /// </summary>
    public class EditStyleState : ViewModelBase
    {
        /// <summary>
        /// The style that owns this state
        /// </summary>
        public ThemeStyle refStyle { get; set; }

        /// <summary>
        /// The state tp be edited
        /// </summary>
        public ThemeStyleState refState { get; set; }

        /// <summary>
        /// Reference to the control style in case API has one used to get name
        /// </summary>
        public ReferenceControlStyle refControlStyle { get; set; }

        /// <summary>
        /// Number of states in the parent (we need this to get a name from the Reference control if present)
        /// </summary>
        public int stateCount { get; set; }


        /// <summary>
        /// Get image filename, which we use to redraw the thumbnail
        /// </summary>
        public string ImageFilename
        {
            get
            {
                if (refState != null)
                {
                    return refState.ImageFilename;
                }
                return "Invalid State";
            }
        }

        /// <summary>
        /// State is selected for cut
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Refersh propeties in UI
        /// </summary>
        public void Refresh()
        {
            // Every property the view shows is listed here because the getters recompute from the
            // model and raise nothing on their own; a property left out stays stale after a model
            // change. FontOrient and FontIsAntiAlias have no getter in this class, so bindings to
            // them find nothing to read.
            RaisePropertyChanged( "Name" );
            RaisePropertyChanged( "Image" );
            RaisePropertyChanged( "FontFamily" );
            RaisePropertyChanged( "FontSize" );
            RaisePropertyChanged( "FontColour" );
            RaisePropertyChanged( "FontIsBold" );
            RaisePropertyChanged( "FontIsItalic" );
            RaisePropertyChanged( "FontIsUnderline" );
            RaisePropertyChanged( "FontIsAntiAlias" );
            RaisePropertyChanged( "FontHorzAlign" );
            RaisePropertyChanged( "FontVertAlign" );
            RaisePropertyChanged( "FontOrient" );
            RaisePropertyChanged( "FontRotation" );
        }


        /// <summary>
        /// refresh reference
        /// </summary>
        public void RefreshReference( ReferenceControlStyle refCtrlStyle, int total)
        {
            this.refControlStyle = refCtrlStyle;
            this.stateCount = total;
            // Only ReferenceControlName depends on the reference style and state count, so it is
            // the one property re-raised here.
            RaisePropertyChanged( "ReferenceControlName" );

        }

        /// <summary>
        /// constructor must be given a state to edit
        /// </summary>
        /// <param name="state"></param>
        public EditStyleState( ThemeStyle style, ThemeStyleState state, ReferenceControlStyle refCtrlStyle, int total )
        {
            // The references are held, not copied, so edits made through this view model land
            // directly on the theme's own state.
            this.refStyle     = style;
            this.refState     = state;
            this.refControlStyle = refCtrlStyle;
            this.stateCount   = total;
        }

        /// <summary>
        /// Id of state currently being edited
        /// </summary>
        public uint Index
        {
            get
            {
                /// Style ID but starts at 1 for user app display
                if (refState != null)
                {
                    // UIDAttribute counts from 0 while users count from 1, so UID 0 shows as 1; 0
                    // is returned only when there is no state.
                    return refState.UIDAttribute + 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// State name
        /// </summary>
        public string Name
        {
            get
            {
                if (refState != null)
                {
                    return refState.NameAttribute;
                }
                return "Invalid State Reference!";
            }
            set
            {
                // There is no null check and no validation here, unlike the getter; the name goes
                // straight onto the state.
                refState.NameAttribute = value;
            }
        }

        /// <summary>
        /// Get the reference control state name
        /// </summary>
        public string ReferenceControlName
        {
            get
            {
                /// If no reference control available, return index based display name instead
                if (refControlStyle != null)
                {
                    // The state count is passed along so the reference style can choose a label
                    // for this position; it must be updated through RefreshReference whenever
                    // states are added or removed.
                    return refControlStyle.GetStateLabel((int)refState.UIDAttribute, stateCount);
                }
                // The null check covers only the reference style, and refState is still
                // dereferenced on this path.
                return string.Format("No ref! State {0}", refState.UIDAttribute);
            }
        }


        /// <summary>
        /// Current states image
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (refState != null)
                {
                    // The thumbnail comes from the shared project image list found through the
                    // "TheApp" application property, so this getter needs that entry and its
                    // ProjectImages data context to be set up. A filename not found in that list
                    // gives a null image.
                    ProjectImage imgRef = ((ProjectImagesViewModel)((ApplicationViewModel)Application.Current.Properties["TheApp"]).ProjectImages.DataContext).GetImageByFilename(refState.ImageFilename);

                    /// Pass back the pre created thumbic, no need for 2 list controls
                    return imgRef != null  ? imgRef.Thumbnail : null;
                }
                return null;
            }
        }

        /// <summary>
        /// Current states font family
        /// </summary>
        public string FontFamily
        {
            get
            {
                // The font getters below take the style's font resolved for this state, not the
                // state's own raw font values.
                return refStyle.Font.GetFinalFontFamily(refState);
            }
        }

        /// <summary>
        /// Current states font size
        /// </summary>
        public uint FontSize
        {
            get
            {
                return refStyle.Font.GetFinalFontSize(refState);
            }
        }

        /// <summary>
        /// Current states font colour
        /// </summary>
        public string FontColour
        {
            get
            {
                return refStyle.Font.GetFinalFontColour(refState);
            }
        }

        /// <summary>
        /// Current states font italic on/off
        /// </summary>
        public string FontIsItalic
        {
            get
            {
                return WPFConverters.WPFConvertIsItalic( refStyle.Font.GetFinalFontIsItalic( refState ) );
            }
        }

        /// <summary>
        /// Current states font bold on/off
        /// </summary>
        public string FontIsBold
        {
            get
            {
                // The converters turn nullable results into WPF style strings, and a null counts
                // as the normal style.
                return WPFConverters.WPFConvertIsBold( refStyle.Font.GetFinalFontIsBold( refState ) );
            }
        }

        /// <summary>
        /// Current states underline on/off
        /// </summary>
        public bool FontIsUnderline
        {
            get
            {
                return refStyle.Font.GetFinalFontIsUnderline(refState);
            }
        }

        /// <summary>
        /// Current states font horizontal align
        /// </summary>
        public string FontHorzAlign
        {
            get
            {
                return WPFConverters.WPFConvertHorizontal( refStyle.Font.GetFinalFontHorizontalAlign( refState ) );
            }
        }

        /// <summary>
        /// Current states font vertical align
        /// </summary>
        public string FontVertAlign
        {
            get
            {
                return WPFConverters.WPFConvertVertical( refStyle.Font.GetFinalFontVerticalAlign( refState ) );
            }
        }

        /// <summary>
        /// Current states font rotation
        /// </summary>
        public int FontRotation
        {
            get
            {
                return refStyle.Font.GetFinalFontRotation(refState);
            }
        }
    }
}
