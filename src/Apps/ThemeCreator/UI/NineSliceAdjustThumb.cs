/*
 * A draggable handle that moves one of four nine-slice guide lines over the edited image, chosen
 * by NSParam. Setting NSParam gives the handle a horizontal or vertical resize cursor. DragStarted
 * takes the view model from DataContext and records, in image pixels, the guide's start position
 * and the range it may move in. Each DragDelta then scales the mouse movement into pixels, clamps
 * it, writes the result to the view model and publishes RefreshNineSliceEvent. The fields set on
 * DragStarted are what DragDelta reads, so a drag must start before its deltas mean anything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI
{
	public class NineSliceAdjustThumb : Thumb
	{
		/// <summary>
		/// X1 and X2 are the left and right vertical lines; Y1 and Y2 are the top and bottom
		/// horizontal lines.
		/// </summary>
		public enum NSParameter
		{
			X1 = 0,
			X2,
			Y1,
			Y2
		}

		/// <summary>
		/// The changed and the coerce callbacks both set the cursor, SizeWE for the X lines and
		/// SizeNS for the Y lines.
		/// </summary>
		public static readonly DependencyProperty NSParamProperty =
			DependencyProperty.Register("NSParam", typeof(NSParameter), typeof(NineSliceAdjustThumb),
				new FrameworkPropertyMetadata(
					new PropertyChangedCallback(NSParamProperty_Changed),
					new CoerceValueCallback(NSParamProperty_Coerce)));

		public NSParameter NSParam { get { return (NSParameter)GetValue(NSParamProperty); } set { SetValue(NSParamProperty, value); } }

		/// <summary>
		/// Read from DataContext at each drag start; while it is null, deltas change nothing but
		/// still publish the refresh event.
		/// </summary>
		private StyleDocumentViewModel vm = null;
		/// <summary>
		/// Screen units per image pixel, taken at drag start; mouse deltas are divided by it to get
		/// pixels.
		/// </summary>
		private double VisualScale;
		/// <summary>
		/// Guide position in image pixels, overwritten with the clamped result after every delta so
		/// the next delta builds on it.
		/// </summary>
		private double startPos;
		/// <summary>
		/// Inclusive pixel range for the guide, worked out on drag start from the image size and
		/// the opposite margin so the guides cannot cross.
		/// </summary>
		private int minBound, maxBound;

		private static void NSParamProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var thumb = d as NineSliceAdjustThumb;
			var newValue = (NSParameter)e.NewValue;

			switch (newValue)
			{
				case NSParameter.X1:
				case NSParameter.X2:
					thumb.Cursor = Cursors.SizeWE;
					break;
				case NSParameter.Y1:
				case NSParameter.Y2:
					thumb.Cursor = Cursors.SizeNS;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns the value unchanged; setting the cursor is its only effect.
		/// </summary>
		public static object NSParamProperty_Coerce(DependencyObject d, object value)
		{
			var thumb = d as NineSliceAdjustThumb;
			var newValue = (NSParameter)value;

			switch (newValue)
			{
				case NSParameter.X1:
				case NSParameter.X2:
					thumb.Cursor = Cursors.SizeWE;
					break;
				case NSParameter.Y1:
				case NSParameter.Y2:
					thumb.Cursor = Cursors.SizeNS;
					break;
				default:
					break;
			}

			return value;
		}

		/// <summary>
		/// Wires the drag events; the handlers are the only code that moves the guides.
		/// </summary>
		public NineSliceAdjustThumb() : base()
		{
			DragStarted += new DragStartedEventHandler(AdjustThumb_DragStarted);
			DragDelta += new DragDeltaEventHandler(AdjustThumb_DragDelta);
			DragCompleted += new DragCompletedEventHandler(AdjustThumb_DragCompleted);
		}

		private void AdjustThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.vm = this.DataContext as StyleDocumentViewModel;

			if (vm!=null && vm.CurrentStateImage!=null)
			{
				// The scale is captured once, so a zoom change during a drag is not seen until the
				// next drag.
				VisualScale = vm.CurrentScaleFactor;

				switch (NSParam)
				{
					case NSParameter.X1:
						// Start at left margin. limit between zero and right margin
						startPos = vm.LeftMargin;
						minBound = 0;
						// For a 100-pixel-wide image with a right margin of 20, the left line may
						// move from 0 to 80.
						maxBound = (int)(vm.CurrentStateImage.PixelWidth-vm.RightMargin);
						break;
					case NSParameter.X2:
						// Start at pixel width minus right margin. Limit between left margin and pixel width
						startPos = vm.CurrentStateImage.PixelWidth - vm.RightMargin;
						// The right line runs from the left margin up to the full pixel width.
						minBound = (int)vm.LeftMargin;
						maxBound = vm.CurrentStateImage.PixelWidth;
						break;
					case NSParameter.Y1:
						// Start at top margin. Limit between zero and bottom margin
						startPos = vm.TopMargin;
						minBound = 0;
						maxBound = (int)(vm.CurrentStateImage.PixelHeight - vm.BottomMargin);
						break;
					case NSParameter.Y2:
						// Start at pixel height minus bottom margin. Limit between top margin and pixel height
						startPos = vm.CurrentStateImage.PixelHeight - vm.BottomMargin;
						minBound = (int)vm.TopMargin;
						maxBound = vm.CurrentStateImage.PixelHeight;
						break;
					default:
						break;
				}
			}
		}

		private void AdjustThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			if (vm != null && vm.CurrentStateImage != null)
			{
				int pos;

				switch (NSParam)
				{
					case NSParameter.X1:
						// Move margins on x-axis and limit around image
						pos = Math.Max(minBound, Math.Min(maxBound, (int)(startPos + e.HorizontalChange / VisualScale)));
						startPos = pos;
						vm.SetNineSliceX1(pos);
						break;
					case NSParameter.X2:
						// Move margins on x-axis and limit around image
						pos = Math.Max(minBound, Math.Min(maxBound, (int)(startPos + e.HorizontalChange / VisualScale)));
						startPos = pos;
						vm.SetNineSliceX2(pos);
						break;
					case NSParameter.Y1:
						// Move margins on y-axis and limit around image
						pos = Math.Max(minBound, Math.Min(maxBound, (int)(startPos + e.VerticalChange / VisualScale)));
						startPos= pos;
						vm.SetNineSliceY1(pos);
						break;
					case NSParameter.Y2:
						// Move margins on y-axis and limit around image
						pos = Math.Max(minBound, Math.Min(maxBound, (int)(startPos + e.VerticalChange / VisualScale)));
						startPos= pos;
						vm.SetNineSliceY2(pos);
						break;
					default:
						break;
				}
			}

			// Published on every delta, even when no view model was found, so listeners redraw the
			// slices.
			CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshNineSliceEvent>().Publish(null);
			// Marks the delta handled so it does not travel further up the tree.
			e.Handled = true;
		}

		/// <summary>
		/// Nothing is done on completion; the value from the last delta stays in the view model.
		/// </summary>
		private void AdjustThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			
		}
	}
}
