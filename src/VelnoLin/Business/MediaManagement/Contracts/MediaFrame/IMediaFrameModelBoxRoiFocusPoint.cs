/*
 * Extends a media frame model with an IBoxRoiFocusPoint focus point that callers can both read and
 * replace.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IMediaFrameModelBoxRoiFocusPoint : IMediaFrameModel
    {
        IBoxRoiFocusPoint FocusPoint { get; set; }
    }
}
