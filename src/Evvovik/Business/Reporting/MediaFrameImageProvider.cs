/*
 * Turns a media frame into a report bitmap, either stretched to the offered space or at a physical
 * size derived from the frame's source resolution. Measure stores the layout's available size and
 * returns the desired size. Get compares that stored size with the final size, renders through the
 * supplied renderer at the target DPI and sets the desired position. Disposing the provider also
 * disposes a disposable renderer.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Business.Reporting
{
	internal sealed class MediaFrameImageProvider : ImageProvider
	{
		/// <summary>
		/// Passed to ScaleBelowThreshold as the threshold, together with the shorter edge of the
		/// final size.
		/// </summary>
		private const double OVERLAY_DOWNSCALING_IMAGE_LENGTH_THRESHOLD = 400;

		private const double INCH_IN_MM = 25.4;
		#region private fields
		private readonly IMediaFrameModel _mediaFrame;
		private readonly IMediaFrameModelRenderer _frameRenderer;
		private static readonly Size _defaultAvailableSize = new Size(1024, 1024);
		private readonly double _targetDpi;
		private readonly bool _physicalSize;
		private readonly Func<IMediaFrameModel, Size, Point> _positioningFunc;
		private readonly double _sourceDpi;
		/// <summary>
		/// Holds the size from the last Measure call; until Measure runs, Get compares against 1024
		/// x 1024.
		/// </summary>
		private Size _availableSize = _defaultAvailableSize;
		private bool _isDisposed;
		#endregion
		#region public properties
		public override bool Stretch => !_physicalSize;
		#endregion

		#region contructor
		public MediaFrameImageProvider(
			IMediaFrameModel mediaFrame,
			IMediaFrameModelRenderer renderer,
			double targetDpi,
			bool physicalSize,
			Func<IMediaFrameModel, Size, Point> positioningFunc,
			Func<double> sourceResolution = null)
		{
			Assertion.NotNull(mediaFrame, () => mediaFrame);
			Assertion.NotNull(renderer, () => renderer);
			Assertion.IsTrue(0 < targetDpi, "targetDpi");
			Assertion.NotNull(positioningFunc, () => positioningFunc);

			_mediaFrame = mediaFrame;
			_frameRenderer = renderer;
			_targetDpi = targetDpi;
			_physicalSize = physicalSize;
			_positioningFunc = positioningFunc;
			// In stretch mode _sourceDpi stays 0 and the resolution callback is never invoked.
			if (!_physicalSize) return;
			if (sourceResolution == null) throw new FenterixInvalidArgumentException($"If {physicalSize} is set to true the parameter sourceResolution must not be null.", "sourceResolution");
			// A resolution of 0.1 gives 25.4 / 0.1 = 254, which Measure uses to convert pixels to
			// 1/96-inch units.
			_sourceDpi = INCH_IN_MM / sourceResolution();
		}
		#endregion

		#region public methods
		#region dispose
		protected override void Dispose(bool disposing)
		{
			// The flag keeps the renderer from being disposed twice, while the base class is still
			// called each time.
			if (!_isDisposed)
			{
				if (disposing)
					(_frameRenderer as IDisposable)?.Dispose();
				_isDisposed = true;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region image size
		public override BitmapSource Get(Size finalSize)
		{
			if (Stretch)
			{
				IsEnoughSpaceInXDirection = true;
				IsEnoughSpaceInYDirection = true;
			}
			else
			{
				// Physical mode fits only when the measured space is strictly larger in both
				// directions, so both flags always share one value.
				var isEnoughSpace = _availableSize.Width > finalSize.Width && _availableSize.Height > finalSize.Height;
				IsEnoughSpaceInXDirection = isEnoughSpace;
				IsEnoughSpaceInYDirection = isEnoughSpace;
			}

			// Converts 1/96-inch units to target pixels: 100 x 50 at 300 DPI gives 312.5 x 156.25.
			var targetSize = finalSize.Multiply(_targetDpi / 96.0);
			double scaleFactor;
			var image = _frameRenderer.Render(targetSize,
				VisualScaling.Create(
				renderedSize =>
				{
					// Averages the width and height ratios: rendering 200 x 100 for a 100 x 50
					// final size gives (2 + 2) / 2 = 2.
					var relativeScale = (renderedSize.Width / finalSize.Width + renderedSize.Height / finalSize.Height) / 2.0;
					var shorterEdge = Math.Min(finalSize.Width, finalSize.Height);
					var neutralizedScale = ScaleBelowThreshold(relativeScale, shorterEdge, OVERLAY_DOWNSCALING_IMAGE_LENGTH_THRESHOLD);
					if (Math.Abs(neutralizedScale - 1.0) < 0.01)
						return 1.0;
					return neutralizedScale;
				}), _physicalSize ? (double?) _targetDpi : null, out scaleFactor);
			Assertion.IsTrue(image.DpiX.AlmostEqual(image.DpiY));
			DesiredPosition = _positioningFunc(_mediaFrame, finalSize);
			return image;
		}

		public override Size Measure(Size availableSize)
		{
			_availableSize = availableSize.IsEmpty ||
							 availableSize.Width.IsNaNOrInfinity() ||
							 availableSize.Height.IsNaNOrInfinity()
				? _defaultAvailableSize
				: availableSize;
			// Stretch fits uniformly: 2000 x 1000 in 1024 x 1024 takes min(0.512, 1.024), giving
			// 1024 x 512. Physical mode at 254 DPI turns 2000 pixels into about 756 units.
			return new Size(_mediaFrame.Width, _mediaFrame.Height).Multiply(Stretch
				? Math.Min(_availableSize.Width / _mediaFrame.Width, _availableSize.Height / _mediaFrame.Height)
				: 96.0 / _sourceDpi);
		}
		#endregion
		#endregion
	}
}
