/*
 * Moves one media item, or every media item in a viewset's related orders, from one patient to
 * another. It copies files to new storage locations first, then rewrites the database records in
 * one repository transaction. MoveMediaToPatient gathers root elements through
 * GetDistinceMediaRoots, and for viewsets also through GetMediaByParentOrder. It then rewrites
 * each element's PatientKey and file paths and copies files or whole scan directories through the
 * chunk repository. If a copy or the transaction fails, the copied files are deleted and false is
 * returned; on success the source files are deleted instead. Inside the transaction, findings and
 * orders are moved to the target patient, and latest-media-date events are published for both
 * patients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Data.Services.Contracts.Events;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// Service to move media from a source patient to a target patient
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class MoveMediaDataService : DataServiceBase<MediaBaseDto>, IMoveMediaDataService
    {
        /// <summary>
        /// Computes target storage paths from an element's current data; every call here comes
        /// after the element's PatientKey has been set to the target.
        /// </summary>
        private readonly IVirtualStorageLocationProvider _virtualStorageLocationProvider;
        /// <summary>
        /// Does all file work for a move, copying files and scan directories and deleting them
        /// again during cleanup.
        /// </summary>
        private readonly IChunkRepository _chunkRepository;
        private readonly ILogger _logger;
        private readonly Tools.Extensions.Events.Contracts.IFenterixEventAggregator _eventAggregator;

        /// <summary>
        /// CTOR
        /// </summary>
        public MoveMediaDataService(IVirtualStorageLocationProvider virtualStorageLocationProvider,
                    IDataRepository dataRepository,
                    IChunkRepository chunkRepository,
                    ILoggerService loggerService,
                    Tools.Extensions.Events.Contracts.IFenterixEventAggregator eventAggregator)
            : base(dataRepository)
        {
            // Only the storage provider is checked for null; the other dependencies are stored as
            // given.
            _virtualStorageLocationProvider = virtualStorageLocationProvider ?? throw new ArgumentNullException(nameof(virtualStorageLocationProvider));
            _chunkRepository = chunkRepository;
            _logger = loggerService.GetLogger(GetType());
            _eventAggregator = eventAggregator;
        }


        /// <summary>
        /// Move media to patient (no dto)
        /// </summary>
        /// <param name="mediaToMove"></param>
        /// <param name="targetPatientKey"></param>
        /// <param name="isViewSetElement"></param>
        public bool MoveMediaToPatient(MediaBaseDto mediaToMove, int targetPatientKey, bool isViewSetElement = false)
        {
            var targetPatientKeyFinal = targetPatientKey;

            // Moving to the patient the media already belongs to counts as success, with nothing
            // copied or saved.
            if (mediaToMove.PatientKey == targetPatientKeyFinal)
            {
                return true;
            }

            // Used only for logging; a missing key or a failed load gives null and does not stop
            // the move.
            PatientDto patient = TryGetPatientData(mediaToMove.PatientKey);
            
            _logger.Info($"---------------------------------------------------------------------------------");
            _logger.Info($"Begin to move media {mediaToMove.Key} from patient-Id {mediaToMove.PatientKey?.ToString() ?? "n.a."} to patient-Id {targetPatientKey}.");
            _logger.Info($"Details:");
            if (patient == null)
            {
                _logger.InfoFormat("Original patient: no patientdata available.");
            }
            else
            {
                LogPatient("Original", patient);
            }

            PatientDto targetPatient = TryGetPatientData(targetPatientKeyFinal);
            
            LogPatient("Target", targetPatient);

            IList<MediaBaseDto> elements;
            // The moved set is never just the single item: it is every media record sharing a root
            // node with the item, or for a viewset with any media in the related orders.
            if (isViewSetElement)
            {
                if (mediaToMove.OrderId == null)
                {
                    _logger.InfoFormat("Media {0} should be part of a viewset but has no order id.", mediaToMove.Key);
                    return false;
                }

                elements = GetDistinceMediaRoots(GetMediaByParentOrder(mediaToMove.OrderId.Value));
            }
            else
            {
                elements = GetDistinceMediaRoots(mediaToMove.AsArray());
            }
            
            // Source paths go into existingFileLocations and are deleted after a successful
            // commit; destination paths go into copiedFileLocations and are deleted if the move
            // fails.
            List<string> existingFileLocations = new List<string>();
            List<string> copiedFileLocations = new List<string>();
            // These stay empty unless a scan root with a file path is found, and an empty value
            // makes CleanupLocation skip deleting a directory.
            string oldDirectoryPath = string.Empty;
            string newDirectoryPath = string.Empty;
            // Kept for UpdateLatestMediaDates, which needs the source patient after every
            // element's key has been overwritten.
            int sourcePatientKey = mediaToMove.PatientKey.Value;

            foreach (var element in elements)
            {
                // Set before any path is computed so that the storage provider works from the
                // target patient.
                element.PatientKey = targetPatientKeyFinal;

                // Scan roots, with logical name "Scan" or "XRay2D.Scan", hold a directory instead
                // of a single file, so the whole directory is copied and the file and preview
                // handling below is skipped.
                var isRootNode = element.RootNode == element.Guid;
                var isScanNode = isRootNode &&
                                 (element.Descriptor.LogicalName == "Scan" || element.Descriptor.LogicalName == "XRay2D.Scan");

                if (isScanNode && element.FilePath.IsNotNullOrWhiteSpace())
                {
                    oldDirectoryPath = element.FilePath;
                    var directoryName = Path.GetFileName(oldDirectoryPath);
                    element.FilePath = string.Empty;
                    newDirectoryPath = _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(element);
                    // Keeps the provider's folder but replaces its last segment with the old
                    // directory name; for example, provider "a/b/new" and old "x/y/scan1" give
                    // "a/b/scan1".
                    newDirectoryPath = newDirectoryPath.Replace(Path.GetFileName(newDirectoryPath), directoryName);
                    element.FilePath = newDirectoryPath;

                    // Directory paths are not added to either location list; cleanup reaches them
                    // only through oldDirectoryPath or newDirectoryPath.
                    CopyDirectory(oldDirectoryPath, newDirectoryPath);
                    continue;
                }

                var hasNoPreview = string.IsNullOrEmpty(element.PreviewFilePath);
                var hasNoFile = string.IsNullOrEmpty(element.FilePath);
                // Elements with neither file nor preview need no copying, but they are still saved
                // under the new patient in the transaction.
                if (hasNoFile && hasNoPreview)
                {
                    continue;
                }

                var oldLocation = element.FilePath;
                var oldPreviewLocation = element.PreviewFilePath;

                if (!hasNoFile)
                {
                    var fileExtension = Path.GetExtension(element.FilePath);
                    // Without an extension the element is skipped entirely, preview included, but
                    // it is still saved later with the new patient key and its old paths.
                    if (string.IsNullOrWhiteSpace(fileExtension))
                    {
                        continue;
                    }

                    existingFileLocations.Add(oldLocation);
                    element.FilePath = string.Empty;
                    // The new path is the provider location plus the old extension, after which
                    // the provider's file name is swapped for the old one; for example, "d/ab12"
                    // plus ".png" and old "s/img7.png" give "d/img7.png".
                    element.FilePath = _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(element) + fileExtension;
                    element.FilePath = element.FilePath.Replace(Path.GetFileNameWithoutExtension(element.FilePath), Path.GetFileNameWithoutExtension(oldLocation));
                }

                if (!hasNoPreview)
                {
                    existingFileLocations.Add(oldPreviewLocation);

                    // Without a main file the preview name comes from the provider location;
                    // otherwise the preview sits next to the new file, so "d/img7.png" gives
                    // "d/img7.preview.jpg".
                    if (hasNoFile)
                    {
                        element.PreviewFilePath = _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(element) + ".preview.jpg";
                    }
                    else
                    {
                        element.PreviewFilePath = Path.ChangeExtension(element.FilePath, ".preview.jpg");
                    }
                }

                // All copying happens before any database change, so if a copy fails the records
                // still point to the untouched source files.
                try
                {
                    if (!hasNoFile)
                    {
                        CopyFile(oldLocation, element.FilePath);
                        copiedFileLocations.Add(element.FilePath);
                    }

                    // Copy the Preview, if one exists
                    if (!hasNoPreview)
                    {
                        CopyFile(oldPreviewLocation, element.PreviewFilePath);
                        copiedFileLocations.Add(element.PreviewFilePath);
                    }
                }
                catch (Exception ex)
                {
                    _logger.WarnFormat("Move media FAILED. Could not copy files. Exception: {0}", ex.StackTrace);
                    _logger.Warn("Cleaning up...");

                    // Removes only the files copied so far in this call, plus newDirectoryPath
                    // when it is non-empty; source files are left in place.
                    CleanupLocation(copiedFileLocations, newDirectoryPath);
                    _logger.Info($"Cleaning finished.");

                    return false;
                }
            }
         
            try
            {
                // Each element's save, its finding and order updates and the latest-date events
                // run as one unit, and any exception inside lands in the catch below.
                base.DataRepository.InvokeInTransactionContext(() =>
                {
                    foreach (var element in elements)
                    {
                        element.MediaModified = DateTime.UtcNow;
                        Save(element);

                        _logger.InfoFormat("Updated Media {0} in Database - new PatientId: {1}", element.Key, element.PatientKey);

                        // Findings are looked up by the element's database key, so each moved
                        // element takes its own findings along.
                        UpdateFindings(element.Key, targetPatientKeyFinal);

                        if (element.OrderId != null)
                        {
                            UpdateOrder(element.OrderId.Value, targetPatientKeyFinal);
                        }
                    }

                    // Newest creation timestamp among the moved elements, or null if the list is
                    // empty.
                    var latestMedia = elements.OrderByDescending(x => x.CreationTimeStamp).FirstOrDefault();

                    this.UpdateLatestMediaDates(sourcePatientKey: sourcePatientKey, targetPatientKey: targetPatientKeyFinal, maximumDateInMovedMedia: latestMedia?.CreationTimeStamp);
                });
            }
            catch (Exception)
            {
                // Rollback our db changes
                _logger.Warn($"Move media FAILED. Database error. Database rolled back. Cleaning up copied files...");

                CleanupLocation(copiedFileLocations, newDirectoryPath);
                _logger.Info($"Cleaning finished.");

                return false;
            }

            _logger.Info($"Move media SUCCESSFUL. Cleaning up source location...");
            // Source files and the old scan directory are deleted only after the commit; deletion
            // failures are only logged and the method still returns true.
            CleanupLocation(existingFileLocations, oldDirectoryPath);
            _logger.Info($"Cleaning finished.");

            return true;
        }

        /// <summary>
        /// Writes key, names, birth date and card id to the log, with "n.a." for a missing birth
        /// date or a blank card id.
        /// </summary>
        private void LogPatient(string patientOrigin, PatientDto patient)
        {
            _logger.InfoFormat(patientOrigin + " patient: ID {0}, Name: {1} {2}, Birthdate: {3}, Card Id: {4}",
                patient.Key,
                patient.FirstName,
                patient.LastName,
                patient.BirthDate?.ToShortDateString() ?? "n.a.",
                !string.IsNullOrWhiteSpace(patient.CardId) ? patient.CardId : "n.a.");
        }
        
        /// <summary>
        /// Read Guids of roots and create a QueryList of those roots
        /// </summary>
        /// <param name="mediaToMove">The MediaBaseDto which is used to read all roots in that object.</param>
        /// <returns></returns>
        private IList<MediaBaseDto> GetDistinceMediaRoots(IEnumerable<MediaBaseDto> mediaToMove)
        {
            // Duplicate roots collapse to one guid, and the search then returns every media record
            // whose RootNode is in that set, so whole trees are moved together.
            var mediaRootGuids = mediaToMove.Select(mediaBaseDto => mediaBaseDto.RootNode).Distinct().ToList();

            var query = new AndQueryList();
            query.AddQueryEntry("RootNode", mediaRootGuids, QueryOperator.In);

            return base.Search(query, 0, 0);
        }

        /// <summary>
        /// Returns null both for a null key and when loading throws, so callers cannot tell the two
        /// cases apart.
        /// </summary>
        private PatientDto TryGetPatientData(int? oldPatientKey)
        {
            PatientDto patient;
            if (oldPatientKey != null)
            {
                try
                {
                    patient = base.DataRepository.Load<PatientDto>(oldPatientKey.Value);
                }
                catch (Exception)
                {
                    patient = null;
                }

                return patient;
            }

            return null;
        }

        private void CopyFile(string oldLocation, string newLocation)
        {
            // Each copy is logged only after CopyChunk returns, so a failed copy leaves no
            // "Copied" entry.
            _chunkRepository.CopyChunk(oldLocation, newLocation, true);
            _logger.InfoFormat("Copied file {0} to {1}", oldLocation, newLocation);
        }

        private void CopyDirectory(string oldLocation, string newLocation)
        {
            _chunkRepository.CopyDirectory(oldLocation, newLocation, true);
            _logger.InfoFormat("Copied Directory {0} to {1}", oldLocation, newLocation);
        }

        private void UpdateOrder(int orderId, int patientKey)
        {
            // The target patient is loaded again here rather than taken from the logging lookup,
            // so its key, guid, names, birth date and sex come from the repository inside the
            // transaction.
            var order = base.DataRepository.Load<OrderDto>(orderId);
            var patient = base.DataRepository.Load<PatientDto>(patientKey);

            order.PatientId = patient.Key;
            order.PatientGuid = patient.Guid;
            order.PatientFirstName = patient.FirstName;
            order.PatientLastName = patient.LastName;
            order.PatientBirthDate = patient.BirthDate;
            order.PatientSex = patient.Sex;

            base.DataRepository.Save(order);

            _logger.InfoFormat("Updated Order {0} in Database", order.Key);
        }

        private void UpdateFindings(int mediaBaseId, int targetPatientId)
        {
            // Loads all findings and filters them in memory by AssociatedMediaId, then saves each
            // match with the new patient id.
            foreach (var finding in base.DataRepository.GetAll<FindingDto>(0, 0).Where(finding => finding.AssociatedMediaId == mediaBaseId))
            {
                finding.PatientId = targetPatientId;
                base.DataRepository.Save(finding);

                _logger.InfoFormat("Updated Finding {0} in Database", finding.Key);
            }
        }

        /// <summary>
        /// Cleans up by deleting any chunks and/or subdirectories found within the given subdirectory.
        /// </summary>
        /// <param name="locationPaths">List of Paths, which points to the chunks itself</param>
        /// <param name="subDir">An optional subdirectory; Default is: <see cref="string.Empty"/>.</param>
        private void CleanupLocation(List<string> locationPaths, string subDir = "")
        {
            // Deletes the chunks in the associated subdirectory
            foreach (var chunkPath in locationPaths)
            {
                // Each deletion is attempted on its own; a failure is logged and the remaining
                // paths are still processed, so cleanup never throws from here.
                try
                {
                    _chunkRepository.DeleteChunk(chunkPath);
                    _logger.InfoFormat("Cleanup: removed file {0} from disk.", chunkPath);
                }
                catch (Exception ex)
                {
                    _logger.WarnFormat("Cleanup: Could not remove file {0} from disk. Error: {1}", chunkPath, ex.Message);
                }
            }

            // Deletes the given subdirectory including its contents
            if (subDir.IsNotNullOrWhiteSpace())
            {
                // The directory is deleted after the single files; a null, empty or whitespace
                // subDir skips this step.
                try
                {
                    _chunkRepository.DeleteDirectory(subDir, true);
                    _logger.InfoFormat("Cleanup: removed directory {0} and all contained subdfolders from disk.", subDir);
                }
                catch (Exception ex)
                {
                    _logger.WarnFormat("Cleanup: Could not remove directory {0} from disk. Error: {1}", subDir, ex.Message);
                }
            }
        }

        /// <summary>
        /// Collects the media of the order's parent and of all its sibling orders, meaning orders
        /// whose Guid or whose Parent equals this order's Parent.
        /// </summary>
        private IList<MediaBaseDto> GetMediaByParentOrder(int orderId)
        {
            IList<MediaBaseDto> mediaBaseDtos = new List<MediaBaseDto>();
            
            var order = base.DataRepository.Load<OrderDto>(orderId);
            
            var searchRequestAll = new OrQueryList();
            searchRequestAll.AddQueryEntry("Parent", order.Parent);
            searchRequestAll.AddQueryEntry("Guid", order.Parent);

            // The or-query matches both the parent order itself and every order pointing to the
            // same parent.
            var relatedOrderKeys = base.DataRepository.Search<OrderDto>(searchRequestAll, 0, 0).Select(x => x.Key).ToList();

            foreach (var orderIdEntry in relatedOrderKeys)
            {
                var searchRequest = new AndQueryList();
                searchRequest.AddQueryEntry("OrderId", orderIdEntry);
                
                // One search is run per related order, so media from all of them are appended to a
                // single list.
                mediaBaseDtos.AddRange(base.DataRepository.Search<MediaBaseDto>(searchRequest, 0, 0));
            }

            return mediaBaseDtos;
        }

        private void UpdateLatestMediaDates(int sourcePatientKey, int targetPatientKey, DateTime? maximumDateInMovedMedia)
        {
            var sourcePatient = base.DataRepository.Load<PatientDto>(sourcePatientKey);
            var targetPatient = base.DataRepository.Load<PatientDto>(targetPatientKey);

            // The target gets an event only when it has no latest date or when the moved maximum
            // is newer; a null maximum compares as smaller, so no event is sent.
            if (targetPatient.LatestMediaDate == null || targetPatient.LatestMediaDate.Value.CompareTo(maximumDateInMovedMedia) < 0)
            {
                _eventAggregator.GetEvent<UpdateLastMediaEvent>().Publish(new LastMediaUpdateArgs(
                    patientId: targetPatientKey,
                    latestMediaDate: maximumDateInMovedMedia));
            }

            // Update latest available media for patient where data was moved from

            var searchRequest = new AndQueryList();
            searchRequest.AddQueryEntry("PatientKey", sourcePatient.Key);
            searchRequest.AddOrderByEntry("CreationTimeStamp", QueryOrderType.Descending);

            // The source's new latest date is read back from the repository after the saves, so it
            // reflects only media still assigned to the source; with none left, null is published.
            var latestMedia = base.DataRepository.Search<MediaBaseDto>(searchRequest, 1, 0).FirstOrDefault()?.CreationTimeStamp;

            var updateLatestMediaArgs = new LastMediaUpdateArgs(sourcePatient.Key, latestMedia);

            _eventAggregator.GetEvent<UpdateLastMediaEvent>().Publish(updateLatestMediaArgs);

        }
    }
}
