/*
 * Resizes a PreviewStateControl on a Canvas when the user drags a Thumb whose DataContext is that
 * control. The control is captured at drag start. Each delta moves its top-left corner and changes
 * its size by equal and opposite amounts, so the bottom and right edges stay where they are.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zenvatix.Apps.ThemeCreator.UI
{
    public class PreviewStateResizeThumb : Thumb
    {
        /// <summary>
        /// Set at each drag start. It stays null when the DataContext is not a PreviewStateControl,
        /// and deltas are then ignored.
        /// </summary>
        PreviewStateControl previewItem;

        public PreviewStateResizeThumb()
        {
            DragStarted += new DragStartedEventHandler(ResizeThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(ResizeThumb_DragCompleted);
        }

        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            previewItem = DataContext as PreviewStateControl;
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (previewItem != null)
            {
                // With ActualHeight 100 and MinHeight 20, a 90-pixel upward drag gives min(90, 80)
                // = 80, which leaves the height at 20. A downward drag gives a negative delta and
                // grows the height.
                double minDeltaVertical = Math.Min(-e.VerticalChange, previewItem.ActualHeight - previewItem.MinHeight);

                Canvas.SetTop(previewItem, Canvas.GetTop(previewItem) + minDeltaVertical);
                double height = previewItem.Height - minDeltaVertical;
                // A MaxHeight of zero or less skips the clamp.
                if (previewItem.MaxHeight > 0)
                {
                    previewItem.Height = Math.Min(previewItem.MaxHeight, height);
                }
                else
                {
                    previewItem.Height = height;
                }

                double minDeltaHorizontal = Math.Min(-e.HorizontalChange, previewItem.ActualWidth - previewItem.MinWidth);

                Canvas.SetLeft(previewItem, Canvas.GetLeft(previewItem) + minDeltaHorizontal);
                double width = previewItem.Width - minDeltaHorizontal;
                if (previewItem.MaxWidth > 0)
                {
                    previewItem.Width = Math.Min(previewItem.MaxWidth, width);
                }
                else
                {
                    previewItem.Width = width;
                }
            }

            e.Handled = true;
        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
        }
    }
}
