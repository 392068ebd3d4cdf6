/*
 * Keeps a four-level tree of categories, controls, style slots and associated styles that mirrors
 * the current theme's controls. The tree is rebuilt from scratch each time
 * RefreshControlsListEvent arrives on the UI thread. UpdateControlsByCategory names categories
 * from controls valid for theming. It wraps each theme style slot in a ControlStyle and each
 * resolvable style ID in an AssociatedStyle. Other methods walk the same nested collections to
 * expand, collapse, delete, refresh or reveal entries, and tree selection is turned into
 * property-grid and style-target events. Styles arrive through the GongSolutions drop handler or
 * through plain WPF drops of a List<ThemeStyle>, and both paths end in ControlStyle.PasteStyles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GongSolutions.Wpf.DragDrop;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{
    /// <summary>
    /// Interaction logic for ControlsTreeView.xaml
    /// </summary>
    public partial class ControlsTreeView : UserControl, IDropTarget
    {
        private ObservableCollection<ControlCategory> _controlCategories = null;
        /// <summary>
        /// The collection is created on first access, so the getter never returns null and every
        /// walk below can start here.
        /// </summary>
        public ObservableCollection<ControlCategory> ControlCategories { get { if (_controlCategories == null) { _controlCategories = new ObservableCollection<ControlCategory>(); } return _controlCategories; } }

        public ControlsTreeView()
        {
            InitializeComponent();
            this.ExpandAllCommand = new DelegateCommand(this.ExpandAllExecute);
            this.CollapseAllCommand = new DelegateCommand(this.CollapseAllExecute);
            this.DeleteCommand = new DelegateCommand(this.DeleteExecute);
            this.CtrlDCommand = new DelegateCommand(this.CtrlDExecute);

            // ThreadOption.UIThread makes the rebuild, which replaces ObservableCollection
            // contents, run on the dispatcher even when the event is published from another
            // thread.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshControlsListEvent>().Subscribe(OnRefreshControls, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name that returns the first match, or null.
        /// During a rebuild the names are unique because categoryList drops duplicates.
        /// </summary>
        private ControlCategory FindCategory(string name)
        {
            foreach (ControlCategory category in this.ControlCategories)
            {
                if (category.Name == name)
                {
                    return (category);
                }
            }

            return (null);
        }

        /// <summary>
        /// Makes every AssociatedStyle that wraps the given ThemeStyle, matched by reference,
        /// re-read its Name and StyleID. The tree's structure is left unchanged.
        /// </summary>
        public void RefreshStyle(ThemeStyle tStyle)
        {
            foreach (ControlCategory category in this.ControlCategories)
            {
                foreach (Control control in category.Controls)
                {
                    foreach (ControlStyle cStyle in control.ControlStyles)
                    {
                        foreach (AssociatedStyle aStyle in cStyle.AssociatedStyles)
                        {
                            if (aStyle.refStyle == tStyle)
                            {
                                aStyle.RaisePropertyChanged("Name");
                                aStyle.RaisePropertyChanged("StyleID");
                            }
                        }
                    }
                }
            }
            ((ApplicationViewModel)Application.Current.Properties["TheApp"]).RaisePropertyChanged("ShowControlTreeTip");

        }

        /// <summary>
        /// The bool argument is ignored, and every refresh rebuilds the whole tree.
        /// </summary>
        private void OnRefreshControls(bool bUpdateAll)
        {
            this.UpdateControlsByCategory();
        }

        /// <summary>
        /// The whole tree is discarded and built anew. Because fresh wrapper objects replace the
        /// old ones, every IsExpanded and IsSelected flag returns to its default.
        /// </summary>
        public void UpdateControlsByCategory()
        {
            ApplicationViewModel viewModel = ((ApplicationViewModel)Application.Current.Properties["TheApp"]);
            this.ControlCategories.Clear();

             // Without a theme, the tree shows a single placeholder category with no controls.
             if (viewModel.CurrentTheme == null)
            {
                ControlCategory category = new ControlCategory();
                category.Name = @"No Project Loaded";
                this.ControlCategories.Add(category);
            }
            else
            {
                // The theme's own list is sorted in place, which changes the model and not just
                // the view. The order of controls within each category follows this sort.
                viewModel.CurrentTheme.Controls.Sort();

                // Distinct category names are taken only from controls that pass
                // IsValidForTheming, and a name seen twice is added once.
                List<string> categoryList = new List<string>();

                foreach (ThemeControl themeControl in viewModel.CurrentTheme.Controls)
                {
                    if (themeControl.IsValidForTheming())
                    {
                        if (!categoryList.Contains(themeControl.CategoryAttribute))
                        {
                            categoryList.Add(themeControl.CategoryAttribute);
                        }
                    }
                }

                // Sorted with the default string comparer, so categories appear alphabetically,
                // for example Buttons before Lists.
                categoryList.Sort();

                foreach (string categoryName in categoryList)
                {
                    this.ControlCategories.Add(new ControlCategory(categoryName));
                }

                // In this second pass over all controls, a control is placed whenever its category
                // name exists. A control that fails IsValidForTheming still appears if a valid
                // control shares its category.
                foreach (ThemeControl themeControl in viewModel.CurrentTheme.Controls)
                {
                    ControlCategory category = this.FindCategory(themeControl.CategoryAttribute);
                    if (category != null)
                    {
                        Control control = new Control();
                        control.refControl = themeControl;
                        // A control without a thumbnail gets the missing.png resource wrapped in a
                        // ColourKeyBitmap, so every placed Control ends up with a Thumbnail.
                        if (themeControl.Thumbnail == null)
                        {
                            BitmapImage missingThumbnail = new BitmapImage();
                            missingThumbnail.BeginInit();
                            missingThumbnail.UriSource = new Uri("pack://application:,,,/Images/missing.png", UriKind.RelativeOrAbsolute);
                            missingThumbnail.EndInit();

                            control.Thumbnail = new Imaging.ColourKeyBitmap();
                            control.Thumbnail.Source = missingThumbnail;
                        }
                        else
                        {
                            control.Thumbnail = themeControl.Thumbnail;
                        }
                        category.Controls.Add(control);


                        // One ControlStyle is created per style slot of the theme control, in the
                        // theme's order.
                        foreach (ThemeControlStyle style in themeControl.ControlStyles)
                        {
                            ControlStyle cStyle = new ControlStyle(control);
                            cStyle.refStyle = style;
                            control.ControlStyles.Add(cStyle);

                            // Style IDs that GetStyleByID cannot resolve are skipped. A slot can
                            // therefore hold fewer AssociatedStyles than it has StyleIDs, or none
                            // at all.
                            foreach (uint styleId in style.StyleIDs)
                            {
                                ThemeStyle themeStyle = viewModel.CurrentTheme.GetStyleByID(styleId);

                                if (themeStyle != null)
                                {
                                    AssociatedStyle aStyle = new AssociatedStyle();
                                    aStyle.Parent = cStyle;
                                    aStyle.refStyle = themeStyle;
                                    cStyle.AssociatedStyles.Add(aStyle);
                                    // Published once per resolved association, so a style used by
                                    // three slots is announced three times in one rebuild.
                                    CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleEvent>().Publish(themeStyle);
                                }
                            }

                            // If no associated style reports IsDefault, the first one is asked to
                            // become the default through OnSetDefault. A slot with no associations
                            // is left as it is.
                            bool bDefault = false;
                            foreach (AssociatedStyle item in cStyle.AssociatedStyles)
                            {
                                if (item.IsDefault)
                                {
                                    bDefault = true;
                                    break;
                                }
                            }
                            if (!bDefault && cStyle.AssociatedStyles.Count > 0)
                            {
                                cStyle.AssociatedStyles.First().OnSetDefault(null);
                            }
                        }
                    }
                }
            }

            ((ApplicationViewModel)Application.Current.Properties["TheApp"]).RaisePropertyChanged("ShowControlTreeTip");
        }
        /// <summary>
        /// Collapses the whole tree and expands only the paths to slots containing styleID. A style
        /// used in one slot of one control leaves just that category, control and slot open. Each
        /// node's notice is raised after its children are processed, because ControlCategory and
        /// Control hold IsExpanded as plain auto-properties that raise nothing themselves.
        /// </summary>
        public void OpenAllStyleReferences(uint styleID)
        {
            foreach (ControlCategory category in this.ControlCategories)
            {
                category.IsExpanded = false;
                foreach (Control control in category.Controls)
                {
                    control.IsExpanded = false;
                    foreach (ControlStyle cStyle in control.ControlStyles)
                    {
                        cStyle.IsExpanded = false;
                        foreach (AssociatedStyle aStyle in cStyle.AssociatedStyles)
                        {
                            if (aStyle.StyleID == styleID)
                            {
                                category.IsExpanded = true;
                                control.IsExpanded = true;
                                cStyle.IsExpanded = true;
                            }
                        }
                        cStyle.CallPropertyChanged("IsExpanded");
                    }
                    control.CallPropertyChanged("IsExpanded");
                }
                category.CallPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Removes every association with styleID from every slot, re-querying after each removal
        /// instead of removing inside a foreach. Each removed style is republished through
        /// RefreshStyleEvent, and RefreshStyleProperties runs for every slot, whether it was
        /// touched or not.
        /// </summary>
        public void DeleteStyleFromControlsByCategory(uint styleID)
        {
            foreach (ControlCategory category in this.ControlCategories)
            {
                foreach (Control control in category.Controls)
                {
                    foreach (ControlStyle cStyle in control.ControlStyles)
                    {
                        AssociatedStyle item = cStyle.AssociatedStyles.FirstOrDefault(aStyle => aStyle.StyleID == styleID);
                        while (item != null)
                        {
                            cStyle.AssociatedStyles.Remove(item);
                            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleEvent>().Publish(item.refStyle);
                             item = cStyle.AssociatedStyles.FirstOrDefault(aStyle => aStyle.StyleID == styleID);
                        }
                        // The theme has re-chosen the slot's default.
                        cStyle.RefreshStyleProperties();
                    }
                }
            }
            ((ApplicationViewModel)Application.Current.Properties["TheApp"]).RaisePropertyChanged("ShowControlTreeTip");
        }


        /// <summary>
        /// Rebuilds a slot's context-menu items just before the menu opens. The sender is expected
        /// to be a TextBlock whose DataContext is a ControlStyle.
        /// </summary>
        private void OnRefreshControlStyleMenuItems(object sender, ContextMenuEventArgs e)
        {
            var item = ((TextBlock)sender).DataContext;
            (item as ControlStyle).RefreshMenuItems();
        }

        /// <summary>
        /// In plain WPF drag feedback, only data carrying a List&lt;ThemeStyle&gt; gets the Link
        /// effect, and anything else shows None.
        /// </summary>
        private void OnControlStylesDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(List<ThemeStyle>)))
            {
                e.Effects = DragDropEffects.Link;
            }
        }

        /// <summary>
        /// Pastes a dropped List&lt;ThemeStyle&gt; into the ControlStyle behind the TextBlock.
        /// ShowControlTreeTip is raised even when the data is of another type.
        /// </summary>
        private void OnControlStylesDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(List<ThemeStyle>)))
            {
                var item = ((TextBlock)sender).DataContext;
                (item as ControlStyle).PasteStyles((List<ThemeStyle>)e.Data.GetData(typeof(List<ThemeStyle>)));
            }
            ((ApplicationViewModel)Application.Current.Properties["TheApp"]).RaisePropertyChanged("ShowControlTreeTip");
        }

        /// <summary>
        /// Opens the associated style for editing when the event comes from a selected TreeViewItem
        /// whose header is an AssociatedStyle. The event is marked handled even when refStyle is
        /// null, so the click goes no further.
        /// </summary>
        private void OnSelectStyleForEdit(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is TreeViewItem && (e.Source as TreeViewItem).IsSelected && (e.Source as TreeViewItem).Header is AssociatedStyle)
            {
                AssociatedStyle style = (AssociatedStyle)((TreeViewItem)e.Source).Header;
                ApplicationViewModel viewModel = ((ApplicationViewModel)Application.Current.Properties["TheApp"]);
                if (style.refStyle != null)
                {
                    viewModel.OpenStyleForEditing(style.refStyle);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// A selected Control focuses the property grid on its ThemeControl and targets it with no
        /// slot name. A ControlStyle targets its parent control with the slot name, and an
        /// AssociatedStyle focuses the grid on its ThemeStyle. A category or a null selection
        /// publishes nothing.
        /// </summary>
        private void OnSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ApplicationViewModel viewModel = ((ApplicationViewModel)Application.Current.Properties["TheApp"]);

            if (((TreeView)sender).SelectedItem is Control)
            {
                CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(((Control)((TreeView)sender).SelectedItem).refControl, null));
                CoreDataSingleton.Instance.EventAggregator.GetEvent<ControlStyleTargetSelectedEvent>().Publish(new ControlStyleTargetData(((Control)((TreeView)sender).SelectedItem).refControl, null));
            }
            else if (((TreeView)sender).SelectedItem is ControlStyle)
            {
                ControlStyle style = (ControlStyle)((TreeView)sender).SelectedItem;
                CoreDataSingleton.Instance.EventAggregator.GetEvent<ControlStyleTargetSelectedEvent>().Publish(new ControlStyleTargetData(style.parent.refControl, style.Name));
            }
            else if (((TreeView)sender).SelectedItem is AssociatedStyle)
            {
                CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(((AssociatedStyle)((TreeView)sender).SelectedItem).refStyle, null));
            }
        }

        public DelegateCommand ExpandAllCommand { get; set; }

        /// <summary>
        /// Expands every category, control and slot, leaving AssociatedStyle leaves untouched.
        /// Notices are raised by hand for each level.
        /// </summary>
        private void ExpandAllExecute(object sender)
        {
            foreach (ControlCategory category in this.ControlCategories)
            {
                category.IsExpanded = true;
                foreach (Control control in category.Controls)
                {
                    control.IsExpanded = true;
                    foreach (ControlStyle cStyle in control.ControlStyles)
                    {
                        cStyle.IsExpanded = true;
                        cStyle.CallPropertyChanged("IsExpanded");
                    }
                    control.CallPropertyChanged("IsExpanded");
                }
                category.CallPropertyChanged("IsExpanded");
            }
        }

        public DelegateCommand CollapseAllCommand { get; set; }

        /// <summary>
        /// Clears the same three levels that ExpandAllExecute sets, raising the same notices.
        /// </summary>
        private void CollapseAllExecute(object sender)
        {
            foreach (ControlCategory category in this.ControlCategories)
            {
                category.IsExpanded = false;
                foreach (Control control in category.Controls)
                {
                    control.IsExpanded = false;
                    foreach (ControlStyle cStyle in control.ControlStyles)
                    {
                        cStyle.IsExpanded = false;
                        cStyle.CallPropertyChanged("IsExpanded");
                    }
                    control.CallPropertyChanged("IsExpanded");
                }
                category.CallPropertyChanged("IsExpanded");
            }
        }


        /// <summary>
        /// For any other data or target, Effects is left as the drop handler supplied it.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            // A single Style or a List<Style> is accepted only over a ControlStyle target, the
            // only one Drop pastes into.
            if ((dropInfo.Data is Style || dropInfo.Data is List<Style>) && dropInfo.TargetItem is ControlStyle)
            {
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Turns a dropped Style, or each Style in a List&lt;Style&gt;, into its refStyle and
        /// pastes them into the target slot in one call. A list of three previews becomes a
        /// three-item pasteList in the same order.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is Style || dropInfo.Data is List<Style>)
            {
                if (dropInfo.TargetItem is ControlStyle)
                {
                    ControlStyle cStyle = dropInfo.TargetItem as ControlStyle;
                    List<ThemeStyle> pasteList = new List<ThemeStyle>();
                    if (dropInfo.Data is Style)
                    {
                        pasteList.Add(((Style)dropInfo.Data).refStyle);
                    }
                    else if (dropInfo.Data is List<Style>)
                    {
                        foreach (Style stylePreview in (dropInfo.Data as List<Style>))
                        {
                            pasteList.Add(stylePreview.refStyle);
                        }
                    }
                    cStyle.PasteStyles(pasteList);
                    // The slot is expanded after a paste so the new associations are visible, and
                    // the notice is raised only when the flag actually changes.
                    if (!cStyle.IsExpanded)
                    {
                        cStyle.IsExpanded = true;
                        cStyle.RaisePropertyChanged("IsExpanded");
                    }
                    ((ApplicationViewModel)Application.Current.Properties["TheApp"]).RaisePropertyChanged("ShowControlTreeTip");
                }
            }

        }
        /// <summary>
        /// Hover delay of 1000 ms before a node under a drag is expanded.
        /// </summary>
        TimeSpan _time = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// The pending expansion. While it is non-null, further DragOver events schedule nothing.
        /// </summary>
        DeferredAction _deferredAction;

        /// <summary>
        /// The first DragOver schedules ExpandAction after the hover delay. Later DragOver calls,
        /// even over another node, do nothing until DragLeave clears the field, which ExpandAction
        /// itself does not do.
        /// </summary>
        private void Template_DragOver(object sender, DragEventArgs e)
        {
            if (_deferredAction == null)
            {
                _deferredAction = DeferredAction.Create(() => ExpandAction(sender));
                _deferredAction.Defer(_time);
            }
        }

        /// <summary>
        /// Disposes the pending action and clears the field, so the next DragOver can schedule
        /// again.
        /// </summary>
        private void Template_DragLeave(object sender, DragEventArgs e)
        {
            if (_deferredAction == null)
                return;
            _deferredAction.Dispose();
            _deferredAction = null;
        }

        /// <summary>
        /// Expands the category or control behind the hovered TextBlock if it is collapsed. Any
        /// other DataContext, such as a slot, is left alone.
        /// </summary>
        private void ExpandAction(object sender)
        {
            TextBlock textBlock = sender as TextBlock;

            if (textBlock.DataContext is ControlCategory)
            {
                ControlCategory category = textBlock.DataContext as ControlCategory;
                if ((category != null) && (!category.IsExpanded))
                {
                    category.IsExpanded = true;
                    category.CallPropertyChanged("IsExpanded");
                }
            }
            else if (textBlock.DataContext is Control)
            {
                Control control = textBlock.DataContext as Control;
                if ((control != null) && (!control.IsExpanded))
                {
                    control.IsExpanded = true;
                    control.CallPropertyChanged("IsExpanded");
                }
            }
        }


        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// Selected associations are gathered across the whole tree first and acted on afterward,
        /// so the nested loops finish before any OnRemove call runs.
        /// </summary>
        private void DeleteExecute(object sender)
        {
            List<AssociatedStyle> styleList = new List<AssociatedStyle>();

            foreach (ControlCategory category in this.ControlCategories)
            {
                foreach (Control control in category.Controls)
                {
                    foreach (ControlStyle cStyle in control.ControlStyles)
                    {
                        foreach (AssociatedStyle aStyle in cStyle.AssociatedStyles)
                        {
                            if (aStyle.IsSelected)
                            {
                                styleList.Add(aStyle);
                            }
                        }
                    }
                }
            }

            foreach (AssociatedStyle aStyle in styleList)
            {
                aStyle.OnRemove(null);
            }
        }

        public DelegateCommand CtrlDCommand { get; set; }

        private void CtrlDExecute(object sender)
        {
            // The key binding sits on this tree, so the selection is read from it.
            object selItem = controlsList.SelectedItem;
            // Only an AssociatedStyle selection is made its slot's default. Any other node type,
            // or no selection, is ignored.
            if (selItem is AssociatedStyle)
            {
                ((AssociatedStyle)selItem).OnSetDefault(null);
            }
        }
    }

    /// <summary>
    /// Top-level tree node. Its properties are plain auto-properties, so callers raise change
    /// notices through CallPropertyChanged after changing them.
    /// </summary>
    public class ControlCategory : ViewModelBase
    {
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public bool IsExpanded { get; set; }


        public void CallPropertyChanged(string prop)
        {
            this.RaisePropertyChanged(prop);
        }

        private ObservableCollection<Control> _controls = null;
        public ObservableCollection<Control> Controls { get { if (_controls == null) { _controls = new ObservableCollection<Control>(); } return _controls; } }


        /// <summary>
        /// Used for the placeholder category, whose name is assigned afterward.
        /// </summary>
        public ControlCategory()
        {
        }

        public ControlCategory(string name)
        {
            this.Name = name;
        }
    }

    /// <summary>
    /// Second-level node wrapping one ThemeControl through refControl. Each derived property falls
    /// back to a fixed value when refControl is null: Name becomes Invalid Control and the three
    /// flags become false.
    /// </summary>
    public class Control : ViewModelBase
    {
        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }

        public string Name { get { if (this.refControl != null) { return (this.refControl.NameAttribute); } else { return (@"Invalid Control"); } } }
        public bool IsInstalled { get { return ((this.refControl != null) ? (this.refControl.IsInstalled) : (false)); } }
        public bool WillCompile { get { return ((this.refControl != null) ? (this.refControl.WillCompile) : (false)); } }
        public bool IsInconsistent { get { return ((this.refControl != null) ? (!this.refControl.IsConsistent) : (false)); } }


        /// <summary>
        /// Set during the tree rebuild, either to the theme control's bitmap or to the
        /// missing-image fallback.
        /// </summary>
        public Imaging.ColourKeyBitmap Thumbnail { get; set; }


        private ObservableCollection<ControlStyle> _controlStyles = null;
        public ObservableCollection<ControlStyle> ControlStyles { get { if (_controlStyles == null) { _controlStyles = new ObservableCollection<ControlStyle>(); } return _controlStyles; } }
        /// <summary>
        /// A public field, so assigning it raises no notice. The derived properties above read it
        /// each time they are asked.
        /// </summary>
        public ThemeControl refControl;


        public Control()
        {
            // Delete is enabled only for controls that are not installed, and UpdateStructure only
            // for inconsistent ones. SetCompile has no can-execute check.
            this.SetCompileCommand = new DelegateCommand(this.SetCompileExecute);
            this.DeleteCommand = new DelegateCommand(this.DeleteExecute, this.DeleteCanExecute);
            this.UpdateStructureCommand = new DelegateCommand(this.UpdateStructureExecute, this.UpdateStructureCanExecute);
        }


        public void CallPropertyChanged(string prop)
        {
            this.RaisePropertyChanged(prop);
        }


        public DelegateCommand SetCompileCommand { get; set; }

        /// <summary>
        /// Toggles the flag on the ThemeControl itself and then notifies through this wrapper. A
        /// non-null refControl is required.
        /// </summary>
        private void SetCompileExecute(object sender)
        {
            refControl.WillCompile = !refControl.WillCompile;
             RaisePropertyChanged("WillCompile");
        }


        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// Removes the ThemeControl from the current theme and asks for a rebuild, which discards
        /// this wrapper along with the rest of the tree.
        /// </summary>
        private void DeleteExecute(object sender)
        {
            ((ApplicationViewModel)Application.Current.Properties["TheApp"]).CurrentTheme.Controls.Remove(refControl);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshControlsListEvent>().Publish(false);
        }

        private bool DeleteCanExecute(object sender)
        {
            return (!this.IsInstalled);
        }


        public DelegateCommand UpdateStructureCommand { get; set; }

        /// <summary>
        /// Works on CoreDataSingleton.ThemeContext rather than the view model's CurrentTheme.
        /// Confirmation is asked only when the update would lose applied style data, and answering
        /// No changes nothing.
        /// </summary>
        private void UpdateStructureExecute(object sender)
        {
            Theme theme = CoreDataSingleton.Instance.ThemeContext;

            if (theme.IsDataLossOnUpdateControlStructure(this.refControl))
            {
                if (MessageDialog.Show("Possible Data Loss!", "Updating the theme control structure will result in applied style infomation being lost.", "This may be redundant information, but the operation cannot be undone.\n\nDo you want to proceed?", MessageIcon.Warning, MessageButton.YesNo, null) == MessageButton.No)
                {
                    return;
                }
            }

            theme.UpdateControlStructure(this.refControl);

            // IsInconsistent is announced on this wrapper before the rebuild replaces it, and
            // UpdateStructureCanExecute reads the same value.
            this.RaisePropertyChanged("IsInconsistent");

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshControlsListEvent>().Publish(false);
        }

        private bool UpdateStructureCanExecute(object sender)
        {
            return (this.IsInconsistent);
        }
    }

}
