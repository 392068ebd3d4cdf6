/*
 * Backs the editing view for one theme style: it wraps each state of the style in an
 * EditStyleState, tracks the selected state and the state whose image is previewed, and exposes
 * zoom, nine-slice guide positions and font settings for binding. Model changes arrive in three
 * ways: Prism events subscribed in the constructor, drag-and-drop of states or project images, and
 * the delete command. Each path edits refStyle and then calls RebuildStates and/or Refresh, so the
 * wrappers and bound properties are re-read. Zoom depends on the image box size supplied by
 * UpdateStateImageConstraints, and scaled values multiply unscaled pixel values by
 * CurrentScaleFactor. The chosen reference control style is pushed into every state wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using GongSolutions.Wpf.DragDrop;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// Acts as a GongSolutions drop target, so states can be reordered by dragging and project
    /// images can be dropped to add or replace states.
    /// </summary>
    public class StyleDocumentViewModel : ViewModelBase, IDropTarget
    {
        #region Private Member Variables and Structures
        /// <summary>
        /// Lower bound for the image box passed to UpdateStateImageConstraints: a reported width of
        /// 10 becomes 32. Once constraints are set, the fit factor never comes from a tiny or zero
        /// box.
        /// </summary>
        private const uint STATE_IMAGE_WIDTH_CONSTRAINT_MIN = 32;
        private const uint STATE_IMAGE_HEIGHT_CONSTRAINT_MIN = 32;

        /// <summary>
        /// The style being edited, assigned once in the constructor. Most getters read it, so it
        /// must be set before RebuildStates or any image property is used.
        /// </summary>
        public ThemeStyle refStyle;
        /// <summary>
        /// Model state behind SelectedState, kept in step by its setter and null when nothing is
        /// selected. The font getters pass it to resolve per-state font settings.
        /// </summary>
        public ThemeStyleState refState;
        private string _previewTemplateToUse;
        private double _previewConstrainWidth;
        private double _previewConstrainHeight;
        /// <summary>
        /// Size of the box the state image is shown in. It is 0 until UpdateStateImageConstraints
        /// first runs and at least 32 afterwards, and it is compared against the scaled image size
        /// to decide when to switch to Fit.
        /// </summary>
        private double StateImageConstraintWidth;
        private double StateImageConstraintHeight;
        /// <summary>
        /// Wrappers shown in the view, one per model state, cleared and refilled by RebuildStates.
        /// </summary>
        private ObservableCollection<EditStyleState> _states = new ObservableCollection<EditStyleState>();
        private EditStyleState _selectedState;
        /// <summary>
        /// Index into refStyle.States of the state whose image is previewed, set by
        /// OnChangeStateImage. It is separate from SelectedState, so the previewed image and the
        /// selected state can differ.
        /// </summary>
        private uint _currentState;
        private ObservableCollection<ScaleFactor> _scaleList;
        private ScaleFactor _currentScale;
        private ObservableCollection<ReferenceControl> _refControls;
        private ReferenceControl _currentRefControl;
        private ObservableCollection<ReferenceControlStyle> _refControlStyles;
        private ReferenceControlStyle _currentRefControlStyle;
        #endregion
        #region Construction and Initialization
        public StyleDocumentViewModel(ThemeStyle style)
        {
            // Entries are ordered so that index 5 is 100% and index 9 is Fit. CurrentScale and
            // UpdateStateImageConstraints select Fit by index 9, so inserting or reordering
            // entries changes which scale they pick.
            ScaleList.Add(new ScaleFactor("800%", 8.0));
            ScaleList.Add(new ScaleFactor("400%", 4.0));
            ScaleList.Add(new ScaleFactor("300%", 3.0));
            ScaleList.Add(new ScaleFactor("200%", 2.0));
            ScaleList.Add(new ScaleFactor("150%", 1.5));
            ScaleList.Add(new ScaleFactor("100%", 1.0));
            ScaleList.Add(new ScaleFactor("75%", 0.75));
            ScaleList.Add(new ScaleFactor("50%", 0.50));
            ScaleList.Add(new ScaleFactor("25%", 0.25));
            // The 1.0 factor given to Fit is not used, because CurrentScaleFactor recognises Fit
            // by its display name and computes the fit factor instead.
            ScaleList.Add(new ScaleFactor("Fit", 1.0));
            // refStyle is not yet assigned here, so CurrentStateImage is null and both image sizes
            // are 0. The setter therefore keeps 100% rather than switching to Fit.
            CurrentScale = ScaleList[5];
            OverlayText = true;

            // Reference controls are loaded before refStyle is set and states are built. The
            // CurrentRefControlStyle setter refreshes only the still-empty States, and
            // RebuildStates then passes the chosen reference style into each new wrapper.
            PopulateReferenceControls();
            DeleteCommand = new DelegateCommand(OnDeleteState);
            
            refStyle = style;
            _currentState = 0;
            // Builds the wrappers from refStyle.States, with the image preview starting at the
            // first state.
            RebuildStates();

            // Subscriptions run on the UI thread, and the filters deliver only events about this
            // document's style or one of its states. With keepSubscriberReferenceAlive false,
            // Prism holds only a weak reference to this view model.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleDocumentEvent>().Subscribe(OnRefreshStyleDocumentEventHandler, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread, false, item => item == refStyle);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStateDocumentEvent>().Subscribe(OnRefreshStateDocumentEventHandler, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread, false, item => refStyle.States.Contains(item));
            // The image and control-reference events have no filter; their handlers decide whether
            // this document is affected.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageInvalidatedEvent>().Subscribe(OnImageInvalidatedEventHandler, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread, false);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageRenamedEvent>().Subscribe(OnImageRenamedEventHandler, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread, false);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<ControlStyleTargetSelectedEvent>().Subscribe(OnChangeControlReference, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread, false);
        }
        #endregion
        #region Public Properties
        public ObservableCollection<EditStyleState> States
        {
            get { return _states; }
        }
        /// <summary>
        /// Yields the selected state, or the first state when none is selected, or null when the
        /// style has no states. The preview therefore has something to show whenever states exist.
        /// </summary>
        public EditStyleState PreviewState
        {
            get
            {
                if (States.Count == 0)
                    return null;

                if (_selectedState == null)
                    return States[0];

                return _selectedState;
            }
        }
        /// <summary>
        /// Picks the template key for the style: image when there is at least one state, text
        /// otherwise. The value follows States.Count, so RebuildStates raises change notification
        /// for it.
        /// </summary>
        public string StyleTemplateToUse
        {
            get
            {
                if (States.Count > 0)
                    return "image";

                return "text";
            }
        }
        public string PreviewTemplateToUse
        {
            get { return _previewTemplateToUse; }
            set
            {
                _previewTemplateToUse = value;
                RaisePropertyChanged("PreviewTemplateToUse");
            }
        }
        public double PreviewConstrainWidth
        {
            get { return _previewConstrainWidth; }
            set
            {
                _previewConstrainWidth = value;
                RaisePropertyChanged("PreviewConstrainWidth");
            }
        }
        public double PreviewConstrainHeight
        {
            get { return _previewConstrainHeight; }
            set
            {
                _previewConstrainHeight = value;
                RaisePropertyChanged("PreviewConstrainHeight");
            }
        }
        /// <summary>
        /// Stores the preview area size, then runs a full Refresh so image, font and state wrapper
        /// bindings are re-read.
        /// </summary>
        public void UpdatePreviewConstraints(double width, double height)
        {
            PreviewConstrainWidth = width;
            PreviewConstrainHeight = height;
            Refresh();
        }
        /// <summary>
        /// Called with the size of the image box. If the image at the current zoom would overflow
        /// it, the zoom switches to Fit; if Fit is in effect, the scaled properties are re-raised
        /// because the fit factor depends on the box. Example: a 200x100 image at 100% in a 150x150
        /// box is 200 wide, so Fit is chosen.
        /// </summary>
        public void UpdateStateImageConstraints(double width, double height)
        {
            StateImageConstraintWidth = Math.Max(width, STATE_IMAGE_WIDTH_CONSTRAINT_MIN);
            StateImageConstraintHeight = Math.Max(height, STATE_IMAGE_HEIGHT_CONSTRAINT_MIN);

            if (CurrentStateImageWidth > StateImageConstraintWidth || CurrentStateImageHeight > StateImageConstraintHeight)
                CurrentScale = ScaleList[9];

            if (CurrentScale.DisplayName == "Fit")
                UpdateScaledImageProperties();
        }
        /// <summary>
        /// Setting a state mirrors its model state into refState and publishes
        /// SetPropertyGridFocusEvent, so the property grid shows that state with its style.
        /// Clearing it nulls refState without publishing. Either way, Refresh re-raises the image
        /// and font properties, which read refState.
        /// </summary>
        public EditStyleState SelectedState
        {
            get { return _selectedState; }
            set
            {
                _selectedState = value;

                if (_selectedState != null)
                {
                    refState = _selectedState.refState;

                    CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(refState, refStyle));
                }
                else
                    refState = null;
                
                Refresh();
            }
        }
        /// <summary>
        /// Set only by RebuildStates, which announces the change; the auto-property raises nothing
        /// itself.
        /// </summary>
        public bool ShowDimensionWarning { get; set; }
        #endregion
        #region Refresh
        private void OnRefreshStyleDocumentEventHandler(ThemeStyle style)
        {
            // just in case it somehow gets called again
            if (style != refStyle) return;

            Refresh();
        }
        /// <summary>
        /// Refreshes only what one changed state affects. If it is the selected state, the shared
        /// image and font properties are re-raised; then the wrapper of that state is refreshed if
        /// one exists.
        /// </summary>
        private void OnRefreshStateDocumentEventHandler(ThemeStyleState state)
        {
            // just in case it somehow gets called again
            if (refStyle.States.Contains(state) == false) return;

            if (SelectedState != null && state == SelectedState.refState)
                UpdateSelectedImageProperties();

            EditStyleState targetState = States.FirstOrDefault(item => item.refState == state);
            if (targetState != null)
                targetState.Refresh();
        }
        /// <summary>
        /// Rebuilds all wrappers when any state of this style uses the invalidated image file, so
        /// new EditStyleState instances are created. Invalidations of images this style does not
        /// use are ignored.
        /// </summary>
        private void OnImageInvalidatedEventHandler(string imgName)
        {
            if (States.FirstOrDefault(item => item.refState.ImageFilename == imgName) != null)
            {
                RebuildStates();
                Refresh();
            }
        }
        /// <summary>
        /// The rename payload is not inspected. Every wrapper is told its ImageFilename changed so
        /// bindings re-read the name, whether or not this style uses the renamed image.
        /// </summary>
        private void OnImageRenamedEventHandler(ImageRenamedArgs renamedArgs)
        {
            foreach (EditStyleState state in States)
            {
                state.RaisePropertyChanged("ImageFilename");
            }
        }
        /// <summary>
        /// Full refresh: re-raises the document-level image, font and nine-slice properties, then
        /// asks each wrapper to refresh itself. It does not rebuild the wrappers, so RebuildStates
        /// is needed first when states are added, removed or reordered.
        /// </summary>
        public void Refresh()
        {
            UpdateSelectedImageProperties();

            foreach (EditStyleState state in States)
            {
                state.Refresh();
            }
        }
        #endregion
        #region Delete State
        public DelegateCommand DeleteCommand
        {
            get;
            set;
        }
        /// <summary>
        /// SelectedState must be set for anything to happen, but every wrapper whose IsSelected is
        /// true is deleted, so a multi-selection removes several states. Deleting while iterating
        /// States works because DeleteState changes refStyle.States, not this collection, which is
        /// only refilled by RebuildStates after the loop.
        /// </summary>
        private void OnDeleteState(object sender)
        {
            if (SelectedState != null)
            {
                // The project images view model is reached through the application view model
                // stored in Application.Current.Properties under TheApp. These lookups throw if
                // that entry is absent or of another type.
                ApplicationViewModel app = (ApplicationViewModel)System.Windows.Application.Current.Properties["TheApp"];
                ProjectImagesViewModel images = (ProjectImagesViewModel)app.ProjectImages.DataContext;
                
                foreach (EditStyleState edit in States)
                {
                    if (edit.IsSelected)
                    {
                        refStyle.DeleteState(edit.refState);

                        // The project image matched by the deleted state's file name has its open
                        // and in-use flags cleared; when no image matches, nothing is changed.
                        ProjectImage pi = images.ImageList.FirstOrDefault(pitem => pitem.Name == edit.refState.ImageFilename);
                        if (pi != null)
                        {
                            pi.IsProjectImageOpen = false;
                            pi.IsProjectImageInUse = false;
                        }
                    }
                }

                RebuildStates();
            }
        }
        #endregion
        #region Rebuild States
        /// <summary>
        /// Discards all wrappers and creates one per model state, in model order. Each wrapper is
        /// given the style, its state, the current reference style and the total state count.
        /// </summary>
        private void RebuildStates()
        {
            if (refStyle == null) return;

            States.Clear();

            foreach (ThemeStyleState state in refStyle.States)
            {
                EditStyleState es = new EditStyleState(refStyle, state, CurrentRefControlStyle, refStyle.States.Count);
                States.Add(es);
            }

            // The warning is raised when any state image differs in pixel size from the first
            // state's image. States without an image are skipped, and no check is made when the
            // first state has none. Example: images of 64x32, 64x32 and 48x32 set the warning at
            // the third and stop the loop.
            ShowDimensionWarning = false;

            if (States.Count > 0 && States[0].Image != null)
            {
                int firstWidth = States[0].Image.PixelWidth;
                int firstHeight = States[0].Image.PixelHeight;

                foreach (EditStyleState editState in States)
                {
                    if (editState.Image != null)
                    {
                        if (editState.Image.PixelWidth != firstWidth || editState.Image.PixelHeight != firstHeight)
                        {
                            ShowDimensionWarning = true;
                            break;
                        }
                    }
                }
            }

            // Neither value raises its own notification, so both are announced here after the
            // states change.
            RaisePropertyChanged("StyleTemplateToUse");
            RaisePropertyChanged("ShowDimensionWarning");
        }
        #endregion
        #region State Image
        /// <summary>
        /// Thumbnail of the state at _currentState, looked up by file name in the project image
        /// list each time it is read. It is null when refStyle is null, the index is past the last
        /// state, or no project image has that name. The width, height and nine-slice getters each
        /// read it again.
        /// </summary>
        public BitmapImage CurrentStateImage
        {
            get
            {
                if (refStyle != null && _currentState < refStyle.States.Count)
                {
                    string imgName = refStyle.States[(int)_currentState].ImageFilename;
                    ProjectImagesViewModel images = (ProjectImagesViewModel)((ApplicationViewModel)System.Windows.Application.Current.Properties["TheApp"]).ProjectImages.DataContext;
                    ProjectImage refImage = images.GetImageByFilename(imgName);
                    if (refImage != null)
                        return refImage.Thumbnail;
                }

                return null;
            }
        }
        /// <summary>
        /// Displayed width: pixel width times the current zoom factor, or 0 with no image. Under
        /// Fit the factor comes from CurrentStateImageFitFactor, so the result fits the box.
        /// </summary>
        public double CurrentStateImageWidth
        {
            get
            {
                if (CurrentStateImage != null)
                    return CurrentStateImage.PixelWidth * CurrentScaleFactor;

                return 0.0;
            }
        }
        public double CurrentStateImageHeight
        {
            get
            {
                if (CurrentStateImage != null)
                    return CurrentStateImage.PixelHeight * CurrentScaleFactor;

                return 0.0;
            }
        }
        /// <summary>
        /// Largest zoom that keeps the whole image inside the box: the smaller of the width and
        /// height ratios, each taken as 1.0 when the box or image side is 0. Example: a 200x100
        /// image in a 100x100 box gives 0.5 and 1.0, so 0.5 is used and the image displays at
        /// 100x50. Without an image the factor is 1.0.
        /// </summary>
        private double CurrentStateImageFitFactor()
        {
            if (CurrentStateImage != null)
            {
                double wFac = (StateImageConstraintWidth > 0.0 && CurrentStateImage.PixelWidth > 0) ? StateImageConstraintWidth / CurrentStateImage.PixelWidth : 1.0;
                double hFac = (StateImageConstraintHeight > 0.0 && CurrentStateImage.PixelHeight > 0) ? StateImageConstraintHeight / CurrentStateImage.PixelHeight : 1.0;

                return (wFac > hFac) ? hFac : wFac;
            }

            return 1.0;
        }
        #endregion
        #region Style Selection
        /// <summary>
        /// Clearing SelectedState refreshes the view but publishes nothing. The explicit publish
        /// then points the property grid at the style itself, with no state.
        /// </summary>
        public void SetFocusToParentStyle()
        {
            SelectedState = null;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(refStyle, null));
        }
        #endregion
        #region Preview
        /// <summary>
        /// Switches which state's image is previewed and re-raises the image, font and nine-slice
        /// properties. An index past the last state is accepted, and CurrentStateImage then returns
        /// null.
        /// </summary>
        public void OnChangeStateImage(uint newState)
        {
            _currentState = newState;
            UpdateSelectedImageProperties();
        }
        #endregion
        #region Style Properties
        public string Name
        {
            get { return refStyle.NameAttribute; }
            set {
            }
        }
        public uint StyleID
        {
            get { return refStyle.UIDAttribute; }
        }
        #endregion
        #region Scale Factor
        /// <summary>
        /// Created on first read, so the constructor can fill it before any other member touches
        /// it.
        /// </summary>
        public ObservableCollection<ScaleFactor> ScaleList
        {
            get {
                if (_scaleList == null)
                    _scaleList = new ObservableCollection<ScaleFactor>();

                return _scaleList;
            }
        }
        /// <summary>
        /// Any requested zoom that would make the image overflow its box is replaced by "Fit". Every
        /// change is announced, a resize's switch to "Fit" too, so the selector shows the zoom in
        /// use. The comparison uses the already-stored new scale, because CurrentStateImageWidth
        /// reads CurrentScale. The first time this setter runs, the constraints are still 0, so any
        /// image at all forces "Fit".
        /// </summary>
        public ScaleFactor CurrentScale
        {
            get { return _currentScale; }
            set
            {
                _currentScale = value;
                if (CurrentStateImageWidth > StateImageConstraintWidth || CurrentStateImageHeight > StateImageConstraintHeight)
                {
                    _currentScale = ScaleList[9];
                }
                RaisePropertyChanged("CurrentScale");

                // Widths, nine-slice positions and display font size all go through
                // CurrentScaleFactor, so every scale-dependent property is re-raised after the
                // zoom changes.
                UpdateScaledImageProperties();
            }
        }
        /// <summary>
        /// The factor every scaled property multiplies by. Under Fit it is computed from the image
        /// and box; otherwise it is the entry's own factor. CurrentScale must be set first, which
        /// the constructor does.
        /// </summary>
        public double CurrentScaleFactor
        {
            get {
                if (CurrentScale.DisplayName == "Fit")
                    return CurrentStateImageFitFactor();
                   
                return CurrentScale.Factor;
            }
        }
        #endregion
        #region Reference Controls
        public ObservableCollection<ReferenceControl> RefControls
        {
            get {
                if (_refControls == null)
                    _refControls = new ObservableCollection<ReferenceControl>();

                return _refControls;
            }
        }
        /// <summary>
        /// Copies the controls from the application's ControlReference into RefControls and selects
        /// the first. Through CurrentRefControl, that selection also fills RefControlStyles and
        /// picks its first style. With no controls, both selections become null.
        /// </summary>
        private void PopulateReferenceControls()
        {
            ApplicationViewModel app = (ApplicationViewModel)System.Windows.Application.Current.Properties["TheApp"];

            RefControls.Clear();

            foreach (ReferenceControl item in app.ControlReference.Controls)
            {
                RefControls.Add(item);
            }

            if (RefControls.Count > 0)
                CurrentRefControl = RefControls[0];
            else
                CurrentRefControl = null;
        }
        /// <summary>
        /// Changing the control always rebuilds RefControlStyles and resets CurrentRefControlStyle
        /// to the first style of the new control.
        /// </summary>
        public ReferenceControl CurrentRefControl
        {
            get { return _currentRefControl; }
            set
            {
                _currentRefControl = value;
                RaisePropertyChanged("CurrentRefControl");
                PopulateReferenceControlStyles();
            }
        }
        public ObservableCollection<ReferenceControlStyle> RefControlStyles
        {
            get {
                if (_refControlStyles == null)
                    _refControlStyles = new ObservableCollection<ReferenceControlStyle>();

                return _refControlStyles;
            }
        }
        /// <summary>
        /// The list is cleared before refilling so styles from the previous control do not remain.
        /// When there is no control, or the control has no styles, CurrentRefControlStyle is left
        /// null.
        /// </summary>
        private void PopulateReferenceControlStyles()
        {
            RefControlStyles.Clear();

            if (CurrentRefControl != null)
            {
                foreach (ReferenceControlStyle item in CurrentRefControl.Styles)
                {
                    RefControlStyles.Add(item);
                }

                if (RefControlStyles.Count > 0)
                    CurrentRefControlStyle = RefControlStyles[0];
                else
                    CurrentRefControlStyle = null;
            }
            else
                CurrentRefControlStyle = null;
        }
        /// <summary>
        /// Every existing wrapper gets the new reference style and the state count through
        /// RefreshReference; wrappers created later receive it in RebuildStates instead.
        /// </summary>
        public ReferenceControlStyle CurrentRefControlStyle
        {
            get { return _currentRefControlStyle; }
            set
            {
                _currentRefControlStyle = value;
                RaisePropertyChanged("CurrentRefControlStyle");

                foreach (EditStyleState item in States)
                {
                    item.RefreshReference(value, States.Count);
                }
            }
        }

        /// <summary>
        /// Handles a control and style target chosen elsewhere: the control is matched by name
        /// against RefControls, and the style by name within that control. Setting
        /// CurrentRefControl first resets the style to the control's first entry, so the named
        /// style is applied afterwards. An unknown style name leaves that first entry selected, and
        /// an unknown control changes nothing.
        /// </summary>
        private void OnChangeControlReference(ControlStyleTargetData payload)
        {
            if (payload.CtrlRef != null)
            {
                ReferenceControl ctrl = RefControls.FirstOrDefault(item => item.Name == payload.CtrlRef.NameAttribute);
                if (ctrl != null)
                {
                    CurrentRefControl = ctrl;

                    if (string.IsNullOrEmpty(payload.StyleTargetName) == false)
                    {
                        ReferenceControlStyle ctrlStyle = ctrl.Styles.FirstOrDefault(item => item.Name == payload.StyleTargetName);

                        if (ctrlStyle != null)
                        {
                            CurrentRefControlStyle = ctrlStyle;
                        }
                    }
                }
            }
        }
        #endregion
        #region Text Overlay
        public bool OverlayText { get; set; }
        #endregion
        #region Drag/Drop
        /// <summary>
        /// Reordering is offered only when a state wrapper is dragged over another wrapper. Project
        /// images, single or as a list, are offered as a copy; with Ctrl held, the target item is
        /// highlighted instead of an insertion line, matching the replace-in-place path in Drop.
        /// Any other payload leaves dropInfo unchanged.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is EditStyleState && dropInfo.TargetItem is EditStyleState)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
            else if (dropInfo.Data is ProjectImage || dropInfo.Data is List<ProjectImage>)
            {
                if ((dropInfo.KeyStates & System.Windows.DragDropKeyStates.ControlKey) == System.Windows.DragDropKeyStates.ControlKey)
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                else
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;

                dropInfo.Effects = System.Windows.DragDropEffects.Copy;
            }
        }
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is EditStyleState && (dropInfo.TargetItem != null && dropInfo.TargetItem is EditStyleState))
            {
                // Moves the model state from the drag source index to the insertion index, then
                // rebuilds the wrappers in the new order and refreshes the view.
                refStyle.ReorderState(dropInfo.DragInfo.SourceIndex, dropInfo.InsertIndex);
                RebuildStates();
                Refresh();
            }
            else if (dropInfo.Data is ProjectImage || dropInfo.Data is List<ProjectImage>)
            {
                List<ProjectImage> droppedImages;

                // A single image is wrapped in a one-item list so both drop paths take a list.
                if (dropInfo.Data is ProjectImage)
                {
                    droppedImages = new List<ProjectImage>();
                    droppedImages.Add((ProjectImage)dropInfo.Data);
                }
                else
                    droppedImages = dropInfo.Data as List<ProjectImage>;

                // With Ctrl held, the dropped images update states starting at the target: the
                // target's Index minus one is passed, or 0 when the drop is not on a state.
                // Without Ctrl, new states are added at the insertion index.
                if ((dropInfo.KeyStates & System.Windows.DragDropKeyStates.ControlKey) == System.Windows.DragDropKeyStates.ControlKey)
                {
                    int insertIndex = 0;
                    EditStyleState state = dropInfo.TargetItem as EditStyleState;
                    if (state != null)
                        insertIndex = (int)state.Index - 1;

                    refStyle.UpdateStatesFromProjectImagesAtIndex(droppedImages, insertIndex);
                }
                else
                    refStyle.AddStatesFromProjectImagesAtIndex(droppedImages, dropInfo.InsertIndex);

                RebuildStates();
                Refresh();
            }
        }
        #endregion

        #region UI Display Settings
        /// <summary>
        /// Compares the exact runtime type of the fill, so FillType must not be null when this is
        /// read.
        /// </summary>
        public bool ShowNineSlice
        {
            get
            {
                return refStyle.FillType.GetType() == typeof(ThemeStyleFillTypeNineSlice);
            }
        }
        
        /// <summary>
        /// Left guide in image pixels, clamped to the image width, so a stored value beyond the
        /// image is drawn at its right edge. It is 0 when the fill is not nine-slice or there is no
        /// image. Example: an x1 of 150 on a 100-pixel-wide image reads 100.
        /// </summary>
        public double NineSliceX1
        {
            get
            {
                if (refStyle.FillType is ThemeStyleFillTypeNineSlice && CurrentStateImage != null)
                    return Math.Min(((ThemeStyleFillTypeNineSlice)refStyle.FillType).x1, CurrentStateImage.PixelWidth);

                return 0.0;
            }
        }
        /// <summary>
        /// Each Scaled value multiplies the unscaled one by the zoom factor so the guides line up
        /// with the displayed image; at 200%, an x1 of 20 is drawn at 40.
        /// </summary>
        public double ScaledNineSliceX1
        {
            get { return NineSliceX1 * CurrentScaleFactor; }
        }

        public double NineSliceX2
        {
            get
            {
                if (refStyle.FillType is ThemeStyleFillTypeNineSlice && CurrentStateImage != null)
                    return Math.Min(((ThemeStyleFillTypeNineSlice)refStyle.FillType).x2, CurrentStateImage.PixelWidth);

                return 0.0;
            }
        }
        public double ScaledNineSliceX2
        {
            get { return NineSliceX2 * CurrentScaleFactor; }
        }

        public double LeftMargin
        {
            get { return NineSliceX1; }
        }
        public double ScaledLeftMargin
        {
            get { return NineSliceX1 * CurrentScaleFactor; }
        }

        /// <summary>
        /// Width of the centre column between the two guides, e.g. 80 - 20 = 60. It goes negative
        /// when x2 lies left of x1, since nothing here orders the guides.
        /// </summary>
        public double CentreMargin
        {
            get { return NineSliceX2 - NineSliceX1; }
        }
        public double ScaledCentreMargin
        {
            get { return (NineSliceX2 - NineSliceX1) * CurrentScaleFactor; }
        }

        /// <summary>
        /// Width to the right of the second guide: image width minus x2, e.g. 100 - 80 = 20. It is
        /// 0 when x2 is clamped to the edge or when there is no image.
        /// </summary>
        public double RightMargin
        {
            get
            {
                if (CurrentStateImage != null)
                    return CurrentStateImage.PixelWidth - NineSliceX2;
                
                return 0.0;
            }
        }
        public double ScaledRightMargin
        {
            get
            {
                if (CurrentStateImage != null)
                    return (CurrentStateImage.PixelWidth - NineSliceX2) * CurrentScaleFactor;

                return 0.0;
            }
        }

        /// <summary>
        /// Top guide, clamped into the range 0 to the image height; otherwise it follows the same
        /// rules as the horizontal guides.
        /// </summary>
        public double NineSliceY1
        {
            get
            {
                if (refStyle.FillType is ThemeStyleFillTypeNineSlice && CurrentStateImage != null)
                    return Math.Max(0, Math.Min(((ThemeStyleFillTypeNineSlice)refStyle.FillType).y1, CurrentStateImage.PixelHeight));

                return 0.0;
            }
        }
        public double ScaledNineSliceY1
        {
            get { return NineSliceY1 * CurrentScaleFactor; }
        }

        public double NineSliceY2
        {
            get
            {
                if (refStyle.FillType is ThemeStyleFillTypeNineSlice && CurrentStateImage != null)
                    return Math.Max(0, Math.Min(((ThemeStyleFillTypeNineSlice)refStyle.FillType).y2, CurrentStateImage.PixelHeight));
                
                return 0.0;
            }
        }
        public double ScaledNineSliceY2
        {
            get { return NineSliceY2 * CurrentScaleFactor; }
        }

        public double TopMargin
        {
            get { return NineSliceY1; }
        }
        public double ScaledTopMargin
        {
            get { return NineSliceY1 * CurrentScaleFactor; }
        }

        public double MiddleMargin
        {
            get { return NineSliceY2 - NineSliceY1; }
        }
        public double ScaledMiddleMargin
        {
            get { return (NineSliceY2 - NineSliceY1) * CurrentScaleFactor; }
        }

        /// <summary>
        /// Height below the second guide: image height minus y2, or 0 with no image.
        /// </summary>
        public double BottomMargin
        {
            get
            {
                if (CurrentStateImage != null)
                    return CurrentStateImage.PixelHeight - NineSliceY2;

                return 0.0;
            }
        }
        public double ScaledBottomMargin
        {
            get
            {
                if (CurrentStateImage != null)
                    return (CurrentStateImage.PixelHeight - NineSliceY2) * CurrentScaleFactor;

                return 0.0;
            }
        }

        /// <summary>
        /// Writes x1 straight into the nine-slice fill, so FillType must be
        /// ThemeStyleFillTypeNineSlice or the cast throws. Both guides and all three column widths
        /// are re-raised, scaled and unscaled, because the centre width depends on x1 and x2
        /// together. PreviewState is raised too, so bindings on the preview re-read it.
        /// </summary>
        public void SetNineSliceX1(int xPos)
        {
            ((ThemeStyleFillTypeNineSlice)refStyle.FillType).x1 = (uint)xPos;
            RaisePropertyChanged("NineSliceX1");
            RaisePropertyChanged("NineSliceX2");
            RaisePropertyChanged("LeftMargin");
            RaisePropertyChanged("CentreMargin");
            RaisePropertyChanged("RightMargin");
            RaisePropertyChanged("ScaledNineSliceX1");
            RaisePropertyChanged("ScaledNineSliceX2");
            RaisePropertyChanged("ScaledLeftMargin");
            RaisePropertyChanged("ScaledCentreMargin");
            RaisePropertyChanged("ScaledRightMargin");
            RaisePropertyChanged("PreviewState");
        }
        /// <summary>
        /// Same notifications as SetNineSliceX1, for the second vertical guide.
        /// </summary>
        public void SetNineSliceX2(int xPos)
        {
            ((ThemeStyleFillTypeNineSlice)refStyle.FillType).x2 = (uint)xPos;
            RaisePropertyChanged("NineSliceX1");
            RaisePropertyChanged("NineSliceX2");
            RaisePropertyChanged("LeftMargin");
            RaisePropertyChanged("CentreMargin");
            RaisePropertyChanged("RightMargin");
            RaisePropertyChanged("ScaledNineSliceX1");
            RaisePropertyChanged("ScaledNineSliceX2");
            RaisePropertyChanged("ScaledLeftMargin");
            RaisePropertyChanged("ScaledCentreMargin");
            RaisePropertyChanged("ScaledRightMargin");
            RaisePropertyChanged("PreviewState");
        }

        /// <summary>
        /// Vertical counterpart of the x setters: writes y1, with the same cast requirement, and
        /// re-raises both horizontal guides and the top, middle and bottom heights.
        /// </summary>
        public void SetNineSliceY1(int yPos)
        {
            ((ThemeStyleFillTypeNineSlice)refStyle.FillType).y1 = (uint)yPos;
            RaisePropertyChanged("NineSliceY1");
            RaisePropertyChanged("NineSliceY2");
            RaisePropertyChanged("TopMargin");
            RaisePropertyChanged("MiddleMargin");
            RaisePropertyChanged("BottomMargin");
            RaisePropertyChanged("ScaledNineSliceY1");
            RaisePropertyChanged("ScaledNineSliceY2");
            RaisePropertyChanged("ScaledTopMargin");
            RaisePropertyChanged("ScaledMiddleMargin");
            RaisePropertyChanged("ScaledBottomMargin");
            RaisePropertyChanged("PreviewState");
        }
        public void SetNineSliceY2(int yPos)
        {
            ((ThemeStyleFillTypeNineSlice)refStyle.FillType).y2 = (uint)yPos;
            RaisePropertyChanged("NineSliceY1");
            RaisePropertyChanged("NineSliceY2");
            RaisePropertyChanged("TopMargin");
            RaisePropertyChanged("MiddleMargin");
            RaisePropertyChanged("BottomMargin");
            RaisePropertyChanged("ScaledNineSliceY1");
            RaisePropertyChanged("ScaledNineSliceY2");
            RaisePropertyChanged("ScaledTopMargin");
            RaisePropertyChanged("ScaledMiddleMargin");
            RaisePropertyChanged("ScaledBottomMargin");
            RaisePropertyChanged("PreviewState");
        }

        /// <summary>
        /// The font values resolve through refStyle.Font for refState, the selected model state, so
        /// they follow SelectedState rather than the previewed image index.
        /// </summary>
        public string FontFamily
        {
            get { return refStyle.Font.GetFinalFontFamily(refState); }
        }
        /// <summary>
        /// Font size multiplied by the zoom factor so overlay text keeps its size relative to the
        /// zoomed image; at 200%, a 10-point font is shown at 20.
        /// </summary>
        public double DisplayFontSize
        {
            get { return refStyle.Font.GetFinalFontSize(refState) * CurrentScaleFactor; }
        }
        /// <summary>
        /// Unscaled size for the selected state; with no state selected it reports 10.0 without
        /// asking the font.
        /// </summary>
        public double FontSize
        {
            get
            {
                if (refState != null)
                    return refStyle.Font.GetFinalFontSize(refState);

                return 10.0; // default
            }
        }
        public string FontColour
        {
            get { return refStyle.Font.GetFinalFontColour(refState); }
        }
        /// <summary>
        /// The WPFConverters calls turn the resolved font values into strings for binding.
        /// </summary>
        public string FontIsItalic
        {
            get { return WPFConverters.WPFConvertIsItalic(refStyle.Font.GetFinalFontIsItalic(refState)); }
        }
        public string FontIsBold
        {
            get { return WPFConverters.WPFConvertIsBold(refStyle.Font.GetFinalFontIsBold(refState)); }
        }
        public bool? FontIsUnderline
        {
            get { return refStyle.Font.GetFinalFontIsUnderline(refState); }
        }
        public string FontHorzAlign
        {
            get { return WPFConverters.WPFConvertHorizontal(refStyle.Font.GetFinalFontHorizontalAlign(refState)); }
        }
        public string FontVertAlign
        {
            get { return WPFConverters.WPFConvertVertical(refStyle.Font.GetFinalFontVerticalAlign(refState)); }
        }
        public int FontRotation
        {
            get { return refStyle.Font.GetFinalFontRotation(refState); }
        }

        /// <summary>
        /// Re-raises everything that depends on the previewed image or the selected state: the
        /// image and its sizes, the preview and selection, then the font, unscaled nine-slice and
        /// scaled properties.
        /// </summary>
        private void UpdateSelectedImageProperties()
        {
            RaisePropertyChanged("CurrentStateImage");
            RaisePropertyChanged("CurrentStateImageWidth");
            RaisePropertyChanged("CurrentStateImageHeight");
            RaisePropertyChanged("PreviewState");
            RaisePropertyChanged("SelectedState");
            UpdateFontProperties();
            UpdateActualImageProperties();
            UpdateScaledImageProperties();
        }
        private void UpdateFontProperties()
        {
            RaisePropertyChanged("FontFamily");
            RaisePropertyChanged("DisplayFontSize");
            RaisePropertyChanged("FontSize");
            RaisePropertyChanged("FontColour");
            RaisePropertyChanged("FontIsBold");
            RaisePropertyChanged("FontIsItalic");
            RaisePropertyChanged("FontIsUnderline");
            RaisePropertyChanged("FontIsAntiAlias");
            RaisePropertyChanged("FontHorzAlign");
            RaisePropertyChanged("FontVertAlign");
            RaisePropertyChanged("FontOrient");
            RaisePropertyChanged("FontRotation");
        }
        /// <summary>
        /// Unscaled nine-slice values only; these change with the image or fill settings but not
        /// with zoom.
        /// </summary>
        private void UpdateActualImageProperties()
        {
            RaisePropertyChanged("ShowNineSlice");
            RaisePropertyChanged("NineSliceX1");
            RaisePropertyChanged("NineSliceX2");
            RaisePropertyChanged("LeftMargin");
            RaisePropertyChanged("CentreMargin");
            RaisePropertyChanged("RightMargin");
            RaisePropertyChanged("NineSliceY1");
            RaisePropertyChanged("NineSliceY2");
            RaisePropertyChanged("TopMargin");
            RaisePropertyChanged("MiddleMargin");
            RaisePropertyChanged("BottomMargin");
        }
        /// <summary>
        /// Only the values that go through CurrentScaleFactor; raised when the zoom or the image
        /// box changes.
        /// </summary>
        private void UpdateScaledImageProperties()
        {
            RaisePropertyChanged("DisplayFontSize");
            RaisePropertyChanged("CurrentStateImageWidth");
            RaisePropertyChanged("CurrentStateImageHeight");
            RaisePropertyChanged("ScaledNineSliceX1");
            RaisePropertyChanged("ScaledNineSliceX2");
            RaisePropertyChanged("ScaledLeftMargin");
            RaisePropertyChanged("ScaledCentreMargin");
            RaisePropertyChanged("ScaledRightMargin");
            RaisePropertyChanged("ScaledNineSliceY1");
            RaisePropertyChanged("ScaledNineSliceY2");
            RaisePropertyChanged("ScaledTopMargin");
            RaisePropertyChanged("ScaledMiddleMargin");
            RaisePropertyChanged("ScaledBottomMargin");
        }
        #endregion
    }
}
