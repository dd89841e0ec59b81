/*
 * Exposes the panorama spline of a volume medium to API callers. Both public methods fetch the
 * panorama region through TryGetPanoramaRegion and rebuild a spline-defined region from it;
 * GetSplines reports its size, while GetSplinePosition maps a volume point into spline
 * coordinates.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using Evvovik.Api.Common.V2.MediaFrame.Splines;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame.Splines
{
    public class SplineAdapter : ISplineAdapter
    {
        private readonly IMediaManager _mediaManager;

        public SplineAdapter(IMediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        public SplinesForMedia GetSplines(Guid media)
        {
            var panoramaRegion = TryGetPanoramaRegion(media);
            // A medium without a panorama region yields an empty collection rather than an error.
            if (panoramaRegion == null)
                return new SplinesForMedia(new Spline[0]);
            var spline = SplineRoiFocusPoint.ToSplineDefinedRoi(panoramaRegion);
            // At most one spline is reported: its thickness and height come from the region, its
            // length from the rebuilt spline curve.
            return new SplinesForMedia(new[] {new Spline(panoramaRegion.Thickness, panoramaRegion.Height, spline.Spline.GetLength())});
        }

        public SplinePosition GetSplinePosition(Guid media, System.Windows.Media.Media3D.Point3D positionInVolume)
        {
            var panoramaRegion = TryGetPanoramaRegion(media);
            // Unlike GetSplines, a missing region here throws ArgumentException.
            if (panoramaRegion == null)
                throw new ArgumentException("The media does not have a spline");

            var splineRoiFocusPoint = new SplineRoiFocusPoint(SplineRoiFocusPoint.ToSplineDefinedRoi(panoramaRegion));
            var newSplineFocusPoint = splineRoiFocusPoint.ChangePosition(positionInVolume);
            return new SplinePosition(newSplineFocusPoint.RoiPosition.X, newSplineFocusPoint.RoiPosition.Y, newSplineFocusPoint.RoiPosition.Z);
        }

        private PanoramaRegion TryGetPanoramaRegion(Guid media)
        {
            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(media);
            // Null when the media manager returns no volume model for this GUID; a volume whose
            // PanoramaCurve is null also gives null.
            if (volumeModel == null)
                return null;
            return volumeModel.PanoramaCurve;
        }
    }
}
