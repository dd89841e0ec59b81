/*
 * Turns files into media import items by trying each registered importer in turn, then stores
 * those items on a shared runner and reports the outcome. QueueForGatherAndStorage builds stream
 * providers from the file paths and gathers items through GatherAllImportItems and
 * GatherImportItems. It can fill in placeholder patient data, assign a patient, split out
 * duplicates, store the unique items and move their source files to a temp folder. The
 * QueueForStorage overloads skip gathering and duplicate sorting and store the given items as they
 * are. Each queued job's completion callback calls the caller's callback first and then sends an
 * import-finished notification, which goes out only when some media was stored. StoreMTokenMedia
 * stores one item on the calling thread, outside the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Utils;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Business.Import
{
    public class ImportWorker : IImportWorkerInternal, IImportWorker
    {
        private readonly IMediaImportItemProcessor _mediaImportItemProcessor;
        private readonly IDuplicateChecker _duplicateChecker;
        private readonly IPatientManager _patientManager;
        private readonly ILogger _logger;
        private readonly IImporterExporterLocator _importerExporterLocator;
        /// <summary>
        /// Created per worker instance; all three queue methods hand their work and a completion
        /// callback to this runner.
        /// </summary>
        private readonly UnstoppableSerialTaskRunner _storeRunner;
        private readonly INotificationClient _notificationClient;

        public ImportWorker(ILoggerService loggerService, IMediaImportItemProcessor mediaImportItemProcessor, IDuplicateChecker duplicateChecker, IPatientManager patientManager, IImporterExporterLocator importerExporterLocator, IFenterixEventAggregator eventAggregator, INotificationClient notificationClient)
        {
            _notificationClient = notificationClient;
            _logger = loggerService.GetLogger(GetType());

            _mediaImportItemProcessor = mediaImportItemProcessor;
            _duplicateChecker = duplicateChecker;
            _patientManager = patientManager;
            _importerExporterLocator = importerExporterLocator;
            _storeRunner = new UnstoppableSerialTaskRunner(loggerService, eventAggregator);
        }

        public void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel, bool deleteFilesAfterImport, bool wrapAndGoHack, Action<IImportResult> finishedCallback)
        {
            // The runner passes the token as an object, so it is cast back here. The token is
            // checked before and after gathering, but storing gets a fresh CancellationToken, so
            // it cannot stop the store step itself.
            Func<object, IImportResult> func = par =>
            {
                var token = (CancellationToken)par;
                token.ThrowIfCancellationRequested();
                var streamProviders = files.BuildStreamProviders().ToArray();
                // combinePackages is false, so a file holding several media yields one item per
                // media rather than a combined parent.
                List<IMediaImportItem> allItems = GatherAllImportItems(streamProviders, false, token);

                token.ThrowIfCancellationRequested();

                // Placeholder names and birth date are filled in before AssignPatient, so an
                // explicit patientModel is still assigned afterwards.
                if (wrapAndGoHack)
                {
                    foreach (var mediaImportItem in allItems)
                    {
                        EnsureWrapAndGoPatient(mediaImportItem);
                    }
                }

                if (patientModel != null)
                {
                    allItems.AssignPatient(patientModel);
                }

                var dupSortResult = SortByDuplication(allItems);

                IImportResult result;
                // With no unique items the processor is never called, and an empty ImportResult
                // carries only the skipped duplicate paths.
                if (dupSortResult.UniqueItems.Any())
                {
                    result = _mediaImportItemProcessor.StoreMediaImportItems(dupSortResult.UniqueItems, new CancellationToken(), false);
                    if (deleteFilesAfterImport)
                    {
                        // Must follow the store, because DeleteItems only moves files that appear
                        // in result.ImportedFiles.
                        DeleteItems(dupSortResult.UniqueItems, result);
                    }
                    result.NotImportedDuplicates.AddRange(dupSortResult.DuplicateItems.Select(i => i.MediaInfo.Filepath));
                }
                else
                {
                    result = new ImportResult();
                    result.NotImportedDuplicates.AddRange(dupSortResult.DuplicateItems.Select(i => i.MediaInfo.Filepath));
                }

                return result;
            };
            _storeRunner.Enqueue(func, importResult =>
            {
                finishedCallback(importResult);
                // Runs after the caller's callback, so an exception thrown there skips the
                // notification.
                SendImportFinishedNotification(importResult, true);
            });
        }

        private void EnsureWrapAndGoPatient(IMediaImportItem importItem)
        {
            const string dummyLastName = "WrapAndGoImport";
            const string dummyFirstName = "WrapAndGoImport";
            // The placeholder birth date is today's local date; only fields that are empty or
            // missing are replaced.
            var dummyPatient = new PatientImportInfo(dummyFirstName, dummyLastName, DateTime.Now.Date);

            // An item with no patient info at all is only logged and left unchanged; info already
            // valid for import returns early untouched.
            if (!importItem.MediaInfo.PatientInfo.HasValue)
            {
                _logger.Error("WrapAndGoImport without ANY patient data!");
                return;
            }

            var patientInfo = importItem.MediaInfo.PatientInfo.Value;

            if (patientInfo.IsValidForImport())
                return;

            if (String.IsNullOrEmpty(patientInfo.FirstName))
            {
                patientInfo.FirstName = dummyPatient.FirstName;
            }
            if (String.IsNullOrEmpty(patientInfo.LastName))
            {
                patientInfo.LastName = dummyPatient.LastName;
            }
            if (!patientInfo.BirthDate.HasValue)
            {
                patientInfo.BirthDate = dummyPatient.BirthDate;
            }

            // Writes the edited info back so the item carries the filled-in values.
            importItem.MediaInfo.PatientInfo = patientInfo;
        }

        /// <summary>
        /// Stores the items as given with importDuplicates passed through; no duplicate sorting
        /// happens here, and the notification is flagged as not a background import.
        /// </summary>
        public void QueueForStorage(IList<IMediaImportItem> mediaImportItems, bool deleteFilesAfterImport, bool importDuplicates, Action<IImportResult> finishedCallback)
        {
            Func<object, IImportResult> act = token =>
            {
                var result = _mediaImportItemProcessor.StoreMediaImportItems(mediaImportItems, new CancellationToken(), importDuplicates);
                if (deleteFilesAfterImport)
                {
                    DeleteItems(mediaImportItems, result);
                }
                return result;
            };

            _storeRunner.Enqueue(act, importResult =>
            {
                finishedCallback(importResult);
                SendImportFinishedNotification(importResult, false);
            });
        }

        /// <summary>
        /// Same store, delete and notify flow as the overload above.
        /// </summary>
        public void QueueForStorage(IList<IMediaImportItem> mediaImportItems, Guid patientId, bool deleteFilesAfterImport, bool importDuplicates, Action<IImportResult> finishedCallback)
        {
            Func<object, IImportResult> act = token =>
            {
                var result = _mediaImportItemProcessor.StoreMediaImportItems(mediaImportItems, new CancellationToken(), importDuplicates);
                if (deleteFilesAfterImport)
                {
                    DeleteItems(mediaImportItems, result);
                }
                return result;
            };

            _storeRunner.Enqueue(act, importResult =>
            {
                finishedCallback(importResult);
                SendImportFinishedNotification(importResult, false);
            });
        }

        /// <summary>
        /// Concatenates each provider's items in provider order; every provider contributes at
        /// least one item, possibly a failure item, and an empty provider list gives an empty list.
        /// Cancellation is checked between providers.
        /// </summary>
        public List<IMediaImportItem> GatherAllImportItems(IList<IStreamProvider> streamProviders, bool combinePackages, CancellationToken cancellationToken)
        {
            var allItems = new List<IMediaImportItem>();
            foreach (var streamProvider in streamProviders)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var mediaImportItems = GatherImportItems(cancellationToken, streamProvider, combinePackages);
                allItems.AddRange(mediaImportItems);
            }
            return allItems;
        }

        /// <summary>
        /// Runs synchronously and always allows duplicates. Success means only that no file failed
        /// with an import error; nothing is checked about whether anything was actually imported.
        /// </summary>
        public StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel)
        {
            var mtokenMedia = new MediaImportItemSlim(mediaInfo) { AssignedPatient = patientModel };
            var importResult = _mediaImportItemProcessor.StoreMediaImportItems(new List<IMediaImportItem> { mtokenMedia }, new CancellationToken(), true);
            SendImportFinishedNotification(importResult, true);
            if (importResult.NotImportedFilesDueToImportError.Any())
                return StoreMTokenMediaResult.Error;
            return StoreMTokenMediaResult.Success;
        }

        private void SendImportFinishedNotification(IImportResult importResult, bool isBackgroundImport)
        {
            // No notification is sent when nothing was imported; otherwise it carries the media
            // guids, this client's guid and the machine name.
            if (importResult.ImportedMediaGuids.Any())
            {
                _notificationClient.Inform(new ImportFinishedNotification(importResult.ImportedMediaGuids, _notificationClient.ClientGuid, Environment.MachineName, isBackgroundImport));
            }
        }

        private void DeleteItems(IEnumerable<IMediaImportItem> mediaImportItems, IImportResult result)
        {
            // Only self-contained items whose file still exists and whose path is in ImportedFiles
            // qualify. Intersect compares the strings with the default comparer, so paths must
            // match exactly, and it also removes repeated paths. Items split from a multi-media
            // file are not self-contained, so their shared source file is kept.
            var itemsToDelete =
                mediaImportItems
                    .Where(it => File.Exists(it.MediaInfo.Filepath))
                    .Where(it => it.IsSelfContained)
                    .Select(it => it.MediaInfo.Filepath)
                    .Intersect(result.ImportedFiles);
            foreach (var toDelete in itemsToDelete)
            {
                MoveToTempSafe(toDelete);
            }
        }

        private void MoveToTempSafe(string filePath)
        {
            // Files are moved into a folder named Sidexis under the user temp path, which is
            // created if absent.
            var tempPath = Path.Combine(Path.GetTempPath(), "Sidexis");
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            var fileName = Path.GetFileName(filePath);
            var destFile = Path.Combine(tempPath, fileName);
            // Each pass appends one underscore to the current base name, so scan.dcm becomes
            // scan_.dcm, then scan__.dcm, until the name is free.
            while (File.Exists(destFile))
            {
                var ext = Path.GetExtension(fileName);
                var basePath = Path.GetFileNameWithoutExtension(destFile);
                basePath += "_";
                destFile = Path.Combine(tempPath, basePath) + ext;
            }

            // Copy then delete: any exception is logged as a warning, and if the delete fails
            // after a successful copy, both files remain.
            try
            {
                File.Copy(filePath, destFile);
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                _logger.Warn(ex.Message, ex);
            }
        }

        private IEnumerable<IMediaImportItem> GatherImportItems(CancellationToken token, IStreamProvider streamProvider, bool combinePackages)
        {
            // Importers are tried in locator order. The first one that returns a non-null source
            // decides the result, while a null result or an exception moves on to the next
            // importer.
            foreach (var importer in _importerExporterLocator.Importers)
            {
                token.ThrowIfCancellationRequested();
                IMediaInfoSource result;
                try
                {
                    result = importer.GatherMedia(streamProvider);
                    if (result == null)
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }

                token.ThrowIfCancellationRequested();
                var mediaInfos = result.GetMediaInfos();
                var count = mediaInfos.Count;
                switch (count)
                {
                    case 0:
                        // The file was recognised but holds nothing importable, so a single
                        // failure item stands in for it.
                        var manualMediaItem = new MediaImportItemSlim(MediaInfo.Fail("No importable media found", streamProvider.Filepath));
                        return new List<IMediaImportItem> { manualMediaItem };
                    case 1:
                        // Select is lazy, so ToMediaImportItem and its patient lookup run only
                        // when the caller enumerates, in GatherAllImportItems' AddRange.
                        return mediaInfos.Select(it => ToMediaImportItem(it, true));
                    default:
                        if (!combinePackages)
                        {
                            return mediaInfos.Select(it => ToMediaImportItem(it, false));
                        }
                        // With combining on, several media become one non-self-contained parent
                        // holding them as children.
                        var combinedMedia = BuildCombiningParent(mediaInfos, streamProvider.Filepath);
                        return new List<IMediaImportItem> { ToMediaImportItem(combinedMedia, false) };
                }
            }

            // Reached only when no importer produced a source for this provider.
            var failedMediaItem = new MediaImportItemSlim(MediaInfo.Fail(Resources.UnknownMediaTypeText, streamProvider.Filepath));
            return new List<IMediaImportItem> { failedMediaItem };
        }

        private MediaInfo BuildCombiningParent(IReadOnlyCollection<MediaInfo> mediaInfos, string filepath)
        {
            // The parent's creation date is the latest child date and its size the sum of child
            // sizes, so children of 100 and 250 give 350. Patient info comes from the first child,
            // and storing the parent directly throws, so its children must be imported instead.
            // The caller guarantees at least two children.
            var combinedMedia = new MediaInfo((factory, progress, model) => { throw new InvalidOperationException("Containers cannot be imported directly. Import the children instead!"); }, filepath, null, mediaInfos.Max(it => it.CreationDate), mediaInfos.Sum(it => it.CalculatedMemorySize), null, null, mediaInfos.First().PatientInfo, true);
            combinedMedia.Children.AddRange(mediaInfos);
            return combinedMedia;
        }

        private MediaImportItemSlim ToMediaImportItem(MediaInfo mediaInfo, bool isSelfcontained)
        {
            // IsSelfContained is true only for the single-media case, and it controls whether
            // DeleteItems may move the source file.
            var mediaImportItem = new MediaImportItemSlim(mediaInfo) { IsSelfContained = isSelfcontained };
            if (mediaInfo.PatientInfo.HasValue)
            {
                var info = mediaInfo.PatientInfo.Value;
                // A patient lookup is attempted only for info valid for import. The returned
                // patient is assigned only when patientValid comes back false; otherwise
                // AssignedPatient stays unset.
                if (info.IsValidForImport())
                {
                    bool patientValid;
                    var pat = _patientManager.TryFindPatientForImport(info, out patientValid);
                    if (!patientValid)
                    {
                        mediaImportItem.AssignedPatient = pat;
                    }
                }
            }

            return mediaImportItem;
        }

        private DuplicationSortResult SortByDuplication(IEnumerable<IMediaImportItem> mediaImportItems)
        {
            // The items are copied into an array once, so the check and both filters see the same
            // items. The split then reads each item's MediaDuplicationType after
            // PerformCompleteCheck has run.
            var mediaItemArray = mediaImportItems.ToArray();
            _duplicateChecker.PerformCompleteCheck(mediaItemArray);
            // None counts as unique and any other value as a duplicate, and both lists keep the
            // original order.
            return new DuplicationSortResult(mediaItemArray.Where(it => it.MediaDuplicationType == MediaDuplicationType.None).ToList(), mediaItemArray.Where(it => it.MediaDuplicationType != MediaDuplicationType.None).ToList());
        }

        /// <summary>
        /// Holds the two lists produced by SortByDuplication, unique items and duplicates, for
        /// QueueForGatherAndStorage.
        /// </summary>
        private class DuplicationSortResult
        {
            public DuplicationSortResult(IList<IMediaImportItem> uniqueItems, IList<IMediaImportItem> duplicateItems)
            {
                UniqueItems = uniqueItems;
                DuplicateItems = duplicateItems;
            }

            public IList<IMediaImportItem> UniqueItems { get; private set; }
            public IList<IMediaImportItem> DuplicateItems { get; private set; }
        }
    }
}
