/*
 * Trims a spline to the part that passes through a 3D extent. It samples the spline at evenly
 * spaced parameters and tests each sample against the extent, along with the two points offset
 * half the thickness along the normal. It then builds Catmull-Rom splines from the matching run of
 * samples and from the samples before it. The result is cached and returned again while the three
 * provider values stay unchanged.
 */
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Extensions.Progress;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Processing
{
  internal class EffectiveSplineCalculator
  {
    internal const double MaxCurveLengthMm = 5;
    internal const int MinNumCurves = 30;

    private readonly Func<Rect3D?> _extentProvider;
    private readonly Func<SplineBase> _splineProvider;
    private readonly Func<double?> _thicknessProvider;

    private readonly Vector3D _upVector = new Vector3D(0, 0, 1);

    private Rect3D _previousExtent;

    private EffectiveSplineResult _previousResult;

    private SplineBase _previousSpline;

    private double _previousThickness;

    public EffectiveSplineCalculator(Func<SplineBase> splineProvider, Func<Rect3D?> extentProvider, Func<double?> thicknessProvider)
    {
      _splineProvider = splineProvider ?? throw new ArgumentNullException(nameof(splineProvider));
      _extentProvider = extentProvider ?? throw new ArgumentNullException(nameof(extentProvider));
      _thicknessProvider = thicknessProvider ?? throw new ArgumentNullException(nameof(thicknessProvider));
    }

    public EffectiveSplineResult CalculateEffectiveSpline()
    {
      var originalSpline = _splineProvider();
      var extent = _extentProvider();
      var thickness = _thicknessProvider();

      if (originalSpline == null || extent == null || thickness == null)
        return null;

      var e = extent.Value;
      var t = thickness.Value;

      // Test if the inputs have not been changed
      if (Equals(originalSpline, _previousSpline) && Equals(e, _previousExtent) && FloatingPointExtensions.AlmostEqual(t, _previousThickness) && _previousResult != null)
        return _previousResult;

      _previousExtent = e;
      _previousSpline = originalSpline;
      _previousThickness = t;

      // CalcNumCurves never returns fewer than 30 curves, and one extra sample puts a point at
      // both ends, so numSamples is at least 31 and u never divides by zero.
      var numSamples = CalcNumCurves(originalSpline.GetLength()) + 1;

      var startIndex = 0;
      var endIndex = numSamples - 1;

      var pointList = new List<Point3D>();

      var isStartIndex = false;
      var isEndIndex = false;

      // Sample the spline and find the range of samples that touch the extent
      for (var j = 0; j < numSamples; j++)
      {
        var u = j / (double)(numSamples - 1);

        var pos = originalSpline.GetPoint(u);
        var halfNormal = originalSpline.GetNormal(u) * t / 2;
        var posPos = pos + halfNormal;
        var negPos = pos - halfNormal;

        // A hit opens the range and moves endIndex to it. Before the first hit, startIndex follows
        // each miss, so it lands one sample before the first hit. The first miss after a hit
        // becomes endIndex, which gives one sample of margin on each side; a later hit reopens the
        // range.
        if (e.Contains(pos) || e.Contains(posPos) || e.Contains(negPos))
        {
          isStartIndex = true;
          isEndIndex = false;
          endIndex = j;
        }
        else if (!isStartIndex)
        {
          startIndex = j;
        }
        else if (!isEndIndex)
        {
          endIndex = j;
          isEndIndex = true;
        }

        pointList.Add(pos);
      }

      // If no sample hits, both indices end at the last sample, so this spline gets one point.
      var newSpline = new CatmullRomSpline(pointList.GetRange(startIndex, endIndex - startIndex + 1), _upVector);

      // Shares the startIndex sample with the effective spline.
      var croppedSpline = new CatmullRomSpline(pointList.GetRange(0, startIndex + 1), _upVector);

      return _previousResult = new EffectiveSplineResult(croppedSpline, newSpline, originalSpline);
    }

    internal static int CalcNumCurves(double splineLength)
    {
      // Example: 300 mm gives ceil(60 - 30) = 30 extra curves, so 60; 100 mm gives -10, which is
      // clamped to 0, so 30.
      var add = (int)Math.Ceiling(splineLength / MaxCurveLengthMm - MinNumCurves);

      return MinNumCurves + (add > 0 ? add : 0);
    }
  }
}
