/*
 * Wraps another image provider to place its image inside a fraction of a workspace. Measure
 * records the full available size and asks the inner provider to measure only the configured
 * fraction of it. Get takes the inner image and computes the position with the centering function
 * from the final size, the recorded workspace size and the inner provider's own desired position.
 * It also sets the overlay font size from the image's shorter side. Disposal passes through to the
 * inner provider.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  public sealed class WorkspaceImageProvider : ImageProvider
  {
    /// <summary>
    /// Image side length, in the same units as finalSize, below which the overlay font size is
    /// scaled down.
    /// </summary>
    private const double FONT_DOWNSCALING_IMAGE_LENGTH_THRESHOLD = 250.0;

    private readonly Size _fractionOfAvailableSpace;
    private readonly Func<Size, Size, Point, Point> _centeringFunc;
    private readonly ImageProvider _innerProvider;
    private bool _isDisposed;

    /// <summary>
    /// Written by Measure and read by Get, so Get only sees a real workspace size after Measure has
    /// run; until then it is an empty 0 by 0 size.
    /// </summary>
    private Size _availableWorkspaceSize;

    public override bool Stretch
    {
      get { return _innerProvider.Stretch; }
    }

    public WorkspaceImageProvider(Size fractionOfAvailableSpace, Func<Size, Size, Point, Point> centeringFunc, ImageProvider innerProvider)
    {
      // Size.Empty is not an all-zero size, so a zero fraction still passes this check.
      Assertion.IsTrue(Size.Empty != fractionOfAvailableSpace, "fractionOfAvailableSpace");
      Assertion.NotNull(centeringFunc, () => centeringFunc);
      Assertion.NotNull(innerProvider, () => innerProvider);

      _fractionOfAvailableSpace = fractionOfAvailableSpace;
      _centeringFunc = centeringFunc;
      _innerProvider = innerProvider;
    }

    /// <summary>
    /// The flag makes the inner provider be disposed at most once. It is disposed only on an
    /// explicit dispose, not on a finalizer pass, and the base disposal runs on every call.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!_isDisposed)
      {
        if (disposing)
          _innerProvider.Dispose();

        _isDisposed = true;
      }

      base.Dispose(disposing);
    }

    public override BitmapSource Get(Size finalSize)
    {
      var source = _innerProvider.Get(finalSize);
      DesiredPosition = _centeringFunc(finalSize, _availableWorkspaceSize, _innerProvider.DesiredPosition);

      // The base size 10.0 is scaled by ScaleBelowThreshold using the smaller of the final width
      // and height against the 250 threshold.
      DesiredOverlayFontSize = ScaleBelowThreshold(10.0, Math.Min(finalSize.Width, finalSize.Height), FONT_DOWNSCALING_IMAGE_LENGTH_THRESHOLD);

      return source;
    }

    public override Size Measure(Size availableSize)
    {
      _availableWorkspaceSize = availableSize;
      
      // Scales each axis separately, for example 800 by 600 available with a fraction of 0.5 by
      // 1.0 gives the inner provider 400 by 600.
      return _innerProvider.Measure(new Size(
        availableSize.Width * _fractionOfAvailableSpace.Width, 
        availableSize.Height * _fractionOfAvailableSpace.Height));
    }
  }
}
