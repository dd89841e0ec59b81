/*
 * Turns the image model held in Context into a bitmap that keeps within a size limit, applying the
 * model's own mirroring and rotation. Context must be set before Render is called, and Dispose
 * does nothing.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    public class RasterImageModelRenderer : IRendererInternal<IRasterImageModel>
    {
        #region Properties and fields

        private readonly ILogger _logger;
        private IRasterImageModel _context;

        #endregion

        #region Construction and disposal

        public RasterImageModelRenderer(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        #endregion

        #region Methods and events

        public void Dispose()
        {

        }

        public IRasterImageModel Context
        {
            get => _context;
            set => _context = value;
        }

        /// <summary>
        /// Context is read once into a local; if it is null, the Load call throws a
        /// NullReferenceException.
        /// </summary>
        public BitmapSource Render(Size sizeLimit)
        {
            var model = Context;

            _logger.DebugFormat($"Render called for {model} with size limit {sizeLimit}");

            // The model is loaded before MirrorAndRotateToBitmap is called, and its own Mirroring
            // and Rotation are passed back into that call.
            model.Load();
            return model.MirrorAndRotateToBitmap(
                model.Mirroring, model.Rotation, true, sizeLimit);
        } 
        #endregion
    }
}
