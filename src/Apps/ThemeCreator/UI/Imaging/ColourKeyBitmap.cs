using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Zenvatix.Apps.ThemeCreator.UI.Imaging
{
	/// <summary>
	/// Chained bitmap that copies its source as Bgra32 and sets alpha to zero on every pixel whose
	/// RGB matches the key colour.
	/// </summary>
	public class ColourKeyBitmap : ChainedBitmap
	{
		public static readonly DependencyProperty TransparentColorProperty = DependencyProperty.Register("TransparentColor", typeof(Color?), typeof(ColourKeyBitmap),
			new FrameworkPropertyMetadata(null));


		public ColourKeyBitmap()
		{
		}


		//--------------------------------------------------------------------------
		/// <summary>
		/// Chroma keying will be performed on color values that match this value.
		/// </summary>
		//--------------------------------------------------------------------------
		public Color? TransparentColor
		{
			get { return (Color?)GetValue(TransparentColorProperty); }
			set { SetValue(TransparentColorProperty, value); }
		}


		//--------------------------------------------------------------------------
		/// <summary>
		/// Gets the pixel format of the bitmap.
		/// </summary>
		//--------------------------------------------------------------------------
		public sealed override PixelFormat Format
		{
			// The pixel loop reads each 4-byte pixel as a Bgra32Pixel, so the format must stay
			// Bgra32.
			get { return PixelFormats.Bgra32; }
		}


		//--------------------------------------------------------------------------
		/// <summary>
		/// Gets the color palette associated with the bitmap.
		/// </summary>
		//--------------------------------------------------------------------------
		public override BitmapPalette Palette
		{
			get { return null; }
		}


		protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, int stride, int bufferSize, IntPtr buffer)
		{
			// With no source, nothing is copied and the buffer is left untouched.
			if (Source != null)
			{
				base.CopyPixelsCore(sourceRect, stride, bufferSize, buffer);

				Color transparentColor;

				// If TransparentColor property isn't set, fetch the color of the first pixel and use that as the chroma-key color.
				if (!this.TransparentColor.HasValue)
				{
					fixed (uint* rgbPixel = new uint[1])
					{
						var pRgbPixel = new IntPtr((void*)rgbPixel);

						// Reads only pixel (0,0) into one uint, so the key is the top-left colour
						// whatever sourceRect is.
						base.CopyPixelsCore(new Int32Rect(0, 0, 1, 1), 4, 4, pRgbPixel);

						var pixel = (Bgra32Pixel*)rgbPixel;

						transparentColor = Color.FromRgb(pixel->Red, pixel->Green, pixel->Blue);
					}                 
				}
				else
				{
					transparentColor = this.TransparentColor.Value;
				}

				var line = (byte*)buffer.ToPointer();

				for (var i = 0; i < sourceRect.Height; i++)
				{
					var pPixel = (Bgra32Pixel*)line;

					for (var j = 0; j < sourceRect.Width; j++)
					{
						// Alpha is ignored when matching; only R, G and B must be equal.
						if (pPixel->Red == transparentColor.R &&
							pPixel->Green == transparentColor.G &&
							pPixel->Blue == transparentColor.B)
						{
							pPixel->Alpha = 0;
						}

						pPixel++;
					}

					// Rows advance by stride, not Width*4, because rows may be padded.
					line += stride;
				}
			}
		}
	}
}
