using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Presentation.Scenes3D.DataTypes;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
  public partial class SplineComputation : ISplineComputation
  {
    private readonly PanoramaRegion _splineData;
    private CatmullRomSpline _spline;

    /// <summary>
    /// The curve through the region's transformed control points (normals about +Z, as the region's own
    /// spline builds them), sampled every <paramref name="sampling"/> mm.
    /// </summary>
    public SplineComputation(PanoramaRegion splineData, double sampling)
    {
      _splineData = splineData;
      _spline = new CatmullRomSpline(System.Linq.Enumerable.ToList(splineData.Spline.TransformedControlPoints), new Vector3D(0, 0, 1));
      _spline.ComputeSampledPointsAndNormals(sampling);
    }

    /// <summary>
    /// Source data of the spline computation.
    /// </summary>
    public PanoramaRegion SplineData { get { return _splineData; } }

    /// <summary>
    /// Points sampled at equal distances on the spline.
    /// </summary>
    public IList<Point3D> SampledPoints => _spline.SampledPoints;

    /// <summary>
    /// Point normals sampled at equal distances on the spline.
    /// </summary>
    public IList<Vector3D> SampledNormals => _spline.SampledNormals;

    /// <summary>
    /// Length of spline.
    /// </summary>
    public double Length => _spline.GetLength();

    /// <summary>
    /// Gets the normal vector at parameter t.
    /// </summary>
    public Vector3D GetNormal(double t)
    {
      // The parameter t is passed to the spline unchanged; it is not clamped or checked here.
      return _spline.GetNormal(t);
    }

    /// <summary>
    /// Get the normal at the closest point to the position vector.
    /// </summary>
    public Vector3D GetNormal(Point3D point)
    {
      // The point is first projected onto the spline to get its parameter, and the normal is taken
      // at that parameter, so points off the curve still yield a normal.
      _spline.GetClosestPoint(point, out double t);
      return _spline.GetNormal(t);
    }
  }
}
