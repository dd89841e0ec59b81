/*
 * Builds a single-image report for the frame in Context. Each BuildReport copies the frame,
 * adjusts the copy to the report settings and wraps it in a MediaFrameImageProvider. It then hands
 * the report item plus header and footer data to the report service along with the caller's
 * callbacks. The builder keeps the latest image provider so it can be disposed when a new build
 * starts or when the builder itself is disposed.
 */
using System;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Business.Common.Services;

namespace Evvovik.Business.Reporting
{
    /// <summary>
    /// single image report
    /// </summary>
    public class MediaFrameSingleImageReportBuilder : IReportBuilderInternal<IMediaFrameModel>, IDisposable
    {
        private readonly GeneralReportInfoProvider _infoProvider;
        private readonly MediaFrameReportInfoProvider _mediaFrameInfoProvider;
	    private readonly IReportService _reportService;
        private readonly IMediaFrameModelRenderService _renderService;
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly IUIDispatcherContext _uiContext;
        private IMediaFrameModelRenderer _renderer;
        private ImageProvider _imageProvider;

        public MediaFrameSingleImageReportBuilder(GeneralReportInfoProvider infoProvider,
					MediaFrameReportInfoProvider mediaFrameInfoProvider,
                    IReportService reportService,
					IMediaFrameModelRenderService renderService,
                    ISidexisMediaFrameFactory mediaFrameFactory,
                    IUIDispatcherContext uiContext)
        {
            _infoProvider = infoProvider;
            _mediaFrameInfoProvider = mediaFrameInfoProvider;
            _reportService = reportService;
            _renderService = renderService;
            _mediaFrameFactory = mediaFrameFactory;
            _uiContext = uiContext;
        }
        /// <summary>
        /// Must be set, with a loaded media root, before BuildReport is called.
        /// </summary>
        public IMediaFrameModel Context { get; set; }

        public void BuildReport(ReportBuildSettings settings, object styleID, Action<ReportResult> onReportCreated, Action<Exception> onReportCreationFailed)
        {
            // This check runs outside the try block, so its failure reaches the caller instead of
            // onReportCreationFailed.
            Assertion.IsTrue(Context.MediaRoot.IsLoaded, "MediaRoot must be loaded!");
            try
            {
                // The ROI, overlay and scale changes below are made on the frame returned by Copy,
                // not on Context.
                var mediaFrame = _mediaFrameFactory.Copy(Context);
                // Only the Dental style triggers the update between Context and the copy.
                if (styleID is ReportStyles && (ReportStyles)styleID == ReportStyles.Dental)
                    Context.UpdateDataFilterParameterAndFrameReferencesHack(mediaFrame);

                // The image provider of the previous build (its renderer's frame view) is let go
                // first, the last one when the preview lets go of the builder.
                Dispose();
                _renderer = _renderService.TryGetRenderer(mediaFrame);
                mediaFrame.ShowCompleteRoi(_uiContext);

                if (!settings.ShowOverlays)
                {
                    mediaFrame.RemoveOverlays();
                }
                if (settings.EnsureScales)
                {
                    mediaFrame.Annotations.OfType<IScaleAnnotationModel>().ForEach(scale => scale.IsHidden = false);
                }
                // Resolves Auto in the caller's own settings object: an 800 x 1200 frame becomes
                // Portrait, and a square frame becomes Landscape.
                if (settings.LayoutFormat == ReportLayoutFormats.Auto)
                {
                    settings.LayoutFormat = mediaFrame.Width < mediaFrame.Height ? ReportLayoutFormats.Portrait : ReportLayoutFormats.Landscape;
                }
                // The positioning callback always answers the origin, and the resolution callback
                // is read only in physical scaling mode.
                var imageProvider = new MediaFrameImageProvider(mediaFrame, _renderer, settings.TargetDPI,
                    settings.ScalingMode == ScalingMode.Physical,
                    (mf, bs) => default(System.Windows.Point), () => mediaFrame.TryGetVisualizationInfo().Resolution);
                _imageProvider = imageProvider;

                var info = _mediaFrameInfoProvider.CreateReportItem(mediaFrame, imageProvider, settings.ReportTitleFormat, settings.ShowFindings);
				var patient = _mediaFrameInfoProvider.GetPatient(mediaFrame.AsEnumerable(), settings.AnonymizePatient);
                var headerFooterInfo = new DefaultHeaderFooterInfo()
                {
                    Patient = patient,
                    Practice = _infoProvider.GetPracticeInfo(),
                    Title = info.Title
                };
                // The outcome of report creation is reported through the token's callbacks;
                // exceptions thrown while preparing the report go to onReportCreationFailed
                // through the catch.
                _reportService.CreateReport(info, headerFooterInfo, ReportTypes.SingleImage, styleID,
                    new ReportLayout(settings.LayoutFormat, settings.TargetSize, settings.DisableHeaderFooter),
                    new ProcessingToken<ReportResult>
                    {
                        OnSuccess = onReportCreated,
                        OnError = onReportCreationFailed
                    });
            }
            catch (Exception ex)
            {
                onReportCreationFailed(ex);
            }
        }

        /// <summary>
        /// Disposes only the latest image provider, which in turn disposes its renderer if that is
        /// disposable; the provider's flag prevents a second disposal on repeated calls.
        /// </summary>
        public void Dispose() => _imageProvider?.Dispose();

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "MediaFrameSingleImageReportBuilder: Frame: {0}",
                                 Context);
        }
    }
}
