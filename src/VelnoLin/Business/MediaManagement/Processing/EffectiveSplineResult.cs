/*
 * Holds the cropped, effective and original splines built by EffectiveSplineCalculator. Each
 * length is computed on first read and kept in a nullable field, so GetLength runs at most once
 * per spline.
 */
using VelnoLin.Tools.CppCliLib;

namespace VelnoLin.Business.MediaManagement.Processing
{
  internal class EffectiveSplineResult
  {
    /// <summary>
    /// Null until the matching length property is first read.
    /// </summary>
    private double? _croppedSplineLengthMm;
    private double? _effectiveSplineLengthMm;
    private double? _originalSplineLengthMm;

    internal EffectiveSplineResult(SplineBase croppedSpline, SplineBase effectiveSpline, SplineBase originalSpline)
    {
      CroppedSpline = croppedSpline;
      EffectiveSpline = effectiveSpline;
      OriginalSpline = originalSpline;
    }

    public SplineBase CroppedSpline { get; }

    public double CroppedSplineLengthMm => _croppedSplineLengthMm ?? (_croppedSplineLengthMm = CroppedSpline.GetLength()).Value;

    public SplineBase EffectiveSpline { get; }

    public double EffectiveSplineLengthMm => _effectiveSplineLengthMm ?? (_effectiveSplineLengthMm = EffectiveSpline.GetLength()).Value;

    public SplineBase OriginalSpline { get; }

    public double OriginalSplineLengthMm => _originalSplineLengthMm ?? (_originalSplineLengthMm = OriginalSpline.GetLength()).Value;
  }
}
