/*
 * Shows a preview of one EditStyleState of a style. Setting PreviewState runs UpdatePreview, which
 * clamps the control's size, picks a template name on the StyleDocumentViewModel from the style's
 * fill type, and raises change notifications for the computed properties that template reads.
 * Those properties (image, margins, nine cropped slices, sizes) are plain getters worked out from
 * PreviewState on every read, which is why the control implements INotifyPropertyChanged itself.
 * Left and top margins come straight from the nine-slice x1 and y1; right and bottom margins are
 * the image size minus x2 and y2. ConstrainWidth and ConstrainHeight cap the control's size
 * through their coerce callbacks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI
{
	public class PreviewStateControl : ContentControl, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Coerce and changed both call UpdatePreview, so one set of a new state can run it twice.
		/// </summary>
		public static readonly DependencyProperty PreviewStateProperty =
			DependencyProperty.Register("PreviewState", typeof(EditStyleState), typeof(PreviewStateControl),
					new FrameworkPropertyMetadata(
						new PropertyChangedCallback(PreviewStateProperty_Changed),
						new CoerceValueCallback(PreviewStateProperty_Coerce)));

		public EditStyleState PreviewState
		{
			get { return (EditStyleState)GetValue(PreviewStateProperty); }
			set { SetValue(PreviewStateProperty, value); }
		}

		private static void PreviewStateProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var preview = d as PreviewStateControl;
			var state = e.NewValue as EditStyleState;

			if (preview!=null && state!=null)
			{
				preview.UpdatePreview(state);
			}
			else if (preview != null && preview.DataContext is StyleDocumentViewModel vm)
			{
				// With no state left, the plain template shows no image.
				vm.PreviewTemplateToUse = "none";
				// The new value is already stored here, so bindings re-reading Image now get null.
				preview.RaisePropertyChanged("Image");
			}
		}

		/// <summary>
		/// Coercion runs before the value is stored, so getters read while handling the raised
		/// events still see the previous PreviewState; the changed callback repeats the update with
		/// the new one.
		/// </summary>
		public static object PreviewStateProperty_Coerce(DependencyObject sender, object baseValue)
		{
			var preview = sender as PreviewStateControl;
			var state = baseValue as EditStyleState;

			if (preview != null && state != null)
			{
				preview.UpdatePreview(state);
			}

			return baseValue;
		}

		/// <summary>
		/// The coerce callback, not the empty changed callback, does the work: it clamps the
		/// current Height to the new constraint.
		/// </summary>
		public static readonly DependencyProperty ConstrainHeightProperty =
			DependencyProperty.Register("ConstrainHeight", typeof(double), typeof(PreviewStateControl),
					new FrameworkPropertyMetadata(
						new PropertyChangedCallback(ConstrainHeightProperty_Changed),
						new CoerceValueCallback(ConstrainHeightProperty_Coerce)));

		public double ConstrainHeight
		{
			get { return (double)GetValue(ConstrainHeightProperty); }
			set { SetValue(ConstrainHeightProperty, value); }
		}

		private static void ConstrainHeightProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public static object ConstrainHeightProperty_Coerce(DependencyObject sender, object baseValue)
		{
			var preview = sender as PreviewStateControl;
			var val = (double)baseValue;

			// With Height 300, DefaultHeight 64 and a new constraint 200, Height becomes 200.
			preview.Height = preview.ResetConstrainedDimension(preview.Height, preview.DefaultHeight, val);

			return baseValue;
		}

		/// <summary>
		/// Works as ConstrainHeight does, on Width.
		/// </summary>
		public static readonly DependencyProperty ConstrainWidthProperty =
			DependencyProperty.Register("ConstrainWidth", typeof(double), typeof(PreviewStateControl),
					new FrameworkPropertyMetadata(
						new PropertyChangedCallback(ConstrainWidthProperty_Changed),
						new CoerceValueCallback(ConstrainWidthProperty_Coerce)));

		public double ConstrainWidth
		{
			get { return (double)GetValue(ConstrainWidthProperty); }
			set { SetValue(ConstrainWidthProperty, value); }
		}

		private static void ConstrainWidthProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public static object ConstrainWidthProperty_Coerce(DependencyObject sender, object baseValue)
		{
			var preview = sender as PreviewStateControl;
			var val = (double)baseValue;

			preview.Width = preview.ResetConstrainedDimension(preview.Width, preview.DefaultWidth, val);

			return baseValue;
		}

		// Helper methods

		private double ResetConstrainedDimension(double val, double def, double constraint)
		{
			// The default is the lower bound, the constraint the upper, with a floor of 5; for
			// default 64 and constraint 200, 30 becomes 64 and 300 becomes 200, a constraint below
			// the default wins, and constraint 0 gives 5. An unset (NaN) size fails this test and
			// stays NaN through Math.Min and Math.Max.
			if (val < def)
			{
				val = def;
			}
			return Math.Max(5, Math.Min(val, constraint));
		}

		private void UpdatePreview(EditStyleState state)
		{
			// The size is clamped before the fill type is checked, so it happens for every fill
			// type.
			this.Width = ResetConstrainedDimension(this.Width, DefaultWidth, ConstrainWidth);
			this.Height = ResetConstrainedDimension(this.Height, DefaultHeight, ConstrainHeight);

			// Each branch casts DataContext to StyleDocumentViewModel. Non-nine-slice types
			// refresh the whole image and the default sizes; an unknown fill type only sets the
			// template name and raises nothing.
			if (state.refStyle.FillType is ThemeStyleFillTypeNone)
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "none";
				RaisePropertyChanged("Image");
				RaisePropertyChanged("DefaultWidth");
				RaisePropertyChanged("DefaultHeight");
			}
			else if (state.refStyle.FillType is ThemeStyleFillTypeStretch)
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "stretch";
				RaisePropertyChanged("Image");
				RaisePropertyChanged("DefaultWidth");
				RaisePropertyChanged("DefaultHeight");
			}
			else if (state.refStyle.FillType is ThemeStyleFillTypeStretchAspect)
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "stretchAspect";
				RaisePropertyChanged("Image");
				RaisePropertyChanged("DefaultWidth");
				RaisePropertyChanged("DefaultHeight");
			}
			else if (state.refStyle.FillType is ThemeStyleFillTypeCenter)
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "centre";
				RaisePropertyChanged("Image");
				RaisePropertyChanged("DefaultWidth");
				RaisePropertyChanged("DefaultHeight");
			}
			else if (state.refStyle.FillType is ThemeStyleFillTypeTile)
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "tile";
				RaisePropertyChanged("Image");
				RaisePropertyChanged("DefaultWidth");
				RaisePropertyChanged("DefaultHeight");
			}
			else if (state.refStyle.FillType is ThemeStyleFillTypeNineSlice)
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "nineSlice";
				// Nine-slice refreshes the four margins and nine slices instead of Image and the
				// default sizes.
				RaisePropertyChanged("LeftMargin");
				RaisePropertyChanged("TopMargin");
				RaisePropertyChanged("RightMargin");
				RaisePropertyChanged("BottomMargin");
				RaisePropertyChanged("TopLeftImage");
				RaisePropertyChanged("TopImage");
				RaisePropertyChanged("TopRightImage");
				RaisePropertyChanged("LeftImage");
				RaisePropertyChanged("CentreImage");
				RaisePropertyChanged("RightImage");
				RaisePropertyChanged("BottomLeftImage");
				RaisePropertyChanged("BottomImage");
				RaisePropertyChanged("BottomRightImage");
			}
			else
			{
				((StyleDocumentViewModel)DataContext).PreviewTemplateToUse = "none";
			}
		}

		/// <summary>
		/// Null when no state is set; the state's own image may also be null.
		/// </summary>
		public BitmapImage Image
		{
			get
			{
				if (PreviewState != null)
				{
					return PreviewState.Image;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Zero-sized rectangles are filtered out so the slice getters return null instead of
		/// building an empty CroppedBitmap.
		/// </summary>
		public bool HasArea(Int32Rect rect)
		{
			return rect.Width > 0 && rect.Height > 0;
		}

		/// <summary>
		/// Columns are [0, L), [L, W - R) and [W - R, W), rows likewise with T and B; each size is
		/// kept non-negative and within what is left of the image past x or y. For W = 100, H = 60,
		/// L = 10, R = 20, T = 5, B = 15 this slice is (0, 0, 10, 5).
		/// </summary>
		public CroppedBitmap TopLeftImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = 0;
					int y = 0;

					int width = Math.Max(0, Math.Min(LeftMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(TopMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// The middle width is W - L - R, also capped by W - x; in the example it is (10, 0, 70,
		/// 5).
		/// </summary>
		public CroppedBitmap TopImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = LeftMargin;
					int y = 0;

					int width = Math.Max(0, Math.Min(PreviewState.Image.PixelWidth - LeftMargin - RightMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(TopMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// When the right margin is 0 the width is 0 and the slice is null; in the example it is
		/// (80, 0, 20, 5).
		/// </summary>
		public CroppedBitmap TopRightImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = PreviewState.Image.PixelWidth - RightMargin;
					int y = 0;

					int width = Math.Max(0, Math.Min(RightMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(TopMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// The height is the middle band H - T - B; in the example (0, 5, 10, 40).
		/// </summary>
		public CroppedBitmap LeftImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = 0;
					int y = TopMargin;

					int width = Math.Max(0, Math.Min(LeftMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(PreviewState.Image.PixelHeight - TopMargin - BottomMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Middle column and middle band; in the example (10, 5, 70, 40).
		/// </summary>
		public CroppedBitmap CentreImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = LeftMargin;
					int y = TopMargin;

					int width = Math.Max(0, Math.Min(PreviewState.Image.PixelWidth - LeftMargin - RightMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(PreviewState.Image.PixelHeight - TopMargin - BottomMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// In the example (80, 5, 20, 40).
		/// </summary>
		public CroppedBitmap RightImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = PreviewState.Image.PixelWidth - RightMargin;
					int y = TopMargin;

					int width = Math.Max(0, Math.Min(RightMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(PreviewState.Image.PixelHeight - TopMargin - BottomMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// In the example (0, 45, 10, 15).
		/// </summary>
		public CroppedBitmap BottomLeftImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = 0;
					int y = PreviewState.Image.PixelHeight - BottomMargin;

					int width = Math.Max(0, Math.Min(LeftMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(BottomMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// In the example (10, 45, 70, 15).
		/// </summary>
		public CroppedBitmap BottomImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = LeftMargin;
					int y = PreviewState.Image.PixelHeight - BottomMargin;

					int width = Math.Max(0, Math.Min(PreviewState.Image.PixelWidth - LeftMargin - RightMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(BottomMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// In the example (80, 45, 20, 15).
		/// </summary>
		public CroppedBitmap BottomRightImage
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					int x = PreviewState.Image.PixelWidth - RightMargin;
					int y = PreviewState.Image.PixelHeight - BottomMargin;

					int width = Math.Max(0, Math.Min(RightMargin, PreviewState.Image.PixelWidth - x));
					int height = Math.Max(0, Math.Min(BottomMargin, PreviewState.Image.PixelHeight - y));

					System.Windows.Int32Rect r = new Int32Rect(x, y, width, height);

					if (HasArea(r))
					{
						return new CroppedBitmap(PreviewState.Image, r);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// x1 truncated to int, or 0 when there is no state or the fill is not nine-slice; unlike
		/// RightMargin it does not need an image.
		/// </summary>
		public int LeftMargin
		{
			get
			{
				if (PreviewState != null)
				{
					var nsStyle = PreviewState.refStyle.FillType as ThemeStyleFillTypeNineSlice;
					if (nsStyle != null)
					{
						return (int)nsStyle.x1;
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// For width 100 with x1 = 10 and x2 = 80 this is 20; x2 not after x1, or x2 of 0, gives 0.
		/// </summary>
		public int RightMargin
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					var nsStyle = PreviewState.refStyle.FillType as ThemeStyleFillTypeNineSlice;
					if (nsStyle != null)
					{
						if (nsStyle.x1 >= nsStyle.x2)
							return 0;

						if (nsStyle.x2 == 0)
							return 0;

						return (int)(PreviewState.Image.PixelWidth - nsStyle.x2);
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// y1 truncated to int, or 0 outside nine-slice.
		/// </summary>
		public int TopMargin
		{
			get
			{
				if (PreviewState != null)
				{
					var nsStyle = PreviewState.refStyle.FillType as ThemeStyleFillTypeNineSlice;
					if (nsStyle != null)
					{
						return (int)nsStyle.y1;
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// Same rule as RightMargin on the y axis: image height minus y2, or 0 when y2 is not after
		/// y1 or is 0.
		/// </summary>
		public int BottomMargin
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					var nsStyle = PreviewState.refStyle.FillType as ThemeStyleFillTypeNineSlice;
					if (nsStyle != null)
					{
						if (nsStyle.y1 >= nsStyle.y2)
							return 0;

						if (nsStyle.y2 == 0)
							return 0;

						return (int)(PreviewState.Image.PixelHeight - nsStyle.y2);
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// This int property hides the inherited double MaxWidth for code reading it through this
		/// type. A style max of 0 means no limit, giving the constraint alone; otherwise the
		/// smaller wins, so max 150 under constraint 200 gives 150.
		/// </summary>
		public int MaxWidth
		{
			get
			{
				if (PreviewState != null)
				{
					if (PreviewState.refStyle.ScalingConstraint.MaxWidth == 0)
					{
						return (int)ConstrainWidth;
					}
					else
					{
						return (int)Math.Min((double)PreviewState.refStyle.ScalingConstraint.MaxWidth, ConstrainWidth);
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// Same rule as MaxWidth, with the style's MaxHeight and ConstrainHeight.
		/// </summary>
		public int MaxHeight
		{
			get
			{
				if (PreviewState != null)
				{
					if (PreviewState.refStyle.ScalingConstraint.MaxHeight == 0)
					{
						return (int)ConstrainHeight;
					}
					else
					{
						return (int)Math.Min((double)PreviewState.refStyle.ScalingConstraint.MaxHeight, ConstrainHeight);
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// A style default of 0 falls back to the image's pixel width; with no state or image it is
		/// 0, so ResetConstrainedDimension has no lower bound but its floor of 5.
		/// </summary>
		public int DefaultWidth
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					if (PreviewState.refStyle.ScalingConstraint.DefaultWidth == 0)
					{
						return PreviewState.Image.PixelWidth;
					}
					else
					{
						return (int)PreviewState.refStyle.ScalingConstraint.DefaultWidth;
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// Same rule as DefaultWidth, with the image's pixel height.
		/// </summary>
		public int DefaultHeight
		{
			get
			{
				if (PreviewState != null && PreviewState.Image != null)
				{
					if (PreviewState.refStyle.ScalingConstraint.DefaultHeight == 0)
					{
						return PreviewState.Image.PixelHeight;
					}
					else
					{
						return (int)PreviewState.refStyle.ScalingConstraint.DefaultHeight;
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// The computed properties are not dependency properties, so bindings learn of changes only
		/// through this event.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
