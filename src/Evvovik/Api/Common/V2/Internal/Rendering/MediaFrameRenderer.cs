/*
 * Renders an API media frame snapshot to a bitmap. The snapshot is converted to the library's
 * frame model, annotation visibility is optionally adjusted, and a renderer from the render
 * service draws the frame at the pixel size derived from the snapshot. The simpler overload
 * renders annotations as converted. The other overload applies the visibility flags and also hides
 * rectangle annotations on curved volume slice frames.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Rendering;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Api.Common.V2.Internal.Rendering
{
    internal class MediaFrameRenderer : IMediaFrameRenderer
    {
        private readonly IMediaFrameModelRenderService _mediaFrameModelRenderService;
        private readonly MediaFrame.MediaFrameSnapshotConverter _mediaFrameSnapshotConverter;

        public MediaFrameRenderer(
            IMediaFrameModelRenderService mediaFrameModelRenderService,
            MediaFrame.MediaFrameSnapshotConverter mediaFrameSnapshotConverter)
        {
            _mediaFrameModelRenderService = mediaFrameModelRenderService;
            _mediaFrameSnapshotConverter = mediaFrameSnapshotConverter;
        }

        public BitmapSource RenderMediaFrame(MediaFrameSnapshot frame)
        {
            var fenterixFrame = _mediaFrameSnapshotConverter.ToFenterix(frame);

            return RenderFenterixFrame(frame, fenterixFrame);
        }

        /// <summary>
        /// A null flag leaves that annotation group as converted, true shows it and false hides it.
        /// For example, (null, false) hides only user-defined annotations and leaves position
        /// guides untouched.
        /// </summary>
        public BitmapSource RenderMediaFrame(MediaFrameSnapshot frame, bool? renderPositionGuideAnnotations, bool? renderUserDefinedAnnotations)
        {
            var fenterixFrame = _mediaFrameSnapshotConverter.ToFenterix(frame);
            if (renderPositionGuideAnnotations != null)
            {
                fenterixFrame.Annotations.Where(a => a.IsPositionGuideAnnotation()).ForEach(a => a.IsHidden = !renderPositionGuideAnnotations.Value);
            }
            if (renderUserDefinedAnnotations != null)
            {
                fenterixFrame.Annotations.Where(a => a.IsUserDefinedAnnotation()).ForEach(a => a.IsHidden = !renderUserDefinedAnnotations.Value);
            }
            DisableForeignFrameRotationIndicator(fenterixFrame);
            return RenderFenterixFrame(frame, fenterixFrame);
        }

        /// <summary>
        /// Uses an exact type comparison, so subclasses of MediaFrameVolSliceCurvedModel are not
        /// matched. On a match, every RectangleAnnotationModel on the frame is hidden.
        /// </summary>
        private static void DisableForeignFrameRotationIndicator(IMediaFrameModel fenterixFrame)
        {
            if (fenterixFrame.GetType() == typeof (MediaFrameVolSliceCurvedModel))
            {
                fenterixFrame.Annotations.OfType<RectangleAnnotationModel>().ForEach(a => a.IsHidden = true);
            }
        }

        private BitmapSource RenderFenterixFrame(MediaFrameSnapshot frame, IMediaFrameModel frameToRender)
        {
            // The renderer is disposed when the method exits, after Render has returned its bitmap
            // or the exception below has been thrown.
            using var renderer = _mediaFrameModelRenderService.TryGetRenderer(frameToRender);
            if (renderer == null)
            {
                throw new NotSupportedException("This frame can not be rendered. Perhaps the media is not supported by the frame type?");
            }

            // The output size is taken from the original snapshot, not from the converted model.
            var frameSizeInPixels = MediaFrame.MediaFrameSnapshotConverter.GetFrameSizeInPixels(frame);

            return renderer.Render(frameSizeInPixels);
        }
    }
}
