/*
 * Spline computation over PanoramaRegion data, exposing its total length and sampled points and
 * normals. GetNormal answers either for a curve parameter t or for a 3D point.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    public interface ISplineComputation
    {
        PanoramaRegion SplineData { get; }

        double Length { get; }

        IList<Point3D> SampledPoints { get; }

        IList<Vector3D> SampledNormals { get; }

        Vector3D GetNormal(double t);

        Vector3D GetNormal(Point3D point);
    }
}
