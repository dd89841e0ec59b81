/*
 * Imports media items for patients and collects the outcome in an ImportResult. First, items
 * without an assigned patient get one, resolved once per distinct patient info. Then each item
 * runs under a progress sequence: its media info, or each child of a container, is loaded
 * recursively into a model tree. The tree is given the patient, gets new GUIDs when copying, is
 * locked and saved, and then its orders, findings, extension media and chunks are imported. A
 * failure in one media info is logged and recorded, and the remaining items still run;
 * cancellation aborts the whole run by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Business.Import;
using Evvovik.Business.Import.Contracts;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Business.Import
{
    /// <summary>
    /// Holds only injected collaborators and no per-call state; each call to StoreMediaImportItems
    /// builds its own ImportResult.
    /// </summary>
    public class MediaImportItemProcessor : IMediaImportItemProcessor
    {
        /// <summary>
        /// Invoked once per call for the outer progress sequence and also handed to every media
        /// info's ImportFactory.
        /// </summary>
        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private readonly IMediaSaver _mediaSaver;

        private readonly IMediaFactory _mediaFactory;

        private readonly ILogger _logger;

        private readonly ImportContractsChecker _checker;

        private readonly ISafeModelImporters _safeModelImporters;

        private readonly IModelImportFactories _modelImportFactories;

        public MediaImportItemProcessor(ILoggerService loggerService,
            Func<IProgressSequence> progressSequenceFactory,
            IMediaFactory mediaFactory,
            IMediaSaver mediaSaver,
            ImportContractsChecker checker,
            ISafeModelImporters safeModelImporters,
            IModelImportFactories modelImportFactories)
        {
            _logger = loggerService.GetLogger(GetType());
            _progressSequenceFactory = progressSequenceFactory;
            _mediaFactory = mediaFactory;
            _mediaSaver = mediaSaver;
            _checker = checker;
            _safeModelImporters = safeModelImporters;
            _modelImportFactories = modelImportFactories;
        }

        /// <summary>
        /// Items whose patient lookup fails are removed from itemsToImport before any import
        /// starts, so the caller's list can shrink.
        /// </summary>
        public IImportResult StoreMediaImportItems(IList<IMediaImportItem> itemsToImport,
            CancellationToken cancellationToken,
            bool importDuplicates)
        {
            // Runs before the progress sequence so that items.Count, used as the progress maximum,
            // already reflects the filtered list.
            EnsurePatientsOrFilter(itemsToImport);

            var importResult = new ImportResult();

            ProcessItemsWithProgressPublisher(itemsToImport,
                cancellationToken,
                mediaImportItem => ImportSingleImportItem(importResult, mediaImportItem),
                Resources.ImportProgressShortText,
                mediaImportItem => string.Format(Resources.ImportProgressText, mediaImportItem.MediaInfo.Filepath));

            return importResult;
        }

        /// <summary>
        /// Ensures the <see cref="IMediaImportItem.AssignedPatient"/> property is not null for every item which has valid <see cref="IMediaImportItem.MediaInfo"/> patient info.
        /// </summary>
        public void EnsurePatientsOrFilter(ICollection<IMediaImportItem> itemsToImport)
        {
            // GroupBy buffers the whole filtered sequence when the loop starts, so removing items
            // from itemsToImport inside the loop does not disturb it. Grouping means three items
            // with an equal patient info cause one GetOrCreatePatient call and three assignments.
            var mediaImportItems = itemsToImport.Where(it => it.AssignedPatient == null)
                .Where(it => it.MediaInfo.PatientInfo != null && it.MediaInfo.PatientInfo.Value.IsValidForImport())
                .GroupBy(it => it.MediaInfo.PatientInfo.Value);
            foreach (var currentItems in mediaImportItems)
            {
                // Timeout and communication exceptions escape and abort the whole import. Any
                // other exception drops every item of this group instead.
                ExecuteAndShieldSemanticExceptions(() =>
                                                   {
                                                       var patientModel = _modelImportFactories.GetOrCreatePatient(currentItems.Key);

                                                       foreach (var item in currentItems)
                                                       {
                                                           item.AssignedPatient = patientModel;
                                                       }
                                                   },
                    ex =>
                    {
                        var loginfo = $"GetOrCreatePatient for PatientInfo {currentItems.Key} failed. Ignoring {currentItems.Count()} items.";
                        _logger.Warn(loginfo, ex);

                        //Ignore and skip every item related to this faulty patientInfo
                        foreach (var mediaImportItem in currentItems)
                        {
                            itemsToImport.Remove(mediaImportItem);
                        }
                    });
            }
        }

        /// <summary>
        /// Publishes the counter before processing each item, so with three items progress reads 1,
        /// 2, 3 as items one to three start. Cancellation is checked after publishing and before
        /// processing, so an item already begun always finishes.
        /// </summary>
        private void ProcessItemsWithProgressPublisher<T>(ICollection<T> items,
            CancellationToken token,
            Action<T> singleItemProcessor,
            string startText,
            Func<T, string> longDescription)
        {
            // The using block disposes the sequence even when the cancel exception or an escaping
            // exception leaves the loop.
            using (var progressSequence = _progressSequenceFactory())
            {
                progressSequence.PublishStart(startText, 0, 0, items.Count);
                long counter = 0;
                foreach (var singleItem in items)
                {
                    counter++;
                    progressSequence.PublishProgress(counter);
                    progressSequence.LongDescription = longDescription(singleItem);
                    if (token.IsCancellationRequested)
                    {
                        throw new FenterixWorkerThreadCancelException();
                    }

                    singleItemProcessor(singleItem);
                }
            }
        }

        /// <summary>
        /// A container is not imported itself; each child becomes its own top-level import with the
        /// same patient and copy flag. Any duplication type other than None forces new GUIDs.
        /// </summary>
        private void ImportSingleImportItem(ImportResult importResult, IMediaImportItem mediaImportItem)
        {
            var makeCopy = mediaImportItem.MediaDuplicationType != MediaDuplicationType.None;
            var assignedPatient = mediaImportItem.AssignedPatient;
            var importItems = mediaImportItem.MediaInfo.IsContainer ? mediaImportItem.MediaInfo.Children : new[] {mediaImportItem.MediaInfo};
            foreach (var singleMediaInfo in importItems)
            {
                ImportSingleMediaInfo(importResult, singleMediaInfo, assignedPatient, makeCopy);
            }
        }

        /// <summary>
        /// Any exception from a step here is caught below, so one bad media info only adds its path
        /// to the error list. Later media infos still run.
        /// </summary>
        private void ImportSingleMediaInfo(ImportResult result,
            MediaInfo mediaInfo,
            IPatientModel assignedPatient,
            bool makeCopy)
        {
            try
            {
                _checker.AssertMemoryIsSufficient(mediaInfo);
                _checker.AssertPatientIsAssigned(mediaInfo, assignedPatient);

                // A null parent makes the loaded tree a root; children attach to it inside
                // LoadRecursive.
                var loadResults = LoadRecursive(mediaInfo, null);

                _checker.AuditChangeOfOriginalPatient(loadResults.CreatedMediaBaseModelTree, mediaInfo, assignedPatient);

                var rootMediaBaseModel = loadResults.CreatedMediaBaseModelTree.RootNode;
                rootMediaBaseModel.SetPatient(assignedPatient);

                var flatModels = rootMediaBaseModel.GetSelfAndAllChildrenModels().ToList();

                //Overwrite creationTime since SetPatient calls SaveRequired which some of them don't overwrite.
                flatModels.ForEach(item => item.CreationTimeStamp = mediaInfo.CreationDate ?? DateTime.Now);

                // Built before the GUIDs change, so the keys stay the loaded GUIDs that orders,
                // findings and extension media refer to. A duplicate GUID makes ToDictionary
                // throw, which the outer catch records as an import error.
                var guidToModelMap = flatModels.ToDictionary(key => key.Guid, value => value);

                // From here on, when copying, every model and extension media carries a fresh
                // GUID. The map translates old to new for the chunk import.
                var chunkGuidMap = ChangeGuidsIfCopiedAndBuildMap(makeCopy, flatModels, loadResults);

                _checker.AssertDiskspaceIsSufficient(flatModels, mediaInfo);

                // Locks are taken only after the GUIDs are final and the disk check passed.
                ILockLease[] lockLeases = _checker.LockMediaBaseModelsAndAssert(flatModels);
                try
                {
                    // Orders are imported before the tree is saved; findings, extension media and
                    // chunks follow after SaveTree.
                    _safeModelImporters.ImportOrdersSafe(loadResults.Orders, guidToModelMap);
                    _mediaSaver.SaveTree(rootMediaBaseModel);
                    _safeModelImporters.ImportFindingsSafe(loadResults.Findings, guidToModelMap);
                    _safeModelImporters.ImportExtensionMediaSafe(loadResults.ExtensionMedia, guidToModelMap);
                    _safeModelImporters.ImportChunksSafe(loadResults.RelevantChunks, chunkGuidMap);
                }
                finally
                {
                    // Runs even if saving or an importer throws, so a failed media info never
                    // leaves its models locked.
                    _checker.ReleaseLocks(lockLeases);
                }

                // Reached only on success; after a failure the media infos are recorded but not
                // disposed here.
                var allMediaInfos = ImportContractsChecker.GetSelfAndAllChildren(mediaInfo).ToArray();
                result.ImportedFiles.AddRange(allMediaInfos.Select(it => it.Filepath));
                foreach (var mediaToDispose in allMediaInfos)
                {
                    mediaToDispose.Dispose();
                }

                // These are the final GUIDs, which are new ones when the item was copied.
                result.ImportedMediaGuids.AddRange(flatModels.Select(it => it.Guid).ToArray());
            }
            catch (Exception ex)
            {
                result.NotImportedFilesDueToImportError.Add(mediaInfo.Filepath);
                _logger.Warn("Generic import error", ex);
            }
        }

        /// <summary>
        /// Maps each original GUID to its target GUID and rewrites the object in place. Without
        /// copying the map is the identity, e.g. {g1: g1}. Add throws if an extension media repeats
        /// a model's GUID.
        /// </summary>
        private static Dictionary<Guid, Guid> ChangeGuidsIfCopiedAndBuildMap(bool makeCopy,
            List<IMediaBaseModel> flatModels,
            MediaLoadResult loadResults)
        {
            var chunkGuidMap = new Dictionary<Guid, Guid>();
            foreach (var mediaBaseModel in flatModels)
            {
                var targetGuid = makeCopy ? Guid.NewGuid() : mediaBaseModel.Guid;
                chunkGuidMap.Add(mediaBaseModel.Guid, targetGuid);
                ((IMediaBaseModelInternal)mediaBaseModel).Guid = targetGuid;
            }

            foreach (var extensionMedia in loadResults.ExtensionMedia)
            {
                var targetGuid = makeCopy ? Guid.NewGuid() : extensionMedia.Guid;
                chunkGuidMap.Add(extensionMedia.Guid, targetGuid);
                extensionMedia.Guid = targetGuid;
            }
            return chunkGuidMap;
        }

        private MediaLoadResult LoadRecursive(MediaInfo mediaImportItem, IMediaBaseModel parentMediaBaseModel)
        {
            // The factory receives the parent model, so nodes created for children are created
            // under this node.
            var importedData = mediaImportItem.ImportFactory(_mediaFactory, _progressSequenceFactory, (INewMediaBaseModel)parentMediaBaseModel);

            // This guard matters because Aggregate without a seed throws on an empty sequence.
            if (!mediaImportItem.Children.Any())
            {
                return importedData;
            }

            // Children load depth first with this node's tree as parent. Their results are folded
            // pairwise with Merge and then merged with this node's result.
            var childrenResult = mediaImportItem.Children.Select(childItem => LoadRecursive(childItem, importedData.CreatedMediaBaseModelTree))
                                                         .Aggregate(MediaLoadResult.Merge);

            return MediaLoadResult.Merge(importedData, childrenResult);
        }

        /// <summary>
        /// Rethrows only timeouts and communication exceptions. Every other exception goes to the
        /// callback and is swallowed.
        /// </summary>
        private static void ExecuteAndShieldSemanticExceptions(Action toExecute, Action<Exception> onNonWcfException)
        {
            try
            {
                toExecute();
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                onNonWcfException(ex);
            }
        }
    }
}
