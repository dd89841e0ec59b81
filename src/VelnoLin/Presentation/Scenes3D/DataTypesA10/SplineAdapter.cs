using System.Collections.Generic;
using System.Text;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.DataTypes;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
  /// <summary>
  /// Wraps a spline-defined ROI; until Initialize runs, the ROI is null and every member that reads
  /// InternalData fails.
  /// </summary>
  public class SplineAdapter : ISplineAdapter, IDataAdapterInternal<SplineDefinedRoi>
  {
    private SplineDefinedRoi _roi;
    private Vector3D _upVector;
    private double _sampling;


    /// <summary>
    /// Internal ya10 data.
    /// </summary>
    public SplineDefinedRoi InternalData
    {
      get => _roi;
      private set => _roi = value;
    }

    /// <summary>
    /// Control points of the spline.
    /// </summary>
    public IList<Point3D> ControlPoints => InternalData.Spline.ControlPoints;

    /// <summary>
    /// Up-Vector of the spline.
    /// </summary>
    public Vector3D UpVector
    {
      get => _upVector;
      private set => _upVector = value;
    }

    /// <summary>
    /// Sampling parameter.
    /// </summary>
    public double Sampling
    {
      get => _sampling;
      private set => _sampling = value;
    }

    /// <summary>
    /// Thickness in [mm] of the ROI.
    /// </summary>
    public double RoiThickness
    {
      get => InternalData.Thickness;
      set => InternalData.Thickness = value;
    }

    /// <summary>
    /// Normal offset in [mm] of the ROI.
    /// </summary>
    public double RoiOffsetNormal
    {
      get => InternalData.RoiOffsetNormal;
      set => InternalData.RoiOffsetNormal = value;
    }
    
    /// <summary>
    /// Begin of Roi relative to length of the spline 0 ... 1
    /// </summary>
    public double RoiStart
    {
      get => InternalData.RoiStart;
      set => InternalData.RoiStart = value;
    }

    /// <summary>
    /// End of Roi relative to length of the spline 0 ... 1
    /// </summary>
    public double RoiEnd
    {
      get => InternalData.RoiEnd;
      set => InternalData.RoiEnd = value;
    }

    /// <summary>
    /// Spline length.
    /// </summary>
    public double Length
    {
      get { return InternalData.Spline.GetLength(); }
    }

    /// <summary>
    /// Initializes the functional spline points.
    /// </summary>
    public void Initialize(IList<Point3D> points, Vector3D upVector, double sampling, double thickness)
    {
      UpVector = upVector;
      Sampling = sampling;

      // The up vector and the sampling are stored first, so they keep their new values even if
      // building the spline throws.
      var spline = new CatmullRomSpline(points, upVector);
#pragma warning disable CA2000
      InternalData = new SplineDefinedRoi(spline, thickness);
#pragma warning restore CA2000

      // Sampled points and normals have to exist before normals or length are read, so they are
      // computed right here instead of waiting to be asked for.
      InternalData.Spline.ComputeSampledPointsAndNormals(Sampling);
    }

    /// <summary>
    /// Returns true if the spline is initialized.
    /// </summary>
    public bool IsInitialized()
    {
      // Reads the field directly, because the InternalData getter would offer no guard against
      // null.
      return _roi != null;
    }

    /// <summary>
    /// Normal at relative position on the spline.
    /// </summary>
    public Vector3D GetNormal(double t)
    {
      return InternalData.Spline.GetNormal(t);
    }


    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      // Yields e.g. "Roi: 0.2 - 0.8 (5), Points: p1, p2)"; the closing parenthesis matches the one
      // opened before the thickness.
      sb.Append("Roi: ").Append(RoiStart).Append(" - ").Append(RoiEnd).Append(" (").Append(RoiThickness).Append("), Points: ");
      bool separatorNeeded = false;
      foreach (Point3D p in ControlPoints)
      {
        // The separator goes before every point except the first, so the list has no trailing
        // comma.
        if (separatorNeeded)
          sb.Append(", ");
        sb.Append(p);
        separatorNeeded = true;
      }
      sb.Append(")");

      return sb.ToString();
    }
  }
}
