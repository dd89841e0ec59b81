/*
 * Renders a 128x128 thumbnail for each exportable image view on a background task and reports
 * progress through a progress sequence. Each result is handed to a callback on the application
 * dispatcher. When the task ends, the progress is closed and the finished callback runs. Both
 * callbacks are then nulled, so a later RenderThumbnails call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.Util
{
    public class ThumbnailRenderer
    {
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        /// <summary>
        /// The constructor overwrites these defaults. After a run they are set to null, which marks
        /// the instance as used.
        /// </summary>
        private Action<ExportableImageViewInfoExt, BitmapSource, double?> _frameRendered = (a, b, c) => {};
        private Action _renderingFinished = () => {};

        public ThumbnailRenderer(Func<IProgressSequence> progressSequenceFactory, Action<ExportableImageViewInfoExt, BitmapSource, double?> frameRendered, Action renderingFinished)
        {

            _progressSequenceFactory = progressSequenceFactory;
            _frameRendered = frameRendered;
            _renderingFinished = renderingFinished;
        }

        public void RenderThumbnails(IExportableImageViewProvider exportableImageViewProvider)
        {
            if (_frameRendered == null)
                throw new FenterixInvalidOperationException("This instance of thumbnail renderer can only be used once.");

            // The views are copied into a list once, so the count shown in progress matches what
            // the loop enumerates.
            List<ExportableImageViewInfoExt> exportableImageViewInfos =
                exportableImageViewProvider.ExportableImageViewInfo.ToList();
            int maxItemsToLoad = exportableImageViewInfos.Count();
            int processedRenderresults = 0;

            IProgressSequence progressPublisher = _progressSequenceFactory();
            progressPublisher.PublishStart(Resources.RenderProgressShortDescription,
                string.Format(Resources.RenderProgressStartDescription, maxItemsToLoad),
                0,
                0,
                maxItemsToLoad);

            
            // Items that throw are swallowed and skipped: they are neither counted nor passed to
            // the callback.
            Task.Factory.StartNew(() =>
                {
                    foreach (ExportableImageViewInfoExt viewInfo in exportableImageViewInfos)
                    {
                        try
                        {
                            double? resolution;
                            BitmapSource result = viewInfo.RenderBitmap(new System.Windows.Size(128, 128), VisualScaling.Create(renderSize =>
                                {
                                    // The scale is the larger side divided by 1000, never below
                                    // 0.5. For example, 3000x2000 gives 3.0, 800x600 gives 0.8,
                                    // and 400x300 gives 0.5.
                                    return Math.Max(Math.Max(renderSize.Width, renderSize.Height) / 1000f, 0.5);
                                }), out resolution);

                            // Progress is published before the counter increments, so the first
                            // successful item reports 0.
                            progressPublisher.PublishProgress(processedRenderresults);
                            progressPublisher.LongDescription = string.Format(Resources.RenderProgressDescription, processedRenderresults, maxItemsToLoad);
                            // Invoke waits for the callback at background priority, so items reach
                            // the UI one at a time and in order.
                            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                            {
                                _frameRendered(viewInfo, result, resolution);
                            }));

                            // Counts only items whose rendering and callback both succeeded.
                            processedRenderresults++;
                        }
                        catch
                        {
                        }
                    }
                })
                .ContinueWith(t =>
                    {
                        // The continuation runs however the task ended and is not on the
                        // dispatcher, so callers must marshal any UI work themselves.
                        progressPublisher.PublishEnd();
                        progressPublisher = null;
                        _renderingFinished();
                        _frameRendered = null;
                        _renderingFinished = null;
                    });
        }
    }
}
