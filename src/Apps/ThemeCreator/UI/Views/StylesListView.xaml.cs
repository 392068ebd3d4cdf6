using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{
    /// <summary>
    /// Interaction logic for StylesListView.xaml
    /// </summary>
    public partial class StylesListView : UserControl
    {
        /// <summary>
        /// One entry for every style of the open theme; the list binds to this instance.
        /// </summary>
        public ObservableCollection<Style> Styles { get; } = new ObservableCollection<Style>();

        public StylesListView()
        {
            // The commands exist before the XAML binds to them.
            this.NewCommand = new DelegateCommand(this.NewExecute, this.NewCanExecute);
            this.DeleteCommand = new DelegateCommand(this.DeleteExecute, this.SelectionCanExecute);
            this.CopyCommand = new DelegateCommand(this.CopyExecute, this.SelectionCanExecute);
            this.ShowUsageCommand = new DelegateCommand(this.ShowUsageExecute, this.ShowUsageCanExecute);

            InitializeComponent();

            // The tip depends on the theme's style count, which changes whenever this list does.
            Styles.CollectionChanged += (sender, e) => ((ApplicationViewModel)Application.Current.Properties["TheApp"]).RaisePropertyChanged("ShowStyleListTip");

            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStyleEvent>().Subscribe(OnRefreshStyle, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStylesListEvent>().Subscribe(OnRefreshStylesList, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        /// <summary>
        /// Rebuilds the list from the theme's styles, ordered by id. With no theme the list is empty.
        /// A style that had a row keeps its marks of an open document, since documents can stay open.
        /// </summary>
        public void UpdateStyles()
        {
            List<Style> oldRows = Styles.ToList();
            Styles.Clear();

            Theme theme = CoreDataSingleton.Instance.ThemeContext;
            if (theme != null)
            {
                foreach (ThemeStyle themeStyle in theme.Styles.OrderBy(s => s.UIDAttribute))
                {
                    Style oldRow = oldRows.FirstOrDefault(row => row.refStyle == themeStyle);
                    Styles.Add(new Style { refStyle = themeStyle, IsReferenced = theme.IsStyleInUse(themeStyle.UIDAttribute),
                                           IsStyleInUse = oldRow != null && oldRow.IsStyleInUse, IsStyleOpened = oldRow != null && oldRow.IsStyleOpened });
                }
            }

            NewCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Published after a style is linked to or unlinked from a slot, renamed or given a new id.
        /// A style with no row (one just deleted) is ignored.
        /// </summary>
        private void OnRefreshStyle(ThemeStyle themeStyle)
        {
            Style style = Styles.FirstOrDefault(item => item.refStyle == themeStyle);
            if (style != null)
            {
                style.Refresh();
            }
        }

        /// <summary>
        /// A rebuild replaces every row. Otherwise every row is refreshed and marked when one of its
        /// states uses HighlightImageRef; with no image the marks are cleared.
        /// </summary>
        private void OnRefreshStylesList(RefreshStylesListData data)
        {
            if (data.RebuildList)
            {
                UpdateStyles();
                return;
            }

            foreach (Style style in Styles)
            {
                style.Refresh();
                style.IsHighlighted = (data.HighlightImageRef != null) && style.refStyle.States.Any(state => state.ImageFilename == data.HighlightImageRef);
            }
        }

        /// <summary>
        /// One selected style gets the property grid's focus, as a style selected in the controls
        /// tree does.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeleteCommand.RaiseCanExecuteChanged();
            CopyCommand.RaiseCanExecuteChanged();
            ShowUsageCommand.RaiseCanExecuteChanged();

            if (stylesList.SelectedItems.Count == 1)
            {
                CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(((Style)stylesList.SelectedItem).refStyle, null));
            }
        }

        private void OnOpenStyle(object sender, MouseButtonEventArgs e)
        {
            ApplicationViewModel viewModel = ((ApplicationViewModel)Application.Current.Properties["TheApp"]);
            viewModel.OpenStyleForEditing(((Style)((ListViewItem)sender).Content).refStyle);
            e.Handled = true;
        }

        private bool SelectionCanExecute(object sender)
        {
            return (stylesList.SelectedItems.Count > 0);
        }

        public DelegateCommand NewCommand { get; set; }

        /// <summary>
        /// The new style takes id 1, or one past the highest id when 1 is taken, and the first free
        /// copy of the name "Style". Its row is placed by id and selected.
        /// </summary>
        private void NewExecute(object sender)
        {
            ApplicationViewModel viewModel = ((ApplicationViewModel)Application.Current.Properties["TheApp"]);

            if (viewModel.BlockInDemoMode("Style creation prohibited."))
                return;

            Theme theme = viewModel.CurrentTheme;
            ThemeStyle themeStyle = new ThemeStyle(theme);
            themeStyle.NameAttribute = theme.GetUniqueStyleName("Style");
            themeStyle.UIDAttribute = theme.GetUniqueStyleID(1);
            theme.AddStyle(themeStyle);

            Style style = new Style { refStyle = themeStyle };
            Styles.Insert(Styles.Count(item => item.StyleID < themeStyle.UIDAttribute), style);
            stylesList.SelectedItem = style;
            stylesList.ScrollIntoView(style);
        }

        private bool NewCanExecute(object sender)
        {
            // CheckDemoModeBlock needs a theme.
            return (CoreDataSingleton.Instance.ThemeContext != null);
        }

        public DelegateCommand DeleteCommand { get; set; }

        /// <summary>
        /// A style that a control uses is deleted only when the user agrees after seeing where it is
        /// used. Each deleted style leaves the theme, every slot of the tree and its open document.
        /// </summary>
        private void DeleteExecute(object sender)
        {
            ApplicationViewModel viewModel = ((ApplicationViewModel)Application.Current.Properties["TheApp"]);
            Theme theme = viewModel.CurrentTheme;

            foreach (Style style in stylesList.SelectedItems.Cast<Style>().ToList())
            {
                uint styleID = style.StyleID;

                if (theme.IsStyleInUse(styleID))
                {
                    if (MessageDialog.Show("Style In Use", "The style '" + style.Name + "' is used by these controls:", theme.EnumerateStyleUsage(styleID) + "\nDeleting it removes it from them. Do you want to delete it?", MessageIcon.Warning, MessageButton.YesNo) != MessageButton.Yes)
                        continue;
                }

                theme.DeleteStyleFromTheme(styleID);
                viewModel.ControlsByCategory.DeleteStyleFromControlsByCategory(styleID);
                viewModel.RemoveStyleDocumentIfOpen(styleID);
                Styles.Remove(style);
            }

            // The property grid may be showing a deleted style.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Publish(new PropertyGridFocusData(null, null));
        }

        public DelegateCommand CopyCommand { get; set; }

        /// <summary>
        /// The controls tree's Paste reads the styles back as a List&lt;ThemeStyle&gt;.
        /// </summary>
        private void CopyExecute(object sender)
        {
            List<ThemeStyle> copyList = stylesList.SelectedItems.Cast<Style>().Select(item => item.refStyle).ToList();
            Clipboard.SetDataObject(new DataObject(typeof(List<ThemeStyle>), copyList));
        }

        public DelegateCommand ShowUsageCommand { get; set; }

        /// <summary>
        /// The controls tree collapses and opens only the slots that use the selected style.
        /// </summary>
        private void ShowUsageExecute(object sender)
        {
            ((ApplicationViewModel)Application.Current.Properties["TheApp"]).ControlsByCategory.OpenAllStyleReferences(((Style)stylesList.SelectedItem).StyleID);
        }

        private bool ShowUsageCanExecute(object sender)
        {
            return (stylesList.SelectedItems.Count == 1);
        }
    }

    /// <summary>
    /// List wrapper around a ThemeStyle, marking whether the style is being edited.
    /// </summary>
    public class Style : ViewModelBase
    {
        private bool _isStyleInUse;
        private bool _isStyleOpened;
        private bool _isReferenced;
        private bool _isHighlighted;

        public ThemeStyle refStyle;

        public uint StyleID { get { return refStyle.UIDAttribute; } }
        public string Name { get { return refStyle.NameAttribute; } }

        /// <summary>
        /// The style is shown in the focused document.
        /// </summary>
        public bool IsStyleInUse
        {
            get { return _isStyleInUse; }
            set { _isStyleInUse = value; RaisePropertyChanged("IsStyleInUse"); }
        }

        /// <summary>
        /// The style is open in a document that does not have the focus.
        /// </summary>
        public bool IsStyleOpened
        {
            get { return _isStyleOpened; }
            set { _isStyleOpened = value; RaisePropertyChanged("IsStyleOpened"); }
        }

        /// <summary>
        /// A slot of a control lists the style (Theme.IsStyleInUse).
        /// </summary>
        public bool IsReferenced
        {
            get { return _isReferenced; }
            set { _isReferenced = value; RaisePropertyChanged("IsReferenced"); }
        }

        /// <summary>
        /// A state of the style uses the image named by a RefreshStylesListEvent.
        /// </summary>
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { _isHighlighted = value; RaisePropertyChanged("IsHighlighted"); }
        }

        /// <summary>
        /// The style's document was closed.
        /// </summary>
        public void StyleClosed()
        {
            IsStyleInUse = false;
            IsStyleOpened = false;
        }

        /// <summary>
        /// Reads the style's name, id and use by the theme's controls again.
        /// </summary>
        public void Refresh()
        {
            IsReferenced = CoreDataSingleton.Instance.ThemeContext.IsStyleInUse(StyleID);
            RaisePropertyChanged("Name");
            RaisePropertyChanged("StyleID");
        }
    }
}
