/*
 * Supplies pixel values from a raster image for density sampling, and finds the image's luminosity
 * range on a background task started by the constructor. That task scans every pixel and then
 * hands the minimum and maximum to MarkComputationFinished. Position checks and pixel reads go
 * straight to the image, so they can be called before the scan ends.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.Model;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
	internal class RasterImageDensityProvider : DensityProviderBase
	{
		#region Fields

		private readonly IFenterixRasterImage _fenterixRasterImage;

		#endregion

		#region Constructors

		public RasterImageDensityProvider(
			IMediaFrameRasterImageModel rasterImage)
		{
			_fenterixRasterImage = rasterImage.ImageSource.RasterImage;
			// The constructor returns before the scan completes, and the range reaches the base
			// class only when the task calls MarkComputationFinished.
			Task.Factory.StartNew(ComputeMinimumMaximumLuminosity);
		}

		#endregion

		#region DensityProviderBase

		public override bool IsValidPosition(Point projectionPosition)
		{
			return _fenterixRasterImage.IsValidPosition(projectionPosition.X, projectionPosition.Y);
		}

		public override Pixel GetPixelValue(Point projectionPosition)
		{
			return _fenterixRasterImage.GetPixel(projectionPosition.X, projectionPosition.Y);
		}

		#endregion

		#region Methods

		private Range<double> GetSearchLuminosity()
		{
			var luminosityComputation = _fenterixRasterImage.Header.Format.GetLuminosityComputation();
			if (luminosityComputation == null)
			{
				throw new FenterixNotSupportedException("Missing luminosity computation.");
			}

			// This uses integer division, so 24 bits per pixel gives 3 bytes.
			var pixelSizeInBytes = _fenterixRasterImage.Header.Format.BitsPerPixel / 8;
			// Starting at the opposite extremes lets the first pixel set both bounds. An image
			// with no pixels returns these values unchanged.
			var min = double.MaxValue;
			var max = double.MinValue;

			var nbRows = _fenterixRasterImage.Header.PixelHeight;
			var nbColumns = _fenterixRasterImage.Header.PixelWidth;

			for (var rowIndex = 0; rowIndex < nbRows; rowIndex++)
			{
				// Rows start at multiples of Stride, not at width times pixel size. For example,
				// with a stride of 12, row 2 starts at byte 24, and column 3 at 3 bytes per pixel
				// starts at byte 33.
				var rowBasePosition = _fenterixRasterImage.Header.Stride * rowIndex;
				for (var columnIndex = 0; columnIndex < nbColumns; columnIndex++)
				{
					var pixelBasePosition = rowBasePosition + columnIndex * pixelSizeInBytes;

					var luminosity = luminosityComputation(_fenterixRasterImage.PixelData, pixelBasePosition);
					if (luminosity < min)
					{
						min = luminosity;
					}

					if (luminosity > max)
					{
						max = luminosity;
					}
				}
			}

			return Range.Of(min, max);
		}

		#endregion

		#region Tasks

		private void ComputeMinimumMaximumLuminosity()
		{
			var range = GetSearchLuminosity();
			MarkComputationFinished(range.Minimum, range.Maximum);
		}

		#endregion
	}
}
