using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A slice across a panorama curve (transversal or longitudinal to the curve).
    /// </summary>
    public interface IMediaFrameVolSliceCurvedModel : IMediaFrameVolSliceProjection, IMediaFrameSplineRoiFocusPoint, IMediaFramePanoramaRegionVolProjection
    {
    }
}
