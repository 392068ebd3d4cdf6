// Stand-in for the AvalonDock docking library (Xceed.Wpf.AvalonDock), which no registry here serves:
// only the layout members the program uses. The DockingManager builds the views these models show.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Base of everything a layout panel holds.
    /// </summary>
    public abstract class LayoutElement
    {
    }

    /// <summary>
    /// Top of a layout: the panel that holds every pane.
    /// </summary>
    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement
    {
        public LayoutPanel RootPanel { get; set; }
    }

    /// <summary>
    /// Lays its children side by side (Horizontal) or one above another, with splitters between them.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutPanel : LayoutElement
    {
        private readonly ObservableCollection<LayoutElement> _children = new ObservableCollection<LayoutElement>();

        public Orientation Orientation { get; set; }

        public ObservableCollection<LayoutElement> Children
        {
            get { return _children; }
        }
    }

    /// <summary>
    /// A tabbed pane of anchorables. DockWidth is the pane's width in a horizontal panel.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutAnchorablePane : LayoutElement
    {
        private readonly ObservableCollection<LayoutAnchorable> _children = new ObservableCollection<LayoutAnchorable>();

        public LayoutAnchorablePane()
        {
            DockWidth = new GridLength(1.0, GridUnitType.Star);
        }

        public GridLength DockWidth { get; set; }

        public ObservableCollection<LayoutAnchorable> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The tab control that shows this pane, once the layout is shown.
        /// </summary>
        internal TabControl View { get; set; }

        /// <summary>
        /// A pane with no visible anchorable collapses to nothing, keeping its width for when one is
        /// shown again.
        /// </summary>
        internal void FitView()
        {
            bool empty = View.Items.Count == 0;
            View.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;

            var grid = View.Parent as Grid;
            if (grid == null || grid.ColumnDefinitions.Count == 0)
            {
                return;
            }

            ColumnDefinition column = grid.ColumnDefinitions[Grid.GetColumn(View)];
            if (empty && !column.Width.IsAuto)
            {
                DockWidth = column.Width;
                column.Width = GridLength.Auto;
            }
            else if (!empty && column.Width.IsAuto)
            {
                column.Width = DockWidth;
            }
        }
    }

    /// <summary>
    /// The pane that shows the DockingManager's documents.
    /// </summary>
    public class LayoutDocumentPane : LayoutElement
    {
    }

    /// <summary>
    /// Something shown in a tab: Title heads the tab and Content fills it.
    /// </summary>
    [ContentProperty("Content")]
    public abstract class LayoutContent : LayoutElement
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    /// <summary>
    /// A document made by the DockingManager for one item of its DocumentsSource.
    /// </summary>
    public class LayoutDocument : LayoutContent
    {
    }

    /// <summary>
    /// A tool window in an anchorable pane; Hide takes its tab out of the pane and Show puts it back.
    /// </summary>
    public class LayoutAnchorable : LayoutContent
    {
        public bool IsHidden { get; private set; }

        /// <summary>
        /// The pane and tab that show this anchorable, once the layout is shown.
        /// </summary>
        internal LayoutAnchorablePane Pane { get; set; }

        internal TabItem Tab { get; set; }

        public void Hide()
        {
            if (IsHidden)
            {
                return;
            }

            IsHidden = true;
            if (Pane != null)
            {
                Pane.View.Items.Remove(Tab);
                Pane.FitView();
            }
        }

        /// <summary>
        /// Puts the tab back in its place among the pane's visible anchorables, and selects it.
        /// </summary>
        public void Show()
        {
            if (!IsHidden)
            {
                return;
            }

            IsHidden = false;
            if (Pane != null)
            {
                Pane.View.Items.Insert(Pane.Children.TakeWhile(a => a != this).Count(a => !a.IsHidden), Tab);
                Tab.IsSelected = true;
                Pane.FitView();
            }
        }
    }
}
