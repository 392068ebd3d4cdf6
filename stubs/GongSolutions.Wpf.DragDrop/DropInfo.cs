// Stand-in for the GongSolutions.Wpf.DragDrop library (no registry here serves it): only the
// members the program calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Implemented by the object set as DragDrop.DropHandler.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Called on drag enter and drag over; set Effects (and DropTargetAdorner) to accept.
        /// </summary>
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// What is being dragged, and where over the target.
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged item, a List&lt;T&gt; of items, or the IDataObject for data from elsewhere.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The data item under the mouse, or null over empty space.
        /// </summary>
        object TargetItem { get; }

        /// <summary>
        /// DropTargetAdorners.Insert or .Highlight, or null for no adorner.
        /// </summary>
        Type DropTargetAdorner { get; set; }

        DragDropEffects Effects { get; set; }

        DragDropKeyStates KeyStates { get; }

        /// <summary>
        /// The target item's index, plus one in its lower half; the item count over empty space.
        /// </summary>
        int InsertIndex { get; }

        /// <summary>
        /// The drag that started in this program, or null.
        /// </summary>
        IDragInfo DragInfo { get; }
    }

    /// <summary>
    /// Where a drag started.
    /// </summary>
    public interface IDragInfo
    {
        /// <summary>
        /// The pressed item's index in its ItemsControl.
        /// </summary>
        int SourceIndex { get; }
    }

    /// <summary>
    /// The adorner types a drop handler can ask for.
    /// </summary>
    public static class DropTargetAdorners
    {
        /// <summary>
        /// A line where the items would be inserted.
        /// </summary>
        public static Type Insert
        {
            get { return typeof(DropTargetInsertionAdorner); }
        }

        /// <summary>
        /// A frame around the target item.
        /// </summary>
        public static Type Highlight
        {
            get { return typeof(DropTargetHighlightAdorner); }
        }
    }

    internal sealed class DragInfo : IDragInfo
    {
        public DragInfo(ItemsControl visualSource, object sourceItem, int sourceIndex, Point startPosition)
        {
            VisualSource = visualSource;
            SourceItem = sourceItem;
            SourceIndex = sourceIndex;
            StartPosition = startPosition;
        }

        public ItemsControl VisualSource { get; private set; }
        public object SourceItem { get; private set; }
        public int SourceIndex { get; private set; }
        public Point StartPosition { get; private set; }
    }

    internal sealed class DropInfo : IDropInfo
    {
        public DropInfo(UIElement visualTarget, DragEventArgs e)
        {
            VisualTarget = visualTarget;
            KeyStates = e.KeyStates;
            if (e.Data.GetDataPresent(DragDrop.DataFormatName))
            {
                Data = e.Data.GetData(DragDrop.DataFormatName);
                DragInfo = DragDrop.CurrentDragInfo;
            }
            else
            {
                Data = e.Data;
            }

            ItemsControl items = visualTarget as ItemsControl;
            if (items == null)
                return;
            InsertIndex = items.Items.Count;
            TargetContainer = DragDrop.GetItemContainer(items, e.OriginalSource as DependencyObject);
            if (TargetContainer == null)
                return;

            ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(TargetContainer);
            TargetItem = owner.ItemContainerGenerator.ItemFromContainer(TargetContainer);
            InsertIndex = owner.ItemContainerGenerator.IndexFromContainer(TargetContainer);
            Point position = e.GetPosition(TargetContainer);
            InsertAfter = DragDrop.IsHorizontal(TargetContainer)
                ? position.X > TargetContainer.RenderSize.Width / 2
                : position.Y > TargetContainer.RenderSize.Height / 2;
            if (InsertAfter)
                InsertIndex++;
        }

        public object Data { get; private set; }
        public object TargetItem { get; private set; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
        public DragDropKeyStates KeyStates { get; private set; }
        public int InsertIndex { get; private set; }
        public IDragInfo DragInfo { get; private set; }

        public UIElement VisualTarget { get; private set; }

        /// <summary>
        /// The item container under the mouse, or null over empty space.
        /// </summary>
        public UIElement TargetContainer { get; private set; }

        /// <summary>
        /// True in the lower (or right) half of the target container.
        /// </summary>
        public bool InsertAfter { get; private set; }
    }

    /// <summary>
    /// Drawn over the drop target while a drop handler asks for it.
    /// </summary>
    internal abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public DropInfo DropInfo { get; set; }

        protected Pen Pen
        {
            get { return new Pen(SystemColors.HighlightBrush, 2); }
        }

        /// <summary>
        /// The container's bounds in the adorned element's coordinates.
        /// </summary>
        protected Rect BoundsOf(UIElement container)
        {
            return container.TransformToAncestor(AdornedElement).TransformBounds(new Rect(container.RenderSize));
        }
    }

    /// <summary>
    /// A line before or after the target item; over empty space, after the last item.
    /// </summary>
    internal sealed class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UIElement container = DropInfo.TargetContainer;
            bool after = DropInfo.InsertAfter;
            if (container == null)
            {
                ItemsControl items = AdornedElement as ItemsControl;
                if (items == null || items.Items.Count == 0)
                    return;
                container = items.ItemContainerGenerator.ContainerFromIndex(items.Items.Count - 1) as UIElement;
                after = true;
            }
            if (container == null || !container.IsDescendantOf(AdornedElement))
                return;

            Rect bounds = BoundsOf(container);
            if (DragDrop.IsHorizontal(container))
            {
                double x = after ? bounds.Right : bounds.Left;
                drawingContext.DrawLine(Pen, new Point(x, bounds.Top), new Point(x, bounds.Bottom));
            }
            else
            {
                double y = after ? bounds.Bottom : bounds.Top;
                drawingContext.DrawLine(Pen, new Point(bounds.Left, y), new Point(bounds.Right, y));
            }
        }
    }

    /// <summary>
    /// A frame around the target item.
    /// </summary>
    internal sealed class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UIElement container = DropInfo.TargetContainer;
            if (container != null && container.IsDescendantOf(AdornedElement))
                drawingContext.DrawRectangle(null, Pen, BoundsOf(container));
        }
    }
}
