using VelnoLin.Infrastructure.Core;
using Assertions = VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Every method returns a new bitmap and leaves the source untouched.
/// </summary>
public static class BitmapSourceExtensions
{
	/// <summary>
	/// Rotate any image by set degrees.
	/// </summary>
	/// <param name="degree">Gets or sets the angle of rotation, in degrees.</param>
	public static BitmapSource Rotate(this BitmapSource source, double degree)
	{
		// Source and Transform must be set between BeginInit and EndInit; the bitmap is built at
		// EndInit.
		TransformedBitmap transformedBitmap = new TransformedBitmap();
		transformedBitmap.BeginInit();
		transformedBitmap.Source = source;
		transformedBitmap.Transform = new RotateTransform(degree);
		transformedBitmap.EndInit();
		return transformedBitmap;
	}

	/// <summary>
	/// Flip any image horizontal
	/// </summary>
	public static BitmapSource FlipHorizontal(this BitmapSource source)
	{
		TransformedBitmap transformedBitmap = new TransformedBitmap();
		ScaleTransform transform = new ScaleTransform(1, -1);
		transformedBitmap.BeginInit();
		transformedBitmap.Source = source;
		transformedBitmap.Transform = transform;
		transformedBitmap.EndInit();
		return transformedBitmap;
	}

	/// <summary>
	/// Flip an image vertical
	/// </summary>
	public static BitmapSource FlipVertical(this BitmapSource source)
	{
		TransformedBitmap transformedBitmap = new TransformedBitmap();
		ScaleTransform transform = new ScaleTransform(-1, 1);
		transformedBitmap.BeginInit();
		transformedBitmap.Source = source;
		transformedBitmap.Transform = transform;
		transformedBitmap.EndInit();
		return transformedBitmap;
	}

	/// <summary>
	/// Flip ant image vertical and horizontal
	/// </summary>
	public static BitmapSource FlipHorizontalAndVertical(this BitmapSource source)
	{
		TransformedBitmap transformedBitmap = new TransformedBitmap();
		// Mirroring both axes gives the same picture as a 180 degree rotation.
		ScaleTransform transform = new ScaleTransform(-1, -1);
		transformedBitmap.BeginInit();
		transformedBitmap.Source = source;
		transformedBitmap.Transform = transform;
		transformedBitmap.EndInit();
		return transformedBitmap;
	}

	/// <summary>
	/// Saves an image with a default filename and a .jpg extension
	/// </summary>
	public static void SaveAsJpeg(this BitmapSource bitmapSource)
	{
		{
			// A fresh GUID name keeps repeated calls from overwriting each other; the relative
			// path resolves against the current working directory.
			bitmapSource.SaveAsJpeg(Guid.NewGuid().ToString());
		}
	}

	/// <summary>
	/// Saves an image with the name and a .jpg extension
	/// </summary>
	public static void SaveAsJpeg(this BitmapSource bitmapSource, string filename)
	{
		// The extension is always appended, so pass the name without one: "scan.jpg" becomes
		// "scan.jpg.jpg".
		SaveAs(bitmapSource, filename + ".jpg", new JpegBitmapEncoder());
	}

	/// <summary>
	/// Save bitmapSource as Png with a default filename
	/// </summary>
	public static void SaveAsPng(this BitmapSource bitmapSource)
	{
		{
			bitmapSource.SaveAsPng(Guid.NewGuid().ToString());
		}
	}

	/// <summary>
	/// Save bitmapSource as Png with a name
	/// </summary>
	public static void SaveAsPng(this BitmapSource bitmapSource, string filename)
	{
		bitmapSource.SaveAs(filename + ".png", new PngBitmapEncoder());
	}

	/// <summary>
	/// Limits the size of a bitmap so that its width and height is never greater than size.
	/// </summary>
	/// <param name="bitmap">Bitmap that should be limited</param>
	/// <param name="sizeLimit">The limits that will be put onto the image</param>
	/// <returns>A resized image that is smaller or as big as sizeLimit in width and height</returns>
	public static BitmapSource LimitSize(this BitmapSource bitmap, Size sizeLimit)
	{
		double width, height;

		// The NaN checks must come first, because a NaN limit would make every size comparison
		// below false.
		Assertions.Assertion.IsTrue(!double.IsNaN(sizeLimit.Width), "Limit width must be a valid numeric value, not " + sizeLimit.Width);
		Assertions.Assertion.IsTrue(!double.IsNaN(sizeLimit.Height), "Limit height must be a valid numeric value, not " + sizeLimit.Height);

		// An infinite limit means the 4096 cap; finite limits are truncated to whole pixels, for
		// example 800.7 becomes 800.
		width = Math.Min(4096, double.IsPositiveInfinity(sizeLimit.Width) ? 4096 : (int)sizeLimit.Width);
		height = Math.Min(4096, double.IsPositiveInfinity(sizeLimit.Height) ? 4096 : (int)sizeLimit.Height);
		Size targetBitmapSize = new Size(width, height); // Max 4096 since anything bigger gives exceptions and image window shows directx hpv.

		// The test is strict, so an image exactly as wide or high as the limit still goes through
		// the scaling path.
		if (bitmap.PixelWidth < targetBitmapSize.Width && bitmap.PixelHeight < targetBitmapSize.Height)
		{
			return bitmap;
		}

		// This fits the image's aspect ratio into the limit box: 2000x1000 into 800x800 gives
		// 800x400.
		targetBitmapSize = LimitWithGivenAspectRatio(targetBitmapSize, (double)bitmap.PixelWidth / bitmap.PixelHeight);

		// At least one pixel per side, so a very thin image never scales to zero.
		targetBitmapSize = new Size(Math.Max(1, targetBitmapSize.Width), Math.Max(1, targetBitmapSize.Height));
		TransformedBitmap transformedBitmap = new TransformedBitmap(bitmap, new ScaleTransform(targetBitmapSize.Width / bitmap.PixelWidth, targetBitmapSize.Height / bitmap.PixelHeight));
		// Freezing makes the result immutable and usable from other threads.
		transformedBitmap.Freeze();
		return transformedBitmap;
	}

	/// <summary>
	/// Gets the jpg stream.
	/// </summary>
	public static MemoryStream ToJpgStream(this BitmapSource bitmapSource)
	{
		return bitmapSource.ToTypedMemoryStream(true);
	}

	/// <summary>
	/// Gets the png stream.
	/// </summary>
	public static MemoryStream ToPngStream(this BitmapSource bitmapSource)
	{
		return bitmapSource.ToTypedMemoryStream(false);
	}

	/// <summary>
	/// Fixes a special case where some underlying data in a jpg/jpeg was rotated.
	/// </summary>
	public static BitmapSource ChangeDpi(this BitmapSource bitmapSource, double dpiX, double dpiY)
	{
		int stride;
		byte[] pixels;

		// The stride assumes 3 bytes per pixel to match Bgr24, so the source must already use a
		// 24-bit format for CopyPixels to fill the buffer correctly.
		stride = bitmapSource.PixelWidth * 3;
		pixels = new byte[stride * bitmapSource.PixelHeight];
		bitmapSource.CopyPixels(pixels, stride, 0);

		return BitmapSource.Create(bitmapSource.PixelWidth, bitmapSource.PixelHeight, dpiX, dpiY, PixelFormats.Bgr24, null, pixels, stride);
	}

	/// <summary>
	/// Gets the physical pixel size in mm for the row and column direction.
	/// </summary>
	public static double GetPhysicalPixelSizeX(this BitmapSource bitmapSource)
	{
		// 25.4 mm per inch: at 96 dpi one pixel is about 0.2646 mm.
		return 25.4 / bitmapSource.DpiX;
	}

	/// <summary>
	/// Gets the physical pixel size in mm for the row and column direction.
	/// </summary>
	public static double GetPhysicalPixelSizeY(this BitmapSource bitmapSource)
	{
		return 25.4 / bitmapSource.DpiY;
	}

	/// <summary>
	/// Replaces all transparency of image with the provided color. Undefined behavior on image with indexed pallete.
	/// </summary>
	public static BitmapSource ReplaceTransparency(this BitmapSource bitmapSource, Color color)
	{
		DrawingContext context;
		Rect r = new Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight);
		DrawingVisual vis = new DrawingVisual();

		context = vis.RenderOpen();
		// The colour is drawn first and the image on top, so transparent pixels show the colour;
		// swapping the order would hide the image.
		context.DrawRectangle(new SolidColorBrush(color), null, r);
		context.DrawImage(bitmapSource, r);
		context.Close();

		// The output is always Pbgra32, whatever the source format was.
		RenderTargetBitmap rtb = new RenderTargetBitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, bitmapSource.DpiX, bitmapSource.DpiY, PixelFormats.Pbgra32);
		rtb.Render(vis);
		return rtb;
	}

	private static Size LimitWithGivenAspectRatio(Size limitSize, double targetAr)
	{
		// A wider target than the box is limited by width, otherwise by height.
		double currentAr = limitSize.Width / limitSize.Height;
		if (targetAr > currentAr)
		{
			return new Size(limitSize.Width, limitSize.Width / targetAr);
		}

		return new Size(limitSize.Height * targetAr, limitSize.Height);
	}

	private static void SaveAs(this BitmapSource bitmapSource, string fullFilename, BitmapEncoder encoder)
	{
		// A new encoder is passed in on every call, and each one takes this single frame.
		encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
		using (FileStream stream = new FileStream(fullFilename, FileMode.Create))
		{
			encoder.Save(stream);
			stream.Close();
		}
	}

	private static MemoryStream ToTypedMemoryStream(this BitmapSource bitmapSource, bool toJpg)
	{
		MemoryStream stream;
		BitmapEncoder enc;

		stream = new MemoryStream();

		if (toJpg)
		{
			enc = new JpegBitmapEncoder();
		}
		else
		{
			enc = new PngBitmapEncoder();
		}

		// Metadata of the matching format is attached explicitly to the frame.
		enc.Frames.Add(BitmapFrame.Create(bitmapSource, null /* No thumbnail */, new BitmapMetadata(toJpg ? "jpg" : "png"), null /* No preferred colors */));
		enc.Save(stream);
		// The stream is rewound so the caller reads from the start; the caller owns and disposes
		// it.
		stream.Position = 0;

		return stream;
	}
}
