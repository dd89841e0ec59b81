/*
 * Moves media to another patient, creates cached media models, and hides, unhides, deletes or
 * restores media trees. Each change first collects the affected models and applies the change
 * through ExecuteOperationWithLock at LockLevel.Write. It then publishes a use-case notification
 * inside a NotificationScope created with DisableSending, and after that raises an
 * event-aggregator event carrying the modified GUIDs and the patient GUID. MoveMedia widens a
 * viewset member to every root of its viewset and invalidates the cache on success.
 * GetSpecializedSubtreeRoot decides whether hide and unhide start from the model itself or from
 * its root.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
#pragma warning disable IDE0005 //Remove unnecessary usings directive, false it's not used in the CI)
using VelnoLin.Data.MediaManagement.Contracts;
#pragma warning restore IDE0005
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Extensions.Progress;

namespace VelnoLin.Business.MediaManagement
{
	public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
	{
		public bool MoveMedia(
			IMediaBaseModelRoot mediaToMove,
			IPatientModel newPatient,
			IList<IMediaBaseModelRoot> mediaBaseModelRoots = null
		)
		{
			// A caller-supplied list is used as it is. Otherwise a viewset member expands to all
			// relevant viewset roots, and any other media moves alone.
			var mediaIsPartOfViewset = _viewsetQueryService().IsMediaPartOfViewset(mediaToMove);
			var mediaBaseModelRootsList = mediaBaseModelRoots
				?? (mediaIsPartOfViewset
					? GetAllRelevantViewsetRoots(mediaToMove)
					: new List<IMediaBaseModelRoot>() { mediaToMove });

			var moveResult = DoMoveMedia(
				mediaBaseModelRootsList,
				mediaToMove,
				newPatient,
				mediaIsPartOfViewset,
				out var affectedMedia);

			if (moveResult)
			{
				// The GUIDs come from the whole moved list, so a viewset move reports every moved
				// root, not just mediaToMove.
				var movedMediaGuids = mediaBaseModelRootsList.Select(ii => ii.Guid).ToList();
				var oldPatientGuid = mediaToMove.Patient.Guid;

				var notification = new MediaMovedNotification(oldPatientGuid, newPatient.Guid, movedMediaGuids);
				using (new NotificationScope(NotificationScopeSelection.DisableSending))
				{
					_notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification, newPatient.Guid));
				}

				_eventAggregator.GetEvent<MediaMovedEvent>().Publish(new MediaMovedArgument(movedMediaGuids, oldPatientGuid, newPatient.Guid));

				// Only the media that DoMoveMedia reported through affectedMedia are invalidated,
				// and only when the move succeeded.
				InvalidateCache(affectedMedia);
			}

			return moveResult;
		}

		public IList<IMediaBaseModelRoot> GetAllRelevantViewsetRoots(IMediaBaseModelRoot media)
		{
			var scanModelAndImageGuids = _viewsetQueryService().GetAllScanModelAndImageGuidsFromViewset(media);
			// Reuses the sequence when it already is an IList<Guid>, so it is not enumerated a
			// second time by Any and Select.
			var scanModelAndImageGuidsList = scanModelAndImageGuids as IList<Guid> ?? scanModelAndImageGuids.ToList();

			// With no GUIDs the media itself is returned. Distinct collapses GUIDs that resolve to
			// the same root, so a scan model and an image on one root give a single entry.
			return scanModelAndImageGuidsList.Any()
				? scanModelAndImageGuidsList.Select(ii => ((IMediaManagerInternal)this).GetModelRootMediaModel(ii)).Distinct().ToList()
				: new List<IMediaBaseModelRoot>() { media };
		}

		public TMediaModelType CreateMediaModel<TMediaModelType>(string descriptorLogicalName) where TMediaModelType : class, IMediaBaseModel
		{
			Assertion.NotNull(descriptorLogicalName, () => descriptorLogicalName);

			var mediaBaseData =
				new MediaBaseDto(_mediaBaseDescriptorDataService.GetByLogicalName(descriptorLogicalName));

			// The model comes from the container and is then bound to a fresh DTO built from the
			// descriptor looked up by logical name.
			var viewerModel = _container.Resolve<TMediaModelType>();
			((IMediaBaseModelInternal)viewerModel).AttachMediaBase(mediaBaseData);
			// The caching strategy is shared state and is only added to while holding _lock.
			lock (_lock)
			{
				_cachingStrategy.Add(viewerModel);
			}

			return viewerModel;
		}

		public void HideMedia(IMediaBaseModel model, out IReadOnlyCollection<Guid> modifiedMediaGuids)
		{
			Assertion.NotNull(model, () => model);

			var patientGuid = model.RootNode.Patient.Guid;
			// Hiding starts from GetSpecializedSubtreeRoot, so some media types hide only their
			// own subtree and others the whole tree of their root.
			var allItemsBelow = GetSubtree(model, GetSpecializedSubtreeRoot);
			modifiedMediaGuids = ExecuteOperationWithLock(
				allItemsBelow,
				ii => ((IHideMediaBaseModel)ii).Hide(),
				LockLevel.Write,
				false);

			// The same GUID collection is copied into a separate list for the notification and for
			// the event.
			var notification = new MediaHideNotification(modifiedMediaGuids.ToList(), patientGuid);
			using (new NotificationScope(NotificationScopeSelection.DisableSending))
			{
				_notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification, "Hide", patientGuid));
			}

			_eventAggregator.GetEvent<MediaHideEvent>()
				.Publish(new MediaHideEventArgument(modifiedMediaGuids.ToList(), patientGuid));
		}

		public void UnHideMedia(IMediaBaseModel model, out IReadOnlyCollection<Guid> modifiedMediaGuids)
		{
			Assertion.NotNull(model, () => model);

			// The items from GetAllItemsOfPathToRoot are unhidden together with the subtree, so
			// the path above the model is shown again as well.
			var allItemsPathToRoot = GetAllItemsOfPathToRoot(model);
			var allItemsBelow = GetSubtree(model, GetSpecializedSubtreeRoot);

			// The capacity is the sum of both counts, so the list does not grow while both ranges
			// are added.
			var allItemsList = new List<IMediaBaseModel>(allItemsPathToRoot.Count + allItemsBelow.Count);
			allItemsList.AddRange(allItemsPathToRoot);
			allItemsList.AddRange(allItemsBelow);

			modifiedMediaGuids = ExecuteOperationWithLock(
				allItemsList,
				ii => ((IHideMediaBaseModel)ii).UnHide(),
				LockLevel.Write,
				false);

			var patientGuid = model.RootNode.Patient.Guid;
			var notification = new MediaHideNotification(modifiedMediaGuids.ToList(), patientGuid);
			using (new NotificationScope(NotificationScopeSelection.DisableSending))
			{
				_notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification, "Show", patientGuid));
			}

			_eventAggregator.GetEvent<MediaHideEvent>()
				.Publish(new MediaHideEventArgument(modifiedMediaGuids.ToList(), patientGuid));
		}

		public void DeleteMedia(IMediaBaseModel model, out IReadOnlyCollection<Guid> modifiedMediaGuids)
		{
			Assertion.NotNull(model, () => model);

			// Delete and restore always use GetRoot, so they act on the entire tree under the
			// model's root. Unlike the other operations, this one passes true as the last
			// argument.
			var allItemsBelow = GetSubtree(model, GetRoot);

			modifiedMediaGuids = ExecuteOperationWithLock(
				allItemsBelow,
				ii => ((IDeleteMediaBaseModel)ii).Delete(),
				LockLevel.Write,
				true);

			var patientGuid = model.RootNode.Patient.Guid;

			var notification = new MediaDeleteNotification(modifiedMediaGuids.ToList(), patientGuid, MediaDeleteAction.SoftDelete);
			using (new NotificationScope(NotificationScopeSelection.DisableSending))
			{
				_notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification, patientGuid));
			}

			_eventAggregator.GetEvent<MediaDeletedEvent>().Publish(new MediaDeletedArgument(modifiedMediaGuids.ToList(), patientGuid, MediaDeletionType.Deleted));
		}

		public void RestoreMedia(IMediaBaseModel model, out IReadOnlyCollection<Guid> modifiedMediaGuids)
		{
			Assertion.NotNull(model, () => model);

			var allItemsBelow = GetSubtree(model, GetRoot);

			modifiedMediaGuids = ExecuteOperationWithLock(
				allItemsBelow,
				ii => ((IDeleteMediaBaseModel)ii).Restore(),
				LockLevel.Write,
				false);

			// Reaches the same patient as model.RootNode.Patient, because GetRoot returns
			// RootNode. The root is cast to IMediaBaseModelRoot to reach Patient, and Patient to
			// IIdentifyable to read its Guid.
			var patientGuid = ((IIdentifyable)((IMediaBaseModelRoot)GetRoot(model)).Patient).Guid;
			var notification = new MediaDeleteNotification(modifiedMediaGuids.ToList(), patientGuid, MediaDeleteAction.Restore);
			using (new NotificationScope(NotificationScopeSelection.DisableSending))
			{
				_notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification, patientGuid));
			}

			_eventAggregator.GetEvent<MediaDeletedEvent>().Publish(new MediaDeletedArgument(modifiedMediaGuids.ToList(), patientGuid, MediaDeletionType.Restored));
		}

		public IMediaBaseModel GetSpecializedSubtreeRoot(IMediaBaseModel model)
		{
			// The comparisons are ordinal and case-sensitive. "Projection" and CologneOds media
			// return the model itself, and so does "Panorama" when it is not an IOdtModel. A
			// "Panorama" that is an IOdtModel, and any other logical name, returns the root.
			if (!string.Equals(model.MediaDescriptor.LogicalName, "Projection"))
			{
				if (model.MediaDescriptor.Category != MediaCategory.CologneOds)
				{
					if (!string.Equals(model.MediaDescriptor.LogicalName, "Panorama"))
					{
						return GetRoot(model);
					}
					else if (IsIOdtModel(model))
					{
						return GetRoot(model);
					}
				}
			}
			return model;
		}

		public IMediaBaseModel GetRoot(IMediaBaseModel model) => model.RootNode;

		/// <summary>
		/// Type test only, used solely to route Panorama media to their root.
		/// </summary>
		private static bool IsIOdtModel(IMediaBaseModel model) => model is IOdtModel;
	}
}
