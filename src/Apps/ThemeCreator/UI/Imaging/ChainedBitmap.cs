/*
 * Presents another BitmapSource as Bgra32 at that source's size and DPI. With no Source it reports
 * 0 by 0 pixels at 96 DPI and copies nothing. All three CopyPixels overloads end in the IntPtr
 * one. The whole-bitmap form passes the full rectangle. The array form pins the array and works
 * out a byte buffer. The pointer form turns an empty rectangle into the whole bitmap and then
 * calls CopyPixelsCore, which subclasses override to work on the pixels.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zenvatix.Apps.ThemeCreator.UI.Imaging
{
	/// <summary>
	/// Bitmap that takes its size and resolution from another bitmap, its Source, and copies that
	/// source's pixels as Bgra32. Subclasses work on the pixels in CopyPixelsCore.
	/// </summary>
	public class ChainedBitmap : BitmapSource
	{
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(BitmapSource), typeof(ChainedBitmap),
			new FrameworkPropertyMetadata(null));

		public BitmapSource Source
		{
			get { return (BitmapSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public override int PixelWidth
		{
			get { return (Source != null) ? Source.PixelWidth : 0; }
		}

		public override int PixelHeight
		{
			get { return (Source != null) ? Source.PixelHeight : 0; }
		}

		public override double DpiX
		{
			get { return (Source != null) ? Source.DpiX : 96.0; }
		}

		public override double DpiY
		{
			get { return (Source != null) ? Source.DpiY : 96.0; }
		}

		public override PixelFormat Format
		{
			get { return PixelFormats.Bgra32; }
		}

		public override BitmapPalette Palette
		{
			get { return null; }
		}

		public override void CopyPixels(Array pixels, int stride, int offset)
		{
			CopyPixels(new Int32Rect(0, 0, PixelWidth, PixelHeight), pixels, stride, offset);
		}

		public override unsafe void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
		{
			// Offset and length are counted in array elements, so they are scaled to bytes. For
			// example, int[100] with offset 10 gives 400 - 40 = 360 bytes.
			int elementSize = System.Runtime.InteropServices.Marshal.SizeOf(pixels.GetType().GetElementType());
			int bufferSize = (pixels.Length * elementSize) - (offset * elementSize);
			// Pinning stops the garbage collector from moving the array while the native copy
			// writes into it; finally unpins it even when the copy throws.
			var handle = System.Runtime.InteropServices.GCHandle.Alloc(pixels, System.Runtime.InteropServices.GCHandleType.Pinned);

			try
			{
				IntPtr buffer = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (offset * elementSize));
				CopyPixels(sourceRect, buffer, bufferSize, stride);
			}
			finally
			{
				handle.Free();
			}
		}

		public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			// An empty rectangle means the whole bitmap, as in BitmapSource.
			if (sourceRect.IsEmpty)
			{
				sourceRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
			}

			CopyPixelsCore(sourceRect, stride, bufferSize, buffer);
		}

		/// <summary>
		/// Copies the requested part of the source, converted to Bgra32, into the buffer.
		/// </summary>
		protected virtual void CopyPixelsCore(Int32Rect sourceRect, int stride, int bufferSize, IntPtr buffer)
		{
			if (Source != null)
			{
				BitmapSource source = Source;

				if (source.Format != PixelFormats.Bgra32)
				{
					// The conversion is built on every copy and not kept.
					source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
				}

				source.CopyPixels(sourceRect, buffer, bufferSize, stride);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of the actual subclass, so each subclass
			// must have a public parameterless constructor.
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}
}
