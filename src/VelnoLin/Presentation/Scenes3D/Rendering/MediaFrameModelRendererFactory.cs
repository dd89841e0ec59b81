/*
 * Decides whether a media frame model should be drawn by a MediaFrameModelRenderer, and the base
 * factory builds the renderer with the supplied constructor function. CanHandleOverride accepts a
 * model only when media frame views are available, the model has a MediaRoot, and the model
 * accepts that root.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Contracts;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using System;

namespace VelnoLin.Presentation.Scenes3D.Rendering
{
    /// <summary>
    /// Factory for <see cref="MediaFrameModelRenderer"/>.
    /// </summary>
    public class MediaFrameModelRendererFactory : TypeBasedRendererFactory<IMediaFrameModel, MediaFrameModelRenderer>
    {
        /// <summary>
        /// Global switch consulted before anything on the model is read, so no model is handled
        /// while it reports views as unavailable.
        /// </summary>
        private readonly IMediaFrameViewCapability _mediaframeViewCapability;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameModelRendererFactory"/> class.
        /// </summary>
        /// <param name="ctorFunc"></param>
        /// <param name="mediaframeViewCapability">The media frame capability.</param>
        public MediaFrameModelRendererFactory(Func<MediaFrameModelRenderer> ctorFunc, IMediaFrameViewCapability mediaframeViewCapability) : base(ctorFunc)
        {
            _mediaframeViewCapability = mediaframeViewCapability;
        }

        /// <inheritdoc />
        protected override bool CanHandleOverride(IMediaFrameModel context)
        {
            if (!_mediaframeViewCapability.MediaFrameViewsAreAvailable) return false;

            // A model with no media root is rejected before Accepts is called, so Accepts is never
            // passed null from here.
            if (context.MediaRoot == null)
                return false;

            if (!context.Accepts(context.MediaRoot))
                return false;

            // Reached only when all three checks pass.
            return true;
        }
    }
}
