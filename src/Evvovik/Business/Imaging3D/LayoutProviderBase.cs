/*
 * Base class for 3D layout providers. It holds the media frame factory that subclasses use to
 * build frames and a logger obtained for the runtime subclass type. Its helpers attach annotations
 * only when the target frame accepts them. The rectangle helpers build a RectangleAnnotationModel
 * tied to one slice projection, drawn by default as a solid line of thickness 1. Dispose is an
 * empty virtual hook.
 */
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Business.Imaging3D
{
    public abstract class LayoutProviderBase
    {
        protected readonly ISidexisMediaFrameFactory _frameFactory;
        private readonly ILogger _logger;

        protected LayoutProviderBase(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService)
        {
            _frameFactory = frameFactory;
            // GetType() returns the concrete subclass, so the logger is obtained for
            // MprLayoutProvider rather than for this base.
            _logger = loggerService.GetLogger(GetType());
        }

        protected void TryAddAnnotation(IAnnotationHost annotableMediaFrame, IAnnotationModel annotation)
        {
            // A null frame, a null annotation or a frame that refuses the annotation is skipped
            // without any error or report.
            if (
                annotableMediaFrame != null 
                && annotation != null 
                && annotableMediaFrame.CanAddAnnotation(annotation)
            )
            {
                annotableMediaFrame.AddAnnotation(annotation);
            }
        }

        protected void TryAddAnnotation(IEnumerable<IAnnotationHost> annotableMediaFrames, Func<IAnnotationModel> annotationProvider)
        {
            // The provider is invoked once per frame, so a factory that returns a new model gives
            // each frame its own instance instead of one shared model.
            annotableMediaFrames.ForEach(i => TryAddAnnotation(i, annotationProvider.Invoke()));
        }

        protected RectangleAnnotationModel CreateRectangleAnnotationModel(IMediaFrameVolSliceProjection mediaFrameVolSliceProjection, RectangleAnnotationAppearance rectangleAnnotationAppearance)
        { 
            // Defaults to a solid dash style and a thickness of 1.
            return CreateRectangleAnnotationModel(mediaFrameVolSliceProjection, rectangleAnnotationAppearance, DashStyles.Solid, 1);
        }

        protected RectangleAnnotationModel CreateRectangleAnnotationModel(IMediaFrameVolSliceProjection mediaFrameVolSliceProjection, RectangleAnnotationAppearance appearance, DashStyle style, double thickness)
        {
            // The rectangle identifies its projection by that projection's Guid and Slice,
            // whichever frame it is later added to.
            return new RectangleAnnotationModel(mediaFrameVolSliceProjection.Guid, mediaFrameVolSliceProjection.Slice, appearance)
            {
                Style = style,
                Thickness = thickness
            };
        }
        
        /// <summary>
        /// Does nothing here; subclasses that hold resources override it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
