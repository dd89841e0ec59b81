/*
 * Renders an IMediaBaseModel to a bitmap by wrapping it in a slice-projection media frame and
 * handing that frame to a renderer from the frame render service. Context must be set before
 * Render is called. Each Render call builds a new frame, fits it to its region of interest,
 * renders within the size limit and then disposes the frame renderer.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Rendering
{
    public class MediaBaseModelRenderer : IRendererInternal<IMediaBaseModel>
    {
        private readonly ILogger _logger;
        private readonly IMediaFrameFactory _mediaFrameFactory;
        private readonly IMediaFrameModelRenderService _frameRenderService;
        
        private IMediaBaseModel _context;


        public MediaBaseModelRenderer(ILoggerService loggerService, IMediaFrameFactory mediaFrameFactory, IMediaFrameModelRenderService frameRenderService)
        {
            _mediaFrameFactory = mediaFrameFactory;
            _frameRenderService = frameRenderService;
            _logger = loggerService.GetLogger(GetType());
        }
        
        public IMediaBaseModel Context
        {
            get => _context;
            set
            {
                _context = value;
            }
        }

        public BitmapSource Render(Size sizeLimit)
        {
            _logger.Debug($"Rendering {Context}");

            // The frame type is chosen from the current Context, so Context must already be
            // assigned here.
            var frameType = _mediaFrameFactory.GetFrameType(Context, VolumeProjectionType.Slice);

            var frame = _mediaFrameFactory.CreateNewWithoutDefaultAnnotations(frameType);

            frame.MediaRoot = Context;
            // Context is replaced with whatever the frame now holds as its media root.
            Context = frame.MediaRoot;

            // Fitting to the region of interest before asking for a renderer means the frame is
            // rendered in its adapted state.
            frame.Adapt(FrameAdaptMode.FitRoi);

            var renderer = _frameRenderService.TryGetRenderer(frame);

            try
            {
                // A missing renderer becomes an exception, so a null bitmap is never returned.
                if (renderer == null)
                {
                    throw new FenterixInvalidArgumentException();
                }

                return renderer.Render(sizeLimit, VisualScaling.Default, null, out var _);
            }
            finally
            {
                // The renderer is disposed even when Render throws, because each call gets its own
                // renderer.
                if (renderer != null)
                {
                    renderer.Dispose();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
