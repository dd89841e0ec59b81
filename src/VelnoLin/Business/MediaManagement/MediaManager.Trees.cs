/*
 * Provides tree helpers for media models: walking a model's subtree or its chain of ancestors,
 * announcing anatomic-region changes, and loading and locking whole media trees. LoadTreeFunction
 * holds _lock for its whole run. If every node of the model's tree is cached, it returns the
 * cached node. Otherwise it reads the DTO tree recursively from _mediaBaseDataService, builds
 * models, loads non-raster models, runs a one-time migration under write locks, then loads raster
 * models and adds everything to _cachingStrategy. ExecuteOperationWithLock also holds _lock while
 * it takes patient locks from _locker, runs an operation over the media and can evict them from
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Finding;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement
{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        /// <summary>
        /// The selector picks which node becomes the subtree root; the lazy sequence is copied with
        /// ToList, so callers get a fixed list.
        /// </summary>
        public IList<IMediaBaseModel> GetSubtree(IMediaBaseModel model, Func<IMediaBaseModel, IMediaBaseModel> subtreeRootSelector)
        {
            return subtreeRootSelector(model).GetSelfAndAllChildrenModels().ToList();
        }

        /// <summary>
        /// Walks upward and includes the model itself, so for the chain root, A, B, passing B
        /// yields [B, A, root]; the do-while adds the model before reading ParentNode.
        /// </summary>
        public IList<IMediaBaseModel> GetSelfAndAllItemsOfPathToRoot(IMediaBaseModel model)
        {
            var pathToRoot = new List<IMediaBaseModel>();
            var tempModel = model;
            do
            {
                pathToRoot.Add(tempModel);
                tempModel = tempModel.ParentNode;
            } while (tempModel != null);

            return pathToRoot;
        }

        /// <summary>
        /// Same upward walk but starting at the parent: passing B yields [A, root], and passing the
        /// root yields an empty list.
        /// </summary>
        public IList<IMediaBaseModel> GetAllItemsOfPathToRoot(IMediaBaseModel model)
        {
            var pathToRoot = new List<IMediaBaseModel>();
            for (var tempModel = model.ParentNode; tempModel != null; tempModel = tempModel.ParentNode)
            {
                pathToRoot.Add(tempModel);
            }

            return pathToRoot;
        }

        /// <summary>
        /// The same FDI CSV form of the regions goes both to the notification service, scoped to
        /// the patient, and to the local event aggregator, whose event args also carry false.
        /// </summary>
        public void SendAnatomicRegionChangedNotification(Guid mediaGuid, Guid? patientGuid, ClassicRegionCollection anatomicRegions)
        {
            var notification = new AnatomicRegionsChangedNotification(mediaGuid, anatomicRegions.ToFdiCsv());

            using (new NotificationScope())
            {
                _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification, patientGuid));
            }

            _eventAggregator.GetEvent<AnatomicRegionChangedEvent>().Publish(new AnatomicRegionChangedEventArgs(mediaGuid, anatomicRegions.ToFdiCsv(), false));
        }

        #region Private helpers

        /// <summary>
        /// Throws for the first outsourced model in enumeration order; an empty sequence passes.
        /// </summary>
        private static void EnsureMediaNotOutsourced(IEnumerable<IMediaBaseModel> mediaBaseModels)
        {
            var firstOutsourced = mediaBaseModels.FirstOrDefault(x => x.IsOutsourced);
            if (firstOutsourced != null)
            {
                throw new FenterixMediaOutsourcedException(firstOutsourced);
            }
        }

        private IMediaBaseModel LoadTreeFunction(IMediaBaseModel mediaBaseModel)
        {
            IList<IMediaBaseModel> mediaBaseModels;
            IList<MediaBaseDto> mediaBaseDtos;

            lock (_lock)
            {
                // Starts from RootNode, so the outsourced check and cache check cover the whole
                // tree, not only the requested node.
                mediaBaseModels = mediaBaseModel.RootNode.GetSelfAndAllChildrenModels().ToList();
                {
                    EnsureMediaNotOutsourced(mediaBaseModels);

                    // Counts as a cache hit only when every node of the tree is cached; Single
                    // then throws unless exactly one node carries the requested guid.
                    if (mediaBaseModels.All(x => _cachingStrategy.TryGetCachedModel(x.Guid) != null))
                    {
                        return mediaBaseModels.Single(x => x.Guid == mediaBaseModel.Guid);
                    }
                    
                    // Reloads from the data service starting at the requested model's guid,
                    // descending through all stored children.
                    mediaBaseDtos = GetSelfAndAllChildrenEntities(mediaBaseModel.Guid).ToList();

                    mediaBaseModels = mediaBaseDtos.Select(CreateMediaBaseModel).ToList();

                    EnsureMediaNotOutsourced(mediaBaseModels);

                    // Non-raster models load before the migration; raster models load after it and
                    // are then sharpened where possible.
                    mediaBaseModels.Where(x => !(x is IRasterImageModel)).ForEach(x => x.Load());
                }

                // Distinct guids become the write-lock targets of the migration.
                ExecuteOneTimeMigrationOnFirstLoad(mediaBaseModel.RootNode, mediaBaseModels.Select(x => x.Guid).Distinct());
                mediaBaseModels.Where(x => x is IRasterImageModel).ForEach(x => x.Load());

                mediaBaseModels.Where(x => x is IRasterImageModel).ForEach(x => x.SharpenDescriptorIfPossible());

                // The cache is locked separately from _lock before the loaded models are added.
                lock (_cachingStrategy)
                {
                    mediaBaseModels.ForEach(x => _cachingStrategy.Add(x));
                }
            }

            // Returns the instance passed in, not one of the newly created models.
            return mediaBaseModel;
        }

        private void ExecuteOneTimeMigrationOnFirstLoad(IMediaBaseModelRoot mediaBaseModelRoot, IEnumerable<Guid> guidsToLock)
        {
            var mediaLoadedProcessor = _mediaLoadedProcessorFactory();
            // A new processor comes from the factory on each call; migration is skipped for a
            // missing root, a root whose RootNode guid differs from its own, an empty guid, or one
            // that needs no migration or is already migrating.
            if (mediaBaseModelRoot == null || mediaBaseModelRoot.RootNode?.Guid != mediaBaseModelRoot.Guid || mediaBaseModelRoot.Guid == Guid.Empty || !mediaLoadedProcessor.IsMigrationNeeded(mediaBaseModelRoot) || mediaLoadedProcessor.IsMigrationOngoing(mediaBaseModelRoot))
            {
                return;
            }

            // Failures are logged and swallowed so loading continues: lock failures at info level,
            // anything else as an error.
            try
            {
                // Requests a Write lock for every distinct Guid in the loaded tree.
                var lockRequests = guidsToLock.Select(x => new LockRequest(x, LockLevel.Write));
                using (_locker.Acquire(lockRequests))
                {
                    mediaLoadedProcessor.OnMediaLoaded(mediaBaseModelRoot);
                }
            }
            catch (LockException lockException)
            {
                _logger.Info("A lock exception occurred during one time migration. At least one needed write lock could not be acquired.", lockException);
            }
            catch (Exception exception)
            {
                _logger.Error("An unexpected exception occurred during one time migration.", exception);
            }
        }

        /// <summary>
        /// Returns the media base entity with the given guid and all media base dtos denoted as its children.
        /// </summary>
        private IEnumerable<MediaBaseDto> GetSelfAndAllChildrenEntities(Guid guid)
        {
            var mediaBaseDto = _mediaBaseDataService.GetByGuid(guid);
            if (mediaBaseDto == null)
            {
                return null; // Consistent with GetByGuid
            }

            // The entity comes first, then its descendants; for root R with children A and B,
            // where A has child C, the result is [R, A, B, C].
            return mediaBaseDto.AsArray().Concat(GetAllChildrenOfRoot(guid));
        }

        /// <summary>
        /// Returns all media base dtos denoted as the children of the given guid's root.
        /// </summary>
        private IEnumerable<MediaBaseDto> GetAllChildrenOfRoot(Guid rootGuid)
        {
            var directChildren = _mediaBaseDataService.GetMediaBaseChildren(rootGuid);
            // Recurses once per child, so each level costs another data-service query.
            var partiallyCombinedChildren = directChildren.SelectMany(x => GetAllChildrenOfRoot(x.Guid));
            return directChildren.Concat(partiallyCombinedChildren);
        }

        /// <summary>
        /// Runs the operation for every medium while the patient locks are held and returns the
        /// distinct medium guids.
        /// </summary>
        private List<Guid> ExecuteOperationWithLock(IList<IMediaBaseModel> media, Action<IMediaBaseModel> operation, LockLevel lockLevel, bool cleanCache)
        {
            lock (_lock)
            {
                foreach (var medium in media)
                {
                    var x = medium.RootNode.Patient;
                }

                // Each medium appears once in the returned list, but the lock requests below
                // contain one entry per medium, so a patient may be requested several times.
                var modifiedMedia = media.Select(x => x.Guid).Distinct().ToList();
                var locks = media.Select(x => new LockRequest(x.RootNode.Patient.Guid, lockLevel)).ToArray();

                using (_locker.Acquire(locks))
                {
                    media.ForEach(operation);
                }

                if (cleanCache)
                {
                    // Cache eviction happens after the patient locks are released but still inside
                    // _lock.
                    _cachingStrategy.RemoveModels(media);
                }

                return modifiedMedia;
            }
        }
        #endregion
    }
}
