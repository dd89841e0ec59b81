/*
 * Decides which media models MediaBaseModelRenderer can handle and builds renderers through the
 * constructor delegate it passes to the base factory. A model qualifies only when a slice frame
 * can be created for it and the frame render service accepts that frame.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Rendering
{
    public class MediaBaseModelRendererFactory : TypeBasedRendererFactory<IMediaBaseModel, MediaBaseModelRenderer>
    {
        private readonly IMediaFrameFactory _mediaFrameFactory;
        private readonly IMediaFrameModelRenderService _frameRenderService;

        public MediaBaseModelRendererFactory(Func<MediaBaseModelRenderer> ctorFunc, IMediaFrameFactory mediaFrameFactory, IMediaFrameModelRenderService frameRenderService) : base(ctorFunc)
        {
            _mediaFrameFactory = mediaFrameFactory;
            _frameRenderService = frameRenderService;
        }

        /// <summary>
        /// A slice frame is built only to ask the render service whether it can render it. When the
        /// factory cannot create such a frame, this returns false without building one.
        /// </summary>
        protected override bool CanHandleOverride(IMediaBaseModel context)
        {
            if (_mediaFrameFactory.CanCreateNewAndSetMedia(context, VolumeProjectionType.Slice))
            {
                var frame = _mediaFrameFactory.CreateNewAndSetMedia(context, VolumeProjectionType.Slice);

                return _frameRenderService.CanRender(frame);
            }
            return false;
        }
    }
}
