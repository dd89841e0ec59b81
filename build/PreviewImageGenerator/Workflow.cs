/*
 * Generates missing preview images for media across all persistent patients. Start first pages
 * through patients, then gathers each patient's media summaries, turning a failing patient into an
 * empty set, and converts them to typed summaries. Each summary is then filtered: outsourced
 * media, media that already has a preview path, types other than volume, raster image or surface,
 * media that cannot be found and media with no renderer are skipped. Remaining media are locked
 * together with their descendants, loaded and given a preview, and the locks are released
 * afterwards; a failure on one item is logged and the loop moves on.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PreviewImageGenerator
{
    class Workflow
    {
        private readonly IMediaManager _mediaManager;
        private readonly ILogger _logger;
        private readonly IPatientManager _patientManager;
        private readonly IRenderService _previewRenderer;
        private readonly ILockManager _lockManager;
        private readonly ITypedMediaSummaryBuilder _typedMediaSummaryBuilder;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        public Workflow(
            IMediaManager mediaManager,
            ITypedMediaSummaryBuilder typedMediaSummaryBuilder,
            IMediaSummaryGateway mediaSummaryGateway,
            IPatientManager patientManager,
            IRenderService previewRenderer,
            ILoggerService loggerService,
            ILockManager lockManager)
        {
            this._mediaManager = mediaManager;
            this._patientManager = patientManager;
            this._previewRenderer = previewRenderer;
            _lockManager = lockManager;
            _typedMediaSummaryBuilder = typedMediaSummaryBuilder;
            _mediaSummaryGateway = mediaSummaryGateway;
            // nameof yields the namespace name, so this logger uses the same name as the one
            // Program obtains.
            this._logger = loggerService.GetLogger(nameof(PreviewImageGenerator));
        }

        public void Start()
        {
            _logger.Info("Starting preview image generation workflow...");

            var patients = new List<IPatientModel>();
            // Fetches with successive counter values and a count of 100 per call, stopping at the
            // first null or empty result; all patients are held in memory before any media work
            // starts.
            for (int i = 0; i < 21474836; i++)
            {
                var _patients = _patientManager.GetAllPersistentPatientModels(i, 100);
                if (_patients == null || !_patients.Any())
                {
                    break;
                }

                patients.AddRange(_patients);
                _logger.Info("Patients fetched: " + patients.Count);
            }
            _logger.Info("Finished fetchiung patients. Count: " + patients.Count);

            var summaries = patients
                .SelectMany(it =>
                {
                    // The try is per patient, so one patient whose summary set throws contributes
                    // no media instead of aborting the whole collection.
                    try
                    {
                        var set = _mediaSummaryGateway.GetSummarySet(it);
                        _logger.Info("Media GUIDs fetched: +" + set.Summaries.Count);
                        return set.Summaries;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Inconsistent media set detected for patient: " + it.Key + ". Ignoring the media.", ex);
                        return Enumerable.Empty<IMediaSummary>();
                    }
                })
                .ToList();
            // Materialized into a list so the count used for progress and the loop below refer to
            // the same set of summaries.
            var typedSummaries = _typedMediaSummaryBuilder.ToTypedMediaSummaries(summaries, true).ToList();

            _logger.Info("Finished fetching media GUIDs. Count: " + typedSummaries.Count);

            var totalCount = typedSummaries.Count;
            var processedCount = 0;
            foreach (var summary in typedSummaries)
            {
                // Incremented before any skip, so skipped items still advance the progress
                // percentage.
                processedCount++;

                try
                {
                    // Progress is processedCount / totalCount as a whole percent; for example item 3 of 12
                    // logs "25 %".
                    _logger.Info($"Processing media {summary.Id} - {((double)processedCount / (double)totalCount).ToString("P0")}");

                    if (summary.IsOutsourced)
                    {
                        _logger.Info("\tThe media is outsourced. Skipping generation process.");
                        continue;
                    }

                    if (!string.IsNullOrEmpty(summary.PreviewImagePath))
                    {
                        _logger.Info("\tPreview image for this media is already present. Skipping generation process.");
                        continue;
                    }

                    // Only these three summary types continue; every other type is logged and
                    // skipped.
                    if (!(
                          summary is VolumeMediaSummary 
                            || summary is RasterImageMediaSummary
                            || summary is SurfaceMediaSummary
                            ))
                    {
                        _logger.Info("\tPreview image generation is only supported for volumes and raster images. Model was: " + summary.GetType().Name + " - Skipping generation process.");
                        continue;
                    }

                    var media = _mediaManager.GetMediaModel<IMediaBaseModel>(summary.Guid);
                    if (media == null)
                    {
                        _logger.Error("ERROR: Could not find media with key: " + summary.Id + " - GUID: " + summary.Guid);
                        continue;
                    }

                    _logger.Info("\tMedia is: " + media.Id + " - Type: " + media.GetType().Name);

                    // quick check - do not lock the media tree if there is no need for it
                    if (_previewRenderer.TryGetRenderer(media) == null)
                    {
                        _logger.Info("\tThere was no suitable renderer found for this media. Skipping generation process.");
                        continue;
                    }

                    // The media and every descendant are locked in one call by GUID; an empty
                    // result is logged as locked by another user, and the item is skipped without
                    // loading.
                    var locks = this._lockManager.LockResource(media.MeAndDescendants().Select(it => it.Guid).ToArray()).ToList();
                    if (!locks.Any())
                    {
                        _logger.Info("\tCould not lock media because it was locked by another user.");
                        continue;
                    }

                    // The try/finally releases the locks from LockResource even when loading or
                    // preview creation throws; the exception then reaches the outer catch.
                    try
                    {

                        _logger.Info("\tLoading media...");
                        // Loading and preview creation run inside InvokeInSafeLock keyed on the
                        // summary GUID; when LoadTree returns null, no preview is created.
                        this._lockManager.InvokeInSafeLock(summary.Guid, () =>
                        {
                            var loadedMedia = this._mediaManager.LoadTree(media);
                            loadedMedia?.CreateOrRefreshPreviewImage();
                        });
                    }
                    finally
                    {
                        this._lockManager.ReleaseLocks(locks);
                    }
                }
                catch (Exception ex)
                {
                    // Logging here lets the loop continue with the next summary rather than ending
                    // the run.
                    _logger.Error("ERROR: Processing media failed: " + ex);
                }
            }

            _logger.Info("Finished.");

            // When a debugger is attached, waits for ENTER so the console output stays visible
            // before Program shuts the application down.
            if (Debugger.IsAttached)
            {
                Console.WriteLine("DEBUG: Press ENTER to quit.");
                Console.ReadLine();
            }
        }
    }

}
