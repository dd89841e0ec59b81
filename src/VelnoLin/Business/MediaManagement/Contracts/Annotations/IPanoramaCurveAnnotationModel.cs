/*
 * Colored line annotation whose PanoramaRegion spline data and 3D RoiPosition are both settable.
 */
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IPanoramaCurveAnnotationModel : IColoredLineAnnotationModel
    {
        PanoramaRegion SplineData { get; set; }

        Point3D RoiPosition { get; set; }
    }
}
