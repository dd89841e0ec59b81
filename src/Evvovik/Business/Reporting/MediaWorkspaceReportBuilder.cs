/*
 * Builds a multi-image report from the media frames of a workspace and hands it to the report
 * service. BuildReport first releases the image providers of the previous build. It then prepares
 * the frames, using the originals or edited copies, and derives a region of interest that sets the
 * page layout and each frame's size and position. Each frame becomes a report item with its own
 * image provider, and the items are submitted with patient and practice header data. The new items
 * are kept in a field so the next build or Dispose can release them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Business.Common.Services;

namespace Evvovik.Business.Reporting
{
    public class MediaWorkspaceReportBuilder : IReportBuilderInternal<IMediaWorkspaceModel>, IDisposable
    {
        #region Accessors

        /// <summary>
        /// BuildReport reads this workspace once at the start of each build; Dispose does not clear
        /// it.
        /// </summary>
        public IMediaWorkspaceModel Context { get; set; }

        #endregion

        #region Interface implementations/overrides

        public void BuildReport(
            ReportBuildSettings settings,
            object styleID,
            Action<ReportResult> onReportCreated,
            Action<Exception> onReportCreationFailed)
        {
            var mediaWorkspace = Context;
            // Releases the image providers left from the previous build before new ones are
            // created, so the items of a build stay alive until the next build or an explicit
            // Dispose.
            Dispose();
            try
            {
                // The workspace frames are used directly only when nothing has to change: overlays
                // shown and scales not forced. Otherwise each frame goes through the factory's
                // Copy, and overlay removal and scale unhiding are applied to the frame it
                // returns.
                var frames = (settings.ShowOverlays && !settings.EnsureScales)
                    ? mediaWorkspace.MediaFrames.ToList()
                    : mediaWorkspace.MediaFrames.Select(
                        mf =>
                        {
                            var frame = _frameFactory.Copy(mf);

                            Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(mf, frame);

                            if (!settings.ShowOverlays)
                                MediaFrameReportingHelper.RemoveOverlays(frame);

                            // Unhides every scale annotation so the printed image carries its
                            // scale even if it was hidden on screen.
                            if (settings.EnsureScales)
                                frame.Annotations.Where(a => a is IScaleAnnotationModel).ForEach(scale => scale.IsHidden = false);

                            return frame;

                        }).ToList();

                // Every frame's media root must be loaded; the check runs over all frames before
                // any report item is created.
                frames.ForEach(f => Assertion.IsTrue(f.MediaRoot.IsLoaded, "MediaRoot must be loaded!"));

                // An explicit ROI wins; otherwise it is the bounding box of all frames, e.g.
                // frames at (0,0,100,50) and (100,0,100,50) give (0,0)-(200,50). With no frames a
                // 1x1 unit rect keeps the later divisions by ROI width and height away from zero.
                var roi = settings.ROI ?? (frames.Any() ? new Rect(
                    new Point(frames.Min(frame => frame.X), frames.Min(frame => frame.Y)),
                    new Point(frames.Max(frame => frame.X + frame.Width), frames.Max(frame => frame.Y + frame.Height))) : new Rect(0, 0, 1, 1));

                // Auto is resolved from the ROI shape and written back into the caller's settings
                // object; a square ROI counts as Landscape, so both the 200x50 example and the
                // empty-workspace unit rect become Landscape.
                if (settings.LayoutFormat == ReportLayoutFormats.Auto)
                    settings.LayoutFormat = roi.Width < roi.Height
                        ? ReportLayoutFormats.Portrait
                        : ReportLayoutFormats.Landscape;

                var patientInfo = _mediaFrameInfoProvider.GetPatient(frames, settings.AnonymizePatient);

                // Each item's relative size is the frame's share of the ROI: a 100-wide frame in a
                // 200-wide ROI gives 0.5.
                var reportItems = frames.Select(
                    frame => _mediaFrameInfoProvider.CreateReportItem(
                        frame,
                        new WorkspaceImageProvider(
                            new Size(frame.Width / roi.Width, frame.Height / roi.Height),
                            (actualSize, availableWorkspaceSize, position) =>
                            {
                                // Without centering, the position from the frame's image provider
                                // is passed through unchanged.
                                if (!settings.Center)
                                    return position;

                                // The whole ROI is scaled by the factor the frame was rendered at
                                // and shifted by half the spare space: frame width 100 rendered at
                                // 50 gives 0.5, the 200x50 ROI becomes 100x25, and in a 300x100
                                // workspace the offset is (100, 37.5).
                                var size = roi.Size.Multiply(actualSize.Width / frame.Width);

                                position.Offset(
                                    (availableWorkspaceSize.Width - size.Width) / 2,
                                    (availableWorkspaceSize.Height - size.Height) / 2);

                                return position;
                            },
                            new MediaFrameImageProvider(
                                frame,
                                _renderService.TryGetRenderer(frame),
                                settings.TargetDPI,
                                false,
                                positioningFunc: (mediaFrame, actualSize) =>
                                {
                                    // Places the frame relative to the ROI's top-left corner at
                                    // its render scale: with factor 0.5, a frame at X 100 in an
                                    // ROI starting at X 0 lands at 50.
                                    var factor = actualSize.Width/mediaFrame.Width;

                                    return new Point(
                                        (mediaFrame.X - roi.X)*factor,
                                        (mediaFrame.Y - roi.Y)*factor);
                                })),
                        settings.ImageTitleFormat,
                        settings.ShowFindings)).ToList();
                // Stored so Dispose can release these items' image providers when the next build
                // starts or the builder is disposed.
                _reportItems = reportItems;

                var headerFooterInfo = new DefaultHeaderFooterInfo
                {
                    Patient = patientInfo,
                    Practice = _infoProvider.GetPracticeInfo()
                };

                // Success and errors reported by the service reach the callbacks through the
                // processing token; the catch below covers only exceptions thrown while this
                // method runs.
                _reportService.CreateReport(
                    reportItems,
                    headerFooterInfo,
                    ReportTypes.MultiImage,
                    styleID,
                    new ReportLayout(settings.LayoutFormat, settings.TargetSize, settings.DisableHeaderFooter),
                    new ProcessingToken<ReportResult>
                    {
                        OnSuccess = onReportCreated,
                        OnError = onReportCreationFailed
                    });
            }
            catch (Exception ex)
            {
                // Exceptions raised while preparing frames or items go to the failure callback
                // instead of propagating to the caller.
                onReportCreationFailed(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lets go the image providers of the last report built, and with them their frames' renderers.
        /// </summary>
        public void Dispose() => _reportItems?.ForEach(item => item.ImageProvider.Dispose());

        /// <summary>
        /// Uses the invariant culture so the text does not vary with the current UI culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "MediaWorkspaceReportBuilder: Workspace: {0}",
                Context);
        }

        #endregion

        #region Fields, Constructors

        private readonly GeneralReportInfoProvider _infoProvider;
        private readonly MediaFrameReportInfoProvider _mediaFrameInfoProvider;
        private readonly IReportService _reportService;
        private readonly IMediaFrameModelRenderService _renderService;
        private readonly ISidexisMediaFrameFactory _frameFactory;
        /// <summary>
        /// Items of the last report built; null until the first build, so Dispose does nothing
        /// before then.
        /// </summary>
        private List<ImageReportInfoItem> _reportItems;
    
        /// <summary>
        /// Only stores the collaborators; no argument is checked for null here.
        /// </summary>
        public MediaWorkspaceReportBuilder(
            GeneralReportInfoProvider infoProvider,
            MediaFrameReportInfoProvider mediaFrameReportInfoProvider,
            IReportService reportService,
            IMediaFrameModelRenderService renderService,
            ISidexisMediaFrameFactory frameFactory
            )
        {
            _infoProvider = infoProvider;
            _mediaFrameInfoProvider = mediaFrameReportInfoProvider;

            _reportService = reportService;
            _renderService = renderService;
            _frameFactory = frameFactory;
          }

        #endregion
    }
}
