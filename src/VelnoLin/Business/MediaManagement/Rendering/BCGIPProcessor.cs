using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Color;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Quatato.Utilities;
using RasterImageHeader = VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader;
using PixelFormat = System.Windows.Media.PixelFormat;

#pragma warning disable IDE0063,IDE0034

namespace VelnoLin.Business.MediaManagement.Rendering
{
	/// <summary>Processor for <see cref="IFenterixRasterImage" />.</summary>
	public sealed class BCGIPProcessor
	{
		/// <summary>BCGI data processor.</summary>
		private readonly BCGIExecutor _bcgi;

		/// <summary>Should pseudo colors be applied.</summary>
		private readonly bool _applyPseudoColors;

		/// <summary>The image to process.</summary>
		private readonly IFenterixRasterImage _image;

		/// <summary>Image pixel source.</summary>
		private readonly byte[] _sourcePixels;

		/// <summary>Creates a new instance of our <see cref="BCGIPProcessor" />.</summary>
		/// <param name="image">The image to process.</param>
		/// <param name="brightness">BCGI brightness.</param>
		/// <param name="contrast">BCGI contrast.</param>
		/// <param name="gamma">BCGI gamma.</param>
		/// <param name="applyInversion">Should BCGI inversion be applied.</param>
		/// <param name="applyPseudoColors">Should pseudo colors be applied.</param>
		public BCGIPProcessor(IFenterixRasterImage image, double brightness, double contrast, double gamma, bool applyInversion, bool applyPseudoColors)
		{
			_image = image;
			// PixelData is a byte array for every format, so 16-bit grey samples are read
			// as pairs of bytes from it.
			_sourcePixels = _image.PixelData;
			// The executor is built once here and shared by every channel of every pixel in
			// Process.
			_bcgi = new BCGIExecutor(brightness, contrast, gamma, applyInversion);
			_applyPseudoColors = applyPseudoColors;
		}

		/// <summary>Sets processor <see cref="Process(ushort)" />.</summary>
		/// <param name="maxValuePerChannel">Max pixel value.</param>
		/// <returns>New <see cref="IFenterixRasterImage" />.</returns>
		public IFenterixRasterImage Process(ushort maxValuePerChannel)
		{
			var headerOfImg = _image.Header;
			var imgFormat = headerOfImg.Format;
			byte[] result;
			if (imgFormat == PixelFormats.Gray8)
			{
				// The 8-bit paths cast the maximum to byte, so a value above 255 wraps; only the
				// 16-bit path keeps the full ushort.
				result = ProcessGray8(_sourcePixels, headerOfImg, (byte) maxValuePerChannel, _bcgi);
			}
			else if (imgFormat == PixelFormats.Gray16)
			{
				result = ProcessGray16(_sourcePixels, headerOfImg, maxValuePerChannel, _bcgi);
			}
			else if (imgFormat == PixelFormats.Bgr24)
			{
				result = ProcessBgr24(_sourcePixels, headerOfImg, (byte) maxValuePerChannel, _bcgi);
			}
			else if (imgFormat == PixelFormats.Bgra32)
			{
				result = ProcessBgra32(_sourcePixels, headerOfImg, (byte) maxValuePerChannel, _bcgi);
			}
			else
			{
				throw new FenterixInvalidOperationException(string.Format("Pixel format not supported: {0}", imgFormat));
			}

			if (_applyPseudoColors)
			{
				// The converter receives the original format and maximum, so it knows how the
				// processed buffer is laid out.
				result = PseudoColorsConverter.ApplyPseudoColors(result, headerOfImg.PixelWidth, headerOfImg.PixelHeight, headerOfImg.Stride, imgFormat, maxValuePerChannel);
			}

			// Pseudo colours always produce Bgra32 output, whatever the source format, so the
			// header must follow the converter's output rather than the input.
			var pixelFormat = _applyPseudoColors ? PixelFormats.Bgra32 : headerOfImg.Format;
			return new FenterixRasterImage(
				new RasterImageHeader(headerOfImg.PixelWidth, headerOfImg.PixelHeight, pixelFormat, headerOfImg.PhysicalPixelSizeX, headerOfImg.PhysicalPixelSizeY),
				result);
		}

		/// <summary>Creates a new image using <see cref="Process(ushort)" /> for 8bpp or 16bpp.</summary>
		/// <returns>New <see cref="IFenterixRasterImage" />.</returns>
		public IFenterixRasterImage Process()
		{
			// Gray16 normalises against 65535 and every other format against 255, so full-range
			// data maps to 0..1 before BCGI.
			var use16bpp = _image.Header.Format == PixelFormats.Gray16;
			return Process(use16bpp ? ushort.MaxValue : byte.MaxValue);
		}

		/// <summary>Processes the 8 bit channels of a pixel.</summary>
		/// <param name="source">Source array.</param>
		/// <param name="destination">Destination array.</param>
		/// <param name="position">Position in the arrays.</param>
		/// <param name="maxValueApplied">Maximum value per channel.</param>
		/// <param name="channelsToHandle">Remaining channels to handle.</param>
		/// <param name="bcgi">BCGI executor to process data.</param>
		private static void ProcessBytes(IReadOnlyList<byte> source, object destination, int position, byte maxValueApplied, int channelsToHandle, BCGIExecutor bcgi)
		{
			for (var i = 0; i < channelsToHandle; i++)
			{
				var sourcePosition = position + i;
				// Each channel is scaled to 0..1, processed and scaled back; with a maximum of
				// 255, a source of 51 becomes 0.2 before BCGI.
				var value = Convert.ToDouble(source[sourcePosition]) / maxValueApplied;
				var processed = bcgi.ApplyToNormalizedValue(value) * maxValueApplied;
				// Clamping keeps results from brightness or contrast inside 0..max, so the byte
				// conversion below cannot overflow.
				var clamped = processed.Clamp(0, maxValueApplied);
				// Convert.ToByte rounds to nearest, so 127.5 becomes 128 rather than being
				// truncated.
				var converted = Convert.ToByte(clamped);
				var asBytes = BitConverter.GetBytes(converted);
				Array.Copy(asBytes, 0, (Array) destination, sourcePosition, 1);
			}
		}

		/// <summary>Processes the 16 bit channels of a pixel.</summary>
		/// <param name="source">Source array.</param>
		/// <param name="destination">Destination array.</param>
		/// <param name="position">Position in the arrays.</param>
		/// <param name="maxValueApplied">Maximum value per channel.</param>
		/// <param name="channelsToHandle">Remaining channels to handle.</param>
		/// <param name="bcgi">BCGI executor to process data.</param>
		private static void ProcessWords(object source, object destination, int position, ushort maxValueApplied, int channelsToHandle, BCGIExecutor bcgi)
		{
			for (var i = 0; i < channelsToHandle; i++)
			{
				// Each 16-bit channel occupies two bytes, so the channel offset steps by 2.
				var sourcePosition = position + (i * 2);
				// BitConverter uses the machine's byte order, which on .NET Framework on Windows
				// is little-endian, matching Gray16 sample layout.
				var value = Convert.ToDouble(BitConverter.ToUInt16((byte[]) source, sourcePosition)) / maxValueApplied;
				var processed = bcgi.ApplyToNormalizedValue(value) * maxValueApplied;
				var clamped = processed.Clamp(0, maxValueApplied);
				var converted = Convert.ToUInt16(clamped);
				var asBytes = BitConverter.GetBytes(converted);
				// Both bytes of the processed sample are written back at the same offset they were
				// read from.
				Array.Copy(asBytes, 0, (byte[]) destination, sourcePosition, 2);
			}
		}

		/// <summary>Processes a image with 8 bits per pixel.</summary>
		/// <param name="source">Image data source.</param>
		/// <param name="header">Header for the image.</param>
		/// <param name="maxValueApplied">Maximum value per channel.</param>
		/// <param name="bcgi">BCGI executor to process data.</param>
		/// <returns>Processed image data.</returns>
		private static byte[] ProcessGray8(IReadOnlyList<byte> source, RasterImageHeader header, byte maxValueApplied, BCGIExecutor bcgi)
		{
			// The output has the source length, so row padding beyond the pixel width stays zero
			// rather than being copied.
			var processed = new byte[source.Count];
			var bytesPerPixel = header.Format.BitsPerPixel / 8;
			// The absolute stride is used so a negative (bottom-up) stride still gives
			// non-negative row offsets.
			var absStride = Math.Abs(header.Stride);
			for (var x = 0; x < header.PixelWidth; x++)
			{
				for (var y = 0; y < header.PixelHeight; y++)
				{
					// Offset of pixel (x, y): with a stride of 12 and 1 byte per pixel, pixel (2,
					// 3) is at 3*12 + 2 = 38.
					var position = y * absStride + x * bytesPerPixel;
					ProcessBytes(source, processed, position, maxValueApplied, 1, bcgi);
				}
			}

			return processed;
		}

		/// <summary>Processes a image with 16 bits per pixel.</summary>
		/// <param name="source">Image data source.</param>
		/// <param name="header">Header for the image.</param>
		/// <param name="maxValueApplied">Maximum value per channel.</param>
		/// <param name="bcgi">BCGI executor to process data.</param>
		/// <returns>Processed image data.</returns>
		private static byte[] ProcessGray16(object source, RasterImageHeader header, ushort maxValueApplied, BCGIExecutor bcgi)
		{
			var processed = new byte[((Array) source).Length];
			var bytesPerPixel = header.Format.BitsPerPixel / 8;
			var absStride = Math.Abs(header.Stride);
			for (var x = 0; x < header.PixelWidth; x++)
			{
				for (var y = 0; y < header.PixelHeight; y++)
				{
					var position = (y * absStride) + (x * bytesPerPixel);
					ProcessWords(source, processed, position, maxValueApplied, 1, bcgi);
				}
			}

			return processed;
		}

		/// <summary>Processes a image with 24 bits per pixel.</summary>
		/// <param name="source">Image data source.</param>
		/// <param name="header">Header for the image.</param>
		/// <param name="maxValueApplied">Maximum value per channel.</param>
		/// <param name="bcgi">BCGI executor to process data.</param>
		/// <returns>Processed image data.</returns>
		private static byte[] ProcessBgr24(IReadOnlyList<byte> source, RasterImageHeader header, byte maxValueApplied, BCGIExecutor bcgi)
		{
			var processed = new byte[source.Count];
			var bytesPerPixel = header.Format.BitsPerPixel / 8;
			var absStride = Math.Abs(header.Stride);
			for (var x = 0; x < header.PixelWidth; x++)
			{
				for (var y = 0; y < header.PixelHeight; y++)
				{
					var position = y * absStride + x * bytesPerPixel;
					// All three Bgr channels go through the same BCGI curve, so colour balance is
					// kept.
					ProcessBytes(source, processed, position, maxValueApplied, 3, bcgi);
				}
			}

			return processed;
		}

		/// <summary>Processes a image with 32 bits per pixel.</summary>
		/// <param name="source">Image data source.</param>
		/// <param name="header">Header for the image.</param>
		/// <param name="maxValueApplied">Maximum value per channel.</param>
		/// <param name="bcgi">BCGI executor to process data.</param>
		/// <returns>Processed image data.</returns>
		private static byte[] ProcessBgra32(IReadOnlyList<byte> source, RasterImageHeader header, byte maxValueApplied, BCGIExecutor bcgi)
		{
			var processed = new byte[source.Count];
			var bytesPerPixel = header.Format.BitsPerPixel / 8;
			var absStride = Math.Abs(header.Stride);
			for (var x = 0; x < header.PixelWidth; x++)
			{
				for (var y = 0; y < header.PixelHeight; y++)
				{
					var position = y * absStride + x * bytesPerPixel;
					// Only blue, green and red are adjusted; alpha is copied unchanged on the next
					// lines so transparency is preserved.
					ProcessBytes(source, processed, position, maxValueApplied, 3, bcgi);
					var alphaPosition = position + 3;
					processed[alphaPosition] = source[alphaPosition];
				}
			}

			return processed;
		}
	}
}
