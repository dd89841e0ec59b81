/*
 * Turns a raster image model into an ExportableImage by taking its default source image through
 * optional post-processing and an optional demo watermark, then writing it with the exporter
 * chosen by format postfix. Filtering and brightness/contrast run only when the config flag equals
 * 1 and a media frame configuration is given, while marker placement and rotation run in every
 * case. Errors in that stage are logged and export goes on with the image as last assigned. Each
 * stage replaces the shared local image, so later stages and the exporter see the earlier results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using WELVEZA.Business;
using WELVEZA.Helper;
using VelnoLin.Tools.TextRendering;

namespace WELVEZA.Converter
{
    /// <summary>
    ///     Converter class for converting an <see cref="VelnoLin.Business.MediaManagement.Contracts.MediaBase.IRasterImageModel" /> to an
    ///     <see cref="ExportableImage" />.
    /// </summary>
    public class ModelToExportableImageConverter
    {
        /// <summary>
        /// Resolves the file exporter from the format postfix on each call.
        /// </summary>
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the auto post-processing flag that decides whether filtering and black/white
        /// processing run.
        /// </summary>
        private readonly WelvezaConfig _welvezaConfig;
        /// <summary>
        /// Called on each post-processing run, so each export gets the locator the factory returns
        /// at that time.
        /// </summary>
        private readonly Func<IFilterLocator> _filterLocatorFactory;

        /// <summary>
        ///     Constructor which needs an <see cref="ILoggerService" />.
        /// </summary>
        /// <param name="loggerService">Injected by DI.</param>
        /// <param name="importerExporterLocator"></param>
        /// <param name="welvezaConfig"></param>
        /// <param name="filterLocatorFactory"></param>
        public ModelToExportableImageConverter(
            ILoggerService loggerService,
            IImporterExporterLocator importerExporterLocator,
            WelvezaConfig welvezaConfig,
            Func<IFilterLocator> filterLocatorFactory)
        {
            _importerExporterLocator = importerExporterLocator;
            _welvezaConfig = welvezaConfig;
            _filterLocatorFactory = filterLocatorFactory;

            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        ///     Converts an <see cref="IRasterImageModel" /> to an <see cref="ExportableImage" />.
        /// </summary>
        /// <param name="rasterImageModel">The ds4 image model.</param>
        /// <param name="formatPostfix">The image format as postfix which can be found in the constants.</param>
        /// <param name="demoMode">Indicates that the model should be exported in demo mode.</param>
        /// <param name="mediaFrameConfiguration"></param>
        /// <returns></returns>
        public ExportableImage FromRasterImage(IRasterImageModel rasterImageModel, string formatPostfix, bool demoMode,
            IMediaFrameConfiguration mediaFrameConfiguration)
        {
            // The `as` cast gives null when the located exporter is not a raster image exporter;
            // the null-conditional call at the end then skips export and passes a null result on.
            var exporter = _importerExporterLocator.GetExporter(formatPostfix) as IRasterImageFileExporter;

            // This cast sits outside the try, so a source image that is not an
            // IFenterixRasterImage throws to the caller instead of being logged.
            IFenterixRasterImage fenterixRasterImage = (IFenterixRasterImage)rasterImageModel.GetDefaultSourceInstance().RasterImage;
            LRMarkerProcessor lrMarkerProcessor;
            try
            {
                // Only the exact value 1 turns processing on; for example 0 or 2 both skip it, as
                // does a null configuration.
                if (_welvezaConfig.Config_fDoAutoPostProc == 1 && mediaFrameConfiguration != null)
                {
                    // Image Filterng
                    var filterLocator = _filterLocatorFactory.Invoke();
                    // Parameters the locator cannot resolve come back null and are dropped; with
                    // three parameters and one unknown, two filters are applied.
                    IEnumerable<IFenterixViewFilter> defaultViewFilters =
                        mediaFrameConfiguration.ViewFilterParameter
                            .Select(w => filterLocator.TryGetViewFilterInstance(w))
                            .Where(w => w != null)
                            .ToList();

                    // Start filtering
                    fenterixRasterImage = fenterixRasterImage.ApplyViewFilters(defaultViewFilters);

                    // Apply brightness and contrast
                    double? contrast = mediaFrameConfiguration.Contrast;
                    // A missing brightness or contrast falls back to 0.0 in the processor call
                    // below.
                    double? brightness = mediaFrameConfiguration.Brightness;

                    // Start black/white level processing
                    var blackWhiteProc = new BCGIPProcessor(fenterixRasterImage, brightness ?? 0.0f, contrast ?? 0.0f,
                        1.0f, mediaFrameConfiguration.ApplyInversion, mediaFrameConfiguration.ApplyPseudoColors);
                    fenterixRasterImage = blackWhiteProc.Process();
                }

                // Start marker placement, even if no autoproc demanded
                lrMarkerProcessor = new LRMarkerProcessor(rasterImageModel, fenterixRasterImage);
                // The marker processor's output replaces the working image, so rotation and export
                // use the marked image.
                fenterixRasterImage = lrMarkerProcessor.RasterImage;

                // Rotate image
                double rotation = rasterImageModel.Rotation;
                // Rotation is skipped when the angle is almost zero, which avoids resampling an
                // unrotated image.
                if (!rotation.AlmostEqual(0)) fenterixRasterImage = fenterixRasterImage.Rotate(rotation);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; export proceeds with whatever image the last
                // successful stage produced.
                _logger.Error($"Error when doing the post processing, message is: {ex.Message}, Stack Trace is: {ex.StackTrace}");
            }


            //----------------------------------------------------------------------
            // Display image
            if (demoMode)
            {
                // Written by the render thread and read by the caller after the wait, so a render
                // failure reaches the calling thread.
                Exception threadException = null;
                // The caller blocks until the render thread signals, so fenterixRasterImage is
                // reassigned before export reads it.
                using (var evt = new AutoResetEvent(false))
                {
                    var bgRender = ThreadHelper.CreateBackgroundThread(() =>
                    {
                        try
                        {
                            // The text renderer is sized to the image's own format and pixel
                            // dimensions, so the blend below covers the whole image from origin
                            // 0,0.
                            var renderer = new TextRenderer(new TextAnnotationItem("DEMO", Alignment2D.Center, new Point(0, 0)),
                                fenterixRasterImage.Header.Format, fenterixRasterImage.Header.PixelWidth,
                                fenterixRasterImage.Header.PixelHeight);
                            var compositor = new RasterImageCompositor(fenterixRasterImage);
                            compositor.Blend(new RasterImageCompositorData(renderer.Pixels, 0, 0, renderer.Width, renderer.Height));
                            fenterixRasterImage = compositor.CreateSnapshot();
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.Message, ex);
                            threadException = ex;
                        }
                        finally
                        {
                            // Signalling in finally releases the waiting caller whether rendering
                            // succeeds or fails.
                            evt.Set();
                        }
                    });

                    // The render work runs on a thread set to the single-threaded apartment state
                    // before it starts.
                    bgRender.SetApartmentState(ApartmentState.STA);
                    bgRender.Start();
                    // Blocks until the render thread signals, so the watermarked image is in place
                    // before the export below reads it.
                    evt.WaitOne();

                    if (threadException != null)
                        throw threadException;
                }
            }

            // The final argument passes false to the exporter for every call made here.
            var exportResult = exporter?.Export(fenterixRasterImage.PixelData, fenterixRasterImage.Header,
                formatPostfix, rasterImageModel, false);

            return new ExportableImage(exportResult);
        }
    }
}
