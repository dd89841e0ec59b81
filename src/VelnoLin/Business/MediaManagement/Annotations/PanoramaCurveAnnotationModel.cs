using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <inheritdoc cref="IPanoramaCurveAnnotationModel" />
    public class PanoramaCurveAnnotationModel : ColoredLineAnnotationModel, IPanoramaCurveAnnotationModel
    {
        private PanoramaRegion _splineData;
        private Point3D _roiPosition;

        /// <summary>The panorama region whose curve is drawn.</summary>
        public PanoramaRegion SplineData
        {
            get => _splineData;
            set => CompareSetRaiseProperty(ref _splineData, value, () => SplineData);
        }

        /// <summary>The position in the region (region coordinates) that the curve marks.</summary>
        public Point3D RoiPosition
        {
            get => _roiPosition;
            set => CompareSetRaiseProperty(ref _roiPosition, value, () => RoiPosition);
        }
    }
}
