/*
 * Serves finding records through a generic data service base. It adds queries scoped to a patient
 * or a media item and sends notifications after saves and deletes. Each query method validates the
 * key, builds an AND filter keyed by a FindingDto property name, and hands it to the base Search,
 * Any or SearchCount with the caller's includeDeleted flag. The save and delete hooks look up the
 * patient's Guid from the finding's PatientId. They then publish a CRUD notification, scoped to
 * that Guid when the patient exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Finding;
using FindingNotification = VelnoLin.Data.Notifications.Dto.V1.Finding.FindingNotification;
using VelnoLin.Data.Services.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.FindingManagement
{
    /// <summary>
    /// Service for the <see cref="FindingDataService"/>
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class FindingDataService : DataServiceBase<FindingDto>, IFindingDataService
    {
        /// <summary>
        /// Used only by the save and delete hooks to publish finding notifications.
        /// </summary>
        private readonly INotificationSendingManager _notificationSendingManager;
        /// <summary>
        /// Used only to look up a patient's Guid by key for the notification topic.
        /// </summary>
        private readonly IDbQueryProvider _dbQueryProvider;

        /// <summary>
        /// ctor
        /// </summary>
        public FindingDataService(IDbQueryProvider dbQueryProvider, IDataRepository dataRepository, INotificationSendingManager notificationSendingManager, INotificationManager notificationManager) : base(dataRepository)
        {
            // All three dependencies are checked, but notificationManager is not stored; it is
            // used only once, for type registration below.
            Assertion.NotNull(dbQueryProvider, nameof(dbQueryProvider));
            Assertion.NotNull(notificationSendingManager, nameof(notificationSendingManager));
            Assertion.NotNull(notificationManager, nameof(notificationManager));

            _dbQueryProvider = dbQueryProvider;
            _notificationSendingManager = notificationSendingManager;
            // Registration runs once per instance; with InstanceContextMode.Single the host
            // creates one instance, so this runs once per host.
            notificationManager.RegisterNotificationType(typeof(FindingNotification));
        }

        /// <inheritdoc />
        public IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted = false)
        {
            // Rejects keys outside the valid key range before any query is built.
            ArgumentAssert.InRangeOfAKey(patientId, nameof(patientId));

            var queryList = new AndQueryList();
            // The filter is matched against the FindingDto property name, so renaming that
            // property changes the filter key too.
            queryList.AddQueryEntry(nameof(FindingDto.PatientId), patientId);
            // Paging values pass through unchanged; their handling belongs to the base Search.
            return Search(queryList, pageSize, pageIndex, includeDeleted);
        }

        /// <inheritdoc />
        public IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex,
            bool includeDeleted = false)
        {
            ArgumentAssert.InRangeOfAKey(mediaId, nameof(mediaId));

            var queryList = new AndQueryList();
            // Same pattern as the patient query, but filters on the associated media key.
            queryList.AddQueryEntry(nameof(FindingDto.AssociatedMediaId), mediaId);
            return Search(queryList, pageSize, pageIndex, includeDeleted);
        }

        /// <inheritdoc />
        public bool HasAnyFindingsForMedia(int mediaId, bool includeDeleted = false)
        {
            ArgumentAssert.InRangeOfAKey(mediaId, nameof(mediaId));

            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(FindingDto.AssociatedMediaId), mediaId, QueryOperator.Eq);
            // Gives only a yes/no answer from the base Any, without returning a page of findings.
            return Any(queryList, includeDeleted);
        }

        /// <inheritdoc />
        public int GetFindingCountByMediaId(int mediaId, bool includeDeleted = false)
        {
            ArgumentAssert.InRangeOfAKey(mediaId, nameof(mediaId));

            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(FindingDto.AssociatedMediaId), mediaId, QueryOperator.Eq);
            // Uses the same filter and includeDeleted flag as the media search, so the count
            // matches the size of the full unpaged result.
            return SearchCount(queryList, includeDeleted);
        }

        #region Notifications

        /// <inheritdoc />
        protected override async void OnSaved(SaveContext<FindingDto> saveContext)
        {
            // Resolve the patient Guid so we can include it in notification topic.
            var patientInfo = await _dbQueryProvider.QueryAsync((IQueryable<PatientCompactDto> queryable) =>
                queryable.SingleOrDefaultAsync(patient => patient.Key == saveContext.Dto.PatientId, patient =>
                    new { patient.Guid }, CancellationToken.None), false).ConfigureAwait(false);

            // The Guid is null here when no patient matches the finding's PatientId.
            var notification = new FindingNotification(saveContext.Dto, patientInfo?.Guid);
            // A first save with IsNew true yields Create; any later save of the same finding
            // yields Update.
            var category = saveContext.IsNew ? CrudCategory.Create : CrudCategory.Update;
            // The method is async void, so an exception cannot reach the caller; failures while
            // publishing are caught and traced instead.
            try
            {
                if (patientInfo != null)
                {
                    // Scopes the notification to the patient's Guid.
                    await _notificationSendingManager.PublishNotificationAsync(new PublishCrudNotificationRequest(notification, category, patientInfo.Guid)).ConfigureAwait(false);
                }
                else
                {
                    // Falls back to an unscoped notification when the patient lookup found
                    // nothing.
                    await _notificationSendingManager.PublishNotificationAsync(new PublishCrudNotificationRequest(notification, category)).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Tracing is the only record of a failed publish; the save itself is not affected.
                System.Diagnostics.Trace.TraceError("Publishing FindingNotification failed: {0}", ex);
            }
        }

        /// <inheritdoc />
        protected override void OnDeleted(FindingDto finding)
        {
            // Resolve the patient Guid so we can include it in notification topic.
            var patientInfo = _dbQueryProvider.Query((IQueryable<PatientCompactDto> queryable) =>
                queryable.SingleOrDefault(patient => patient.Key == finding.PatientId,
                    patient => new { patient.Guid }));

            // Same shape as the save path, but the patient lookup is synchronous and the category
            // is always Delete.
            var notification = new FindingNotification(finding, patientInfo?.Guid);
            if (patientInfo != null)
            {
                _notificationSendingManager.PublishNotificationAsync(new PublishCrudNotificationRequest(notification, CrudCategory.Delete, patientInfo.Guid));
            }
            else
            {
                _notificationSendingManager.PublishNotificationAsync(new PublishCrudNotificationRequest(notification, CrudCategory.Delete));
            }
        }

        #endregion
    }
}
