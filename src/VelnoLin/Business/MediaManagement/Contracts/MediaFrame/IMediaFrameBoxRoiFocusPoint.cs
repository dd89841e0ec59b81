using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// Volume frame whose focus point lies in a box shaped region of interest (slice and 3D frames).
    /// </summary>
    public interface IMediaFrameBoxRoiFocusPoint : IMediaFrameModelFenterixFocusPoint<IBoxRoiFocusPoint>
    {
    }
}
