/*
 * Panorama frame view model, a spline projection whose Model is narrowed to
 * IMediaFrameVolPanoramaModel.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IMediaFrameVolPanoramaViewModel : IMediaFrameViewModelVolSplineProjection
    {
        IMediaFrameVolPanoramaModel Model { get; set; }
    }
}
