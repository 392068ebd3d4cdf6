// Stand-in for the AvalonDock docking library (Xceed.Wpf.AvalonDock), which no registry here serves:
// only the members the program uses, shown with plain WPF panels, tab controls and grid splitters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// Shows a layout of tabbed panes. The views are built as soon as Layout is set, so the
    /// anchorables' content is in the logical tree (and inherits DataContext) from then on. The
    /// document pane holds one tab per DocumentsSource item, shown through LayoutItemTemplate and
    /// headed through DocumentHeaderTemplate, whose DataContext is the LayoutDocument (so
    /// {Binding Content.Name} reads the item).
    /// </summary>
    [ContentProperty("Layout")]
    public class DockingManager : Control
    {
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            "Layout", typeof(LayoutRoot), typeof(DockingManager), new FrameworkPropertyMetadata(null, OnLayoutChanged));

        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(
            "DocumentsSource", typeof(IEnumerable), typeof(DockingManager), new FrameworkPropertyMetadata(null, OnDocumentsSourceChanged));

        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(
            "ActiveContent", typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActiveContentChanged));

        public static readonly DependencyProperty LayoutItemTemplateProperty = DependencyProperty.Register(
            "LayoutItemTemplate", typeof(DataTemplate), typeof(DockingManager), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty DocumentHeaderTemplateProperty = DependencyProperty.Register(
            "DocumentHeaderTemplate", typeof(DataTemplate), typeof(DockingManager), new FrameworkPropertyMetadata(null));

        private FrameworkElement _view;
        private TabControl _documentsView;
        private readonly List<LayoutAnchorable> _anchorables = new List<LayoutAnchorable>();

        /// <summary>
        /// Raised when the user closes a document tab (not when an item leaves DocumentsSource). The
        /// item stays in DocumentsSource: the handler removes it.
        /// </summary>
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        public LayoutRoot Layout
        {
            get { return (LayoutRoot)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        /// <summary>
        /// The item of the selected document, or the Content of the anchorable the keyboard focus is in.
        /// </summary>
        public object ActiveContent
        {
            get { return GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        public DataTemplate LayoutItemTemplate
        {
            get { return (DataTemplate)GetValue(LayoutItemTemplateProperty); }
            set { SetValue(LayoutItemTemplateProperty, value); }
        }

        public DataTemplate DocumentHeaderTemplate
        {
            get { return (DataTemplate)GetValue(DocumentHeaderTemplateProperty); }
            set { SetValue(DocumentHeaderTemplateProperty, value); }
        }

        protected override int VisualChildrenCount
        {
            get { return _view == null ? 0 : 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return (_view == null ? new object[0] : new object[] { _view }).GetEnumerator(); }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _view;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (_view == null)
            {
                return new Size();
            }

            _view.Measure(constraint);
            return _view.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (_view != null)
            {
                _view.Arrange(new Rect(arrangeBounds));
            }

            return arrangeBounds;
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            if (manager._view != null)
            {
                manager.RemoveVisualChild(manager._view);
                manager.RemoveLogicalChild(manager._view);
            }

            manager._documentsView = null;
            manager._anchorables.Clear();
            LayoutRoot layout = (LayoutRoot)e.NewValue;
            manager._view = layout == null || layout.RootPanel == null ? null : manager.BuildPanel(layout.RootPanel);
            if (manager._view != null)
            {
                manager.AddLogicalChild(manager._view);
                manager.AddVisualChild(manager._view);
            }

            manager.ResetDocuments();
            manager.InvalidateMeasure();
        }

        private static void OnDocumentsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            var oldSource = e.OldValue as INotifyCollectionChanged;
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= manager.OnDocumentsChanged;
            }

            var newSource = e.NewValue as INotifyCollectionChanged;
            if (newSource != null)
            {
                newSource.CollectionChanged += manager.OnDocumentsChanged;
            }

            manager.ResetDocuments();
        }

        /// <summary>
        /// Selects the document tab of the new value, if it has one.
        /// </summary>
        private static void OnActiveContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TabItem tab = ((DockingManager)d).FindDocument(e.NewValue);
            if (tab != null)
            {
                tab.IsSelected = true;
            }
        }

        /// <summary>
        /// Builds a grid of the panel's children, each in its own column (row when vertical) with a
        /// splitter between neighbours. Anchorable panes take their DockWidth, the rest share the space.
        /// </summary>
        private FrameworkElement BuildPanel(LayoutPanel panel)
        {
            var grid = new Grid();
            bool horizontal = panel.Orientation == Orientation.Horizontal;
            for (int i = 0; i < panel.Children.Count; i++)
            {
                if (i > 0)
                {
                    var splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        ResizeDirection = horizontal ? GridResizeDirection.Columns : GridResizeDirection.Rows,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Width = horizontal ? 5 : double.NaN,
                        Height = horizontal ? double.NaN : 5
                    };
                    AddCell(grid, splitter, GridLength.Auto, horizontal);
                }

                LayoutElement child = panel.Children[i];
                var anchorablePane = child as LayoutAnchorablePane;
                GridLength length = horizontal && anchorablePane != null ? anchorablePane.DockWidth : new GridLength(1.0, GridUnitType.Star);
                AddCell(grid, Build(child), length, horizontal);
                if (anchorablePane != null)
                {
                    anchorablePane.FitView();
                }
            }

            return grid;
        }

        private static void AddCell(Grid grid, UIElement element, GridLength length, bool horizontal)
        {
            if (horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
                Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
                Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            }

            grid.Children.Add(element);
        }

        private FrameworkElement Build(LayoutElement element)
        {
            var panel = element as LayoutPanel;
            if (panel != null)
            {
                return BuildPanel(panel);
            }

            var view = new TabControl();
            view.SelectionChanged += OnPaneSelectionChanged;
            view.AddHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnPaneGotKeyboardFocus), true);

            var anchorablePane = element as LayoutAnchorablePane;
            if (anchorablePane == null)
            {
                if (_documentsView == null)
                {
                    _documentsView = view;
                }

                return view;
            }

            view.TabStripPlacement = Dock.Bottom;
            anchorablePane.View = view;
            foreach (LayoutAnchorable anchorable in anchorablePane.Children)
            {
                anchorable.Pane = anchorablePane;
                anchorable.Tab = new TabItem { Header = anchorable.Title, Content = anchorable.Content, Tag = anchorable, AllowDrop = true };
                // A drag that hovers over a tab brings that tab forward, so that a drag can reach
                // the pane behind it (for example from the styles list to the controls tree).
                anchorable.Tab.DragEnter += (sender, e) => ((TabItem)sender).IsSelected = true;
                if (!anchorable.IsHidden)
                {
                    view.Items.Add(anchorable.Tab);
                }

                _anchorables.Add(anchorable);
            }

            return view;
        }

        private void OnDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_documentsView == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ResetDocuments();
                return;
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    TabItem tab = FindDocument(item);
                    if (tab != null)
                    {
                        _documentsView.Items.Remove(tab);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    AddDocument(item);
                }
            }
        }

        private void ResetDocuments()
        {
            if (_documentsView == null)
            {
                return;
            }

            _documentsView.Items.Clear();
            if (DocumentsSource != null)
            {
                foreach (object item in DocumentsSource)
                {
                    AddDocument(item);
                }
            }
        }

        /// <summary>
        /// Adds a tab for the item: the header is the LayoutDocument through DocumentHeaderTemplate
        /// plus a close button, the body is the item through LayoutItemTemplate.
        /// </summary>
        private void AddDocument(object item)
        {
            var document = new LayoutDocument { Content = item };

            var header = new ContentPresenter { Content = document, VerticalAlignment = VerticalAlignment.Center };
            header.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("DocumentHeaderTemplate") { Source = this });
            var close = new Button
            {
                Content = "\u00D7",
                ToolTip = "Close",
                Focusable = false,
                Margin = new Thickness(4, 0, 0, 0),
                Padding = new Thickness(3, 0, 3, 0),
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent
            };
            var headerPanel = new StackPanel { Orientation = Orientation.Horizontal };
            headerPanel.Children.Add(header);
            headerPanel.Children.Add(close);

            var body = new ContentPresenter { Content = item };
            body.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("LayoutItemTemplate") { Source = this });

            var tab = new TabItem { Header = headerPanel, Content = body, Tag = document };
            close.Click += (sender, e) => CloseDocument(tab);
            _documentsView.Items.Add(tab);
        }

        /// <summary>
        /// The user closed a tab: the tab goes first, then DocumentClosed is raised with the document,
        /// whose Content is still the item.
        /// </summary>
        private void CloseDocument(TabItem tab)
        {
            _documentsView.Items.Remove(tab);

            var handler = DocumentClosed;
            if (handler != null)
            {
                handler(this, new DocumentClosedEventArgs((LayoutDocument)tab.Tag));
            }
        }

        private TabItem FindDocument(object item)
        {
            if (_documentsView == null)
            {
                return null;
            }

            return _documentsView.Items.Cast<TabItem>().FirstOrDefault(tab => Equals(((LayoutDocument)tab.Tag).Content, item));
        }

        /// <summary>
        /// A pane that holds the keyboard focus makes its selected tab the active content. The
        /// document pane does so also when no anchorable is active, so that removing the selected
        /// document hands the activity on to the next one (or to nothing).
        /// </summary>
        private void OnPaneSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var view = (TabControl)sender;
            if (e.OriginalSource != view)
            {
                return;
            }

            if (view.IsKeyboardFocusWithin || (view == _documentsView && !_anchorables.Any(a => Equals(a.Content, ActiveContent))))
            {
                Activate(view);
            }
        }

        private void OnPaneGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Activate((TabControl)sender);
        }

        private void Activate(TabControl view)
        {
            var tab = view.SelectedItem as TabItem;
            SetCurrentValue(ActiveContentProperty, tab == null ? null : ((LayoutContent)tab.Tag).Content);
        }
    }
}
