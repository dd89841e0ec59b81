using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// Volume frame whose focus point follows a panorama spline (panorama and curved slice frames).
    /// </summary>
    public interface IMediaFrameSplineRoiFocusPoint : IMediaFrameModelFenterixFocusPoint<ISplineRoiFocusPoint>
    {
    }
}
