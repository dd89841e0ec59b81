using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A planar slice through a volume (axial, coronal, sagittal or freely rotated).
    /// </summary>
    public interface IMediaFrameVolSliceModel : IMediaFrameVolSliceProjection, IMediaFrameBoxRoiFocusPoint
    {
    }
}
