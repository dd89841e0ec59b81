/*
 * Builds media base model trees from DTOs and keeps them in the cache. GetComplete maps a DTO to
 * its root, reuses a cached root tree or rebuilds it through CreateRecursive and
 * CreateMediaBaseModel, attaches the owning patient, and registers each live node with the caching
 * strategy. Moves run under the shared _lock plus write locks on the given roots. Finding events
 * look up the cached model by associated media id and ask it to refresh, and patient registration
 * changes raise an event before resetting the deadlock flag on a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement
{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        #region Constructor / Dispose

        private async void HandlePatientRegistrationChanged(PatientRegistrationChangedEventArgs args)
        {
            // The event is raised synchronously before the background work, so subscribers are
            // notified even when args is null.
            OnEvent_PatientRegistrationChanged(this, args);
            await Task.Factory.StartNew(() =>
            {
                if (args == null)
                {
                    return;
                }

                // The reset is skipped while applications are closing or when the change carries
                // no current registration.
                if (!CloseSupportCoordinator.Instance.AreApplicationsClosing && args.Current != null)
                {
                    _mediaBaseDataService.ResetIsDeadlockedValue();
                }
            });
        }

        #endregion

        #region private methods

        private bool DoMoveMedia(IEnumerable<IMediaBaseModelRoot> mediaRootsToLock, IMediaBaseModelRoot mediaToMove,
            IPatientModel patient, bool isViewset, out List<Guid> affectedGuids)
        {
            lock (_lock)
            {
                var imr = mediaRootsToLock.ForEach(im => { }).ToList();
                affectedGuids = imr.Select(p => p.Guid)
                    .Distinct()
                    .ToList();

                // Every root gets a write lock for the whole move, and disposing the handle at the
                // end of the using block releases them, also when MoveMediaToPatient throws.
                using (_locker.Acquire(imr.Select(p => GetMediaBaseLockRequest(LockLevel.Write, p))))
                {
                    // The cast requires mediaToMove to implement IMediaBaseModelInternal,
                    // otherwise an InvalidCastException is thrown.
                    return _moveMediaService.MoveMediaToPatient(((IMediaBaseModelInternal)mediaToMove).MediaBase, patient.Key, isViewset);
                }
            }
        }

        /// <summary>
        /// Returns the node with the DTO's guid, taken from the complete tree under the DTO's root,
        /// so a single child request still caches and patient-binds the whole tree.
        /// </summary>
        private IMediaBaseModel GetComplete(MediaBaseDto mediaBaseDto)
        {
            ArgumentAssert.NotNull(mediaBaseDto, nameof(mediaBaseDto));
            ArgumentAssert.NotEmptyGuid(mediaBaseDto.Guid, "mediaBase.Guid");
            ArgumentAssert.NotNull(mediaBaseDto.Descriptor, nameof(mediaBaseDto.Descriptor));

            try
            {
                var rootDto = mediaBaseDto;

                // A DTO whose Guid equals its RootNode is itself a root; for a child with RootNode
                // R, the root DTO for R is loaded so the cache lookup uses R.
                if (mediaBaseDto.Guid != mediaBaseDto.RootNode)
                {
                    // Get original root for this media to be able to get the whole media structure again.  
                    rootDto = _mediaBaseDataService.GetByGuid(mediaBaseDto.RootNode);
                }

                // Is the root media still in cache?
                var mediaBaseModelRoot = _cachingStrategy.TryGetCachedModel(rootDto.Guid);

                // A disposed cached root is treated as a cache miss and the tree is rebuilt.
                if (mediaBaseModelRoot == null || mediaBaseModelRoot.IsDisposed)
                {
                    // No -> reload root media with the whole tree
                    mediaBaseModelRoot = CreateRecursive(rootDto,
                        _mediaBaseDataService.GetTreeElementsForMedia(mediaBaseDto.RootNode));

                    // The query is lazy, so the disposed filter is evaluated when the loop below
                    // runs, after the patient has been set.
                    var modelsToCache = mediaBaseModelRoot.GetSelfAndAllChildrenModels()
                        .Where(n => !n.IsDisposed);

                    if (rootDto.PatientKey != null)
                    {
                        // Set the owning patient
                        var mediaModel = mediaBaseModelRoot.RootNode;
                        var patient = _patientManager.TryGetPatient(rootDto.PatientKey.Value, true);

                        // Thrown inside the try, so the general catch rewraps it as a new
                        // FenterixElementNotFoundException with the same message.
                        if (patient == null)
                        {
                            throw new FenterixElementNotFoundException(
                                $"The patient key={rootDto.PatientKey.Value} for media guid={rootDto.Guid} cannot be found.");
                        }

                        mediaModel.SetPatient(patient);
                    }

                    foreach (var childModel in modelsToCache)
                    {
                        _cachingStrategy.Add(childModel);
                    }
                }
                else
                {
                    // Is the requested media missing in the cached tree?
                    if (mediaBaseModelRoot.GetSelfAndAllChildrenModels()
                        .All(n => n.Guid != mediaBaseDto.Guid))
                    {
                        if (mediaBaseModelRoot.GetSelfAndAllChildrenModels().Any(n => n.IsDisposed))
                        {
                            _logger.Warn(
                                "GetComplete() there are still media base models referenced that have already been disposed!");
                        }

                        // When the cached tree lacks the requested guid, a subtree is built from
                        // that media's own tree elements and added as a direct child of the cached
                        // root.
                        var requestedModel = CreateRecursive(mediaBaseDto,
                            _mediaBaseDataService.GetTreeElementsForMedia(mediaBaseDto.Guid));

                        ((INewMediaBaseModel)mediaBaseModelRoot).AddChild(requestedModel);
                    }

                    // Every live node is passed to Add again, including ones already cached, so
                    // handling repeats is left to the caching strategy.
                    foreach (var childModel in mediaBaseModelRoot.GetSelfAndAllChildrenModels()
                        .Where(n => !n.IsDisposed))
                    {
                        _cachingStrategy.Add(childModel);
                    }
                }

                // No match gives MissingMbmException, which is rethrown unchanged; a guid that
                // occurs twice makes SingleOrDefault throw InvalidOperationException, which the
                // general catch wraps.
                return mediaBaseModelRoot.GetSelfAndAllChildrenModels()
                    .SingleOrDefault(n => n.Guid == mediaBaseDto.Guid) ??
                       throw new MissingMbmException();
            }
            catch (MissingMbmException)
            {
                // MissingMbmException passes through unchanged; every other failure, including the
                // patient lookup, is wrapped as FenterixElementNotFoundException.
                throw;
            }
            catch (Exception ex)
            {
                throw new FenterixElementNotFoundException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Only one level is built: each non-null element with a non-empty RootNode becomes a
        /// direct child of the new model, whatever its own place in the tree.
        /// </summary>
        private IMediaBaseModel CreateRecursive(MediaBaseDto mediaBaseDto, IReadOnlyCollection<MediaBaseDto> treeElements)
        {
            var mbm = CreateMediaBaseModel(mediaBaseDto);

            foreach (var childModel in treeElements.Where(n => n != null && n.RootNode != Guid.Empty)
                         .Select(CreateMediaBaseModel))
            {
                ((INewMediaBaseModel)mbm).AddChild(childModel);
            }

            return mbm;
        }

        private IMediaBaseModel CreateMediaBaseModel(MediaBaseDto mediaBaseDto)
        {
            var logicalNameDefaultValue = mediaBaseDto.Descriptor.LogicalName;

            // The container reports whether a model is registered for the category or for the
            // logical name, which decides the resolution branch below.
            var mediaLoadableInfo = _container.IsMediaLoadable(mediaBaseDto.Descriptor.Category,
                logicalNameDefaultValue);

            IMediaBaseModel mbm = default;

            switch (mediaLoadableInfo)
            {
                case MediaLoadableInfo.ByCategory:
                {
                    // The enum member name of the category is used as the container contract name.
                    var contractName = Enum.GetName(typeof(MediaCategory), mediaBaseDto.Descriptor.Category);
                    mbm = _container.Resolve<IMediaBaseModel>(contractName);
                    break;
                }

                case MediaLoadableInfo.ByLogicalName:
                    mbm = _container.Resolve<IMediaBaseModel>(logicalNameDefaultValue);
                    break;

                case MediaLoadableInfo.NotLoadable:
                    // Unregistered media is accepted only for KViewsetItemFile, which gets an
                    // UnsupportedExtensionMediaModel; any other category fails.
                    if (mediaBaseDto.Descriptor.Category == MediaCategory.KViewsetItemFile)
                    {
                        mbm = _container.Resolve<UnsupportedExtensionMediaModel>();
                        break;
                    }

                    throw new FenterixInvalidOperationException(
                        "There is no generic MediaBaseModel registered with descriptor" +
                        $" category {mediaBaseDto.Descriptor.Category} or logical name {logicalNameDefaultValue}."
                    );

                // Reached only for a MediaLoadableInfo value not handled above.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            ((IMediaBaseModelInternal)mbm).AttachMediaBase(mediaBaseDto);
            return mbm;
        }

        #endregion

        private IMediaBaseModel TryGetModelForFindingId(int findingKey)
        {
            // Negative keys, including the -1 the finding handlers pass when no media id exists,
            // return null without taking the lock.
            if (findingKey <= -1)
            {
                return null;
            }

            lock (_lock)
            {
                ArgumentAssert.NotNull(findingKey, "mediaId");

                // Does the internal cache contain a model matching the finding key
                return _cachingStrategy.TryGetCachedModel(findingKey);
            }
        }

        /// <summary>
        /// This handler looks for the model with media key matching to the deleted finding. 
        /// </summary>
        private void OnFindingDeleted(FindingEventArgument eventArgs)
        {
            var dto = eventArgs.Dto;
            
            // A missing DTO or associated media id becomes -1, so no model is found and nothing is
            // updated.
            var model = TryGetModelForFindingId(dto?.AssociatedMediaId ?? -1);

            // A deletion triggers the same refresh call as a creation or modification.
            model?.UpdateOnFindingCreatedOrModified();
            }

        private void OnFindingCreatedOrUpdated(FindingEventArgument eventArgs)
        {
	        var dto = eventArgs.Dto;
	        
	        // Only models already in the cache are refreshed; uncached media is not loaded for a
	        // finding change.
	        var model = TryGetModelForFindingId(dto?.AssociatedMediaId ?? -1);

	        model?.UpdateOnFindingCreatedOrModified();
        }
    }
}
