using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// Panorama frame whose region of interest follows a spline focus point.
    /// </summary>
    public interface IMediaFrameVolPanoramaModel : IMediaFrameSplineRoiFocusPoint, IMediaFramePanoramaRegionVolProjection
    {
        /// <summary>
        /// Gets or sets a flag for fitting extent to volume.
        /// </summary>
        bool FitExtentToVolume { get; set; }
    }
}
