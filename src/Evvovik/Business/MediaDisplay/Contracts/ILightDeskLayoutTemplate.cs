using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// Arranges the frames and placeholders of the light desk in a workspace of the given size; the constraints
    /// give the places that frames and placeholders must keep.
    /// </summary>
    public interface ILightDeskLayoutTemplate
    {
        void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize);
    }
}
