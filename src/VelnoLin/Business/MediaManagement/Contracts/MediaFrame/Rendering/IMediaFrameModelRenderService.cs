using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    /// <summary>
    /// Finds the renderer registered for a media frame model.
    /// </summary>
    public interface IMediaFrameModelRenderService : ITypedRenderService<IMediaFrameModel, IMediaFrameModelRenderer>
    {
    }
}
