/*
 * Binds the shared render service to media frame models and their renderer type.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Presentation.Common.Rendering
{
    public sealed class MediaFrameModelRenderService : TypedRenderService<IMediaFrameModel, IMediaFrameModelRenderer>, IMediaFrameModelRenderService
    {        
        /// <summary>
        /// All lookups delegate to the given IRenderService.
        /// </summary>
        public MediaFrameModelRenderService(IRenderService renderService) : base(renderService)            
        {
        }
    }
}
