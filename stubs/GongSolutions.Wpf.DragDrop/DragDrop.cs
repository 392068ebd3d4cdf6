// Stand-in for the GongSolutions.Wpf.DragDrop library (no registry here serves it): only the
// members the program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Attached properties that make an ItemsControl a drag source or a drop target. The dragged
    /// data is the pressed item, or a List&lt;T&gt; of the selected items when several are selected.
    /// </summary>
    public static class DragDrop
    {
        internal const string DataFormatName = "GongSolutions.Wpf.DragDrop";

        /// <summary>
        /// The item pressed on a drag source; kept until the button is released or the drag ends.
        /// </summary>
        internal static DragInfo CurrentDragInfo;

        /// <summary>
        /// Set when a press on an already selected item was held back to keep the multi-selection;
        /// the selection then changes on release if no drag happened.
        /// </summary>
        private static bool _clickDeferred;
        private static DropTargetAdorner _adorner;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_MouseDown;
            element.PreviewMouseLeftButtonUp -= DragSource_MouseUp;
            element.PreviewMouseMove -= DragSource_MouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_MouseDown;
                element.PreviewMouseLeftButtonUp += DragSource_MouseUp;
                element.PreviewMouseMove += DragSource_MouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragEnter -= DropTarget_DragOver;
            element.DragOver -= DropTarget_DragOver;
            element.DragLeave -= DropTarget_DragLeave;
            element.Drop -= DropTarget_Drop;
            if ((bool)e.NewValue)
            {
                element.DragEnter += DropTarget_DragOver;
                element.DragOver += DropTarget_DragOver;
                element.DragLeave += DropTarget_DragLeave;
                element.Drop += DropTarget_Drop;
            }
        }

        #region Drag source
        private static void DragSource_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CurrentDragInfo = null;
            _clickDeferred = false;

            ItemsControl source = sender as ItemsControl;
            if (source == null || e.ClickCount != 1)
                return;
            UIElement container = GetItemContainer(source, e.OriginalSource as DependencyObject);
            if (container == null)
                return;

            ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(container);
            CurrentDragInfo = new DragInfo(source, owner.ItemContainerGenerator.ItemFromContainer(container),
                owner.ItemContainerGenerator.IndexFromContainer(container), e.GetPosition(source));

            // A plain press on one of several selected items would select it alone, so that the
            // selection could never be dragged: the press is held back until the button is released.
            ListBox list = source as ListBox;
            if (list != null && list.SelectedItems.Count > 1 && list.SelectedItems.Contains(CurrentDragInfo.SourceItem)
                && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == ModifierKeys.None)
            {
                _clickDeferred = true;
                e.Handled = true;
            }
        }

        private static void DragSource_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_clickDeferred && CurrentDragInfo != null && CurrentDragInfo.VisualSource == sender)
            {
                ListBox list = (ListBox)sender;
                list.UnselectAll();
                list.SelectedItem = CurrentDragInfo.SourceItem;
            }
            CurrentDragInfo = null;
            _clickDeferred = false;
        }

        private static void DragSource_MouseMove(object sender, MouseEventArgs e)
        {
            DragInfo dragInfo = CurrentDragInfo;
            if (dragInfo == null || dragInfo.VisualSource != sender || e.LeftButton != MouseButtonState.Pressed)
                return;

            Point position = e.GetPosition(dragInfo.VisualSource);
            if (Math.Abs(position.X - dragInfo.StartPosition.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - dragInfo.StartPosition.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            try
            {
                System.Windows.DragDrop.DoDragDrop(dragInfo.VisualSource, new DataObject(DataFormatName, GetDragData(dragInfo)),
                    DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                CurrentDragInfo = null;
                _clickDeferred = false;
                RemoveAdorner();
            }
        }

        /// <summary>
        /// The pressed item alone, or, when it is one of several selected items, a List&lt;T&gt;
        /// of the selected items in list order, T being the most derived type they all share.
        /// </summary>
        private static object GetDragData(DragInfo dragInfo)
        {
            ListBox list = dragInfo.VisualSource as ListBox;
            if (list == null || list.SelectedItems.Count < 2 || !list.SelectedItems.Contains(dragInfo.SourceItem))
                return dragInfo.SourceItem;

            List<object> items = list.Items.Cast<object>().Where(list.SelectedItems.Contains).ToList();
            Type itemType = items[0].GetType();
            while (!items.All(itemType.IsInstanceOfType))
                itemType = itemType.BaseType;

            IList data = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (object item in items)
                data.Add(item);
            return data;
        }
        #endregion

        #region Drop target
        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            // With no DropHandler set, this stub ignores the drag and later the drop. The library
            // instead falls back to its default drop handler, which moves or copies items between
            // collections.
            IDropTarget handler = GetDropHandler((UIElement)sender);
            if (handler == null)
                return;

            DropInfo dropInfo = new DropInfo((UIElement)sender, e);
            handler.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            ShowAdorner(dropInfo);
        }

        private static void DropTarget_DragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            e.Handled = true;
        }

        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            IDropTarget handler = GetDropHandler((UIElement)sender);
            if (handler == null)
                return;

            handler.Drop(new DropInfo((UIElement)sender, e));
            e.Handled = true;
        }

        private static void ShowAdorner(DropInfo dropInfo)
        {
            if (_adorner != null && (_adorner.GetType() != dropInfo.DropTargetAdorner || _adorner.AdornedElement != dropInfo.VisualTarget))
                RemoveAdorner();
            if (dropInfo.DropTargetAdorner == null)
                return;

            if (_adorner == null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(dropInfo.VisualTarget);
                if (layer == null)
                    return;
                _adorner = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, dropInfo.VisualTarget);
                _adorner.DropInfo = dropInfo;
                layer.Add(_adorner);
                return;
            }
            _adorner.DropInfo = dropInfo;
            _adorner.InvalidateVisual();
        }

        private static void RemoveAdorner()
        {
            if (_adorner == null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_adorner.AdornedElement);
            if (layer != null)
                layer.Remove(_adorner);
            _adorner = null;
        }
        #endregion

        /// <summary>
        /// The item container of <paramref name="owner"/> (for a TreeView, the innermost
        /// TreeViewItem) that holds <paramref name="element"/>, or null over empty space.
        /// </summary>
        internal static UIElement GetItemContainer(ItemsControl owner, DependencyObject element)
        {
            while (element != null && element != owner)
            {
                ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(element);
                if (parent == owner || (parent is TreeViewItem && owner is TreeView))
                    return element as UIElement;
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// True when the panel that lays out the container stacks its items left to right.
        /// </summary>
        internal static bool IsHorizontal(UIElement container)
        {
            DependencyObject panel = VisualTreeHelper.GetParent(container);
            if (panel is StackPanel)
                return ((StackPanel)panel).Orientation == Orientation.Horizontal;
            if (panel is VirtualizingStackPanel)
                return ((VirtualizingStackPanel)panel).Orientation == Orientation.Horizontal;
            return panel is WrapPanel && ((WrapPanel)panel).Orientation == Orientation.Horizontal;
        }
    }
}
