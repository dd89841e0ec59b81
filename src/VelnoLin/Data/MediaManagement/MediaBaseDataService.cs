/*
 * Reads and writes media records (MediaBaseDto), and every public async method has a blocking twin
 * that runs it through AsyncExtensions.CallSynchronous with CancellationToken.None. Existence
 * checks, key and guid lists and the order id lookup build a LINQ query through the database query
 * provider. Paged searches and counts go through the base class. Soft deletion finds the record,
 * sets IsDeleted and DeletionDate, and saves it again. The overridden save splits into an insert
 * path and an update path. Both paths then refresh the patient's last-media date, and an update
 * also sends a change notification when the name information differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1;
using NotificationEnums = VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Data.Services.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Query.Queryable;
using VelnoLin.Data.Services;

using static VelnoLin.Data.Management.IQueryableAsyncExtensions;
using static VelnoLin.Data.Services.DataServiceHelpers;
using static VelnoLin.Tools.Assertions.ArgumentAssert;

#nullable enable

namespace VelnoLin.Data.MediaManagement;

/// <summary>
/// One instance serves all calls and calls may run at the same time, so the fields, the shared
/// updater and IsDeadlocked are seen by concurrent requests.
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
public sealed class MediaBaseDataService : DataServiceBase<MediaBaseDto>, IMediaBaseDataService
{
    private readonly IDbQueryProvider _dbQueryProvider;
    /// <summary>
    /// Used only after an update whose name information changed, to publish a media-changed
    /// notification.
    /// </summary>
    private readonly INotificationSendingManager _notificationSendingManager;
    /// <summary>
    /// May be null; it is handed to the last-media updater unchanged on every save.
    /// </summary>
    private readonly IFenterixEventAggregator? _eventAggregator;
    /// <summary>
    /// Created once here and reused by every save of this service instance, including concurrent
    /// ones.
    /// </summary>
    private readonly LastMediaDateUpdater _lastMediaDateUpdater;

    /// <inheritdoc cref="DataServiceBase{TDto}"/>
    public MediaBaseDataService(IDbQueryProvider dbQueryProvider,
                                IDataRepository dataRepository,
                                INotificationSendingManager notificationSendingManager,
                                IFenterixEventAggregator? eventAggregator)
        : base(dataRepository)
    {
        // Only the query provider is asserted; the other dependencies are stored as passed.
        Assertion.NotNull(dbQueryProvider, nameof(dbQueryProvider));

        _dbQueryProvider = dbQueryProvider;
        _notificationSendingManager = notificationSendingManager;
        _eventAggregator = eventAggregator;
        _lastMediaDateUpdater = new LastMediaDateUpdater();
    }


    /// <inheritdoc cref="IMediaBaseDataService.AddDeletionTag"/>
    public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
    {
        // True marks the medium as deleted; RemoveDeletionTagAsync calls the same helper with
        // false.
        return UpdateDeletionTagAsync(mediumId, true, cancellationToken);
    }

    /// <inheritdoc cref="IMediaBaseDataService.AddDeletionTag"/>
    public void AddDeletionTag(int mediumId, string stationId, int userId) =>
        AsyncExtensions.CallSynchronous<int>(AddDeletionTagAsync, mediumId, CancellationToken.None);
    /// <inheritdoc cref="IMediaBaseDataService.AddDeletionTagForPatientMedia"/>
    public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken)
    {
        // Marks every medium whose PatientKey equals patientId, not just one record.
        return UpdateDeletionTagForPatientMediaAsync(patientId, true, cancellationToken);
    }

    /// <inheritdoc cref="IMediaBaseDataService.AddDeletionTagForPatientMedia"/>
    public void AddDeletionTagForPatientMedia(int patientId) =>
        AsyncExtensions.CallSynchronous<int>(AddDeletionTagForPatientMediaAsync, patientId, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.DoesMediumExist" />
    public async Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default)
    {
        // A null predicate is rejected before any query runs; GetGuidsAsync and GetIdsAsync apply
        // the same check.
        Assertion.NotNull(predicate, nameof(predicate));

        return await _dbQueryProvider.QueryAsync<MediaBaseDto, bool>(async queryable =>
        {
            var queryResult = queryable.Where(predicate);
            // Only the Key column is projected before AnyAsync, so the result is true as soon as
            // one row matches the predicate.
            return await queryResult.Select(medium => medium.Key).AnyAsync(cancellationToken);
        }, false).ConfigureAwait(false);
    }

    /// <inheritdoc cref="IMediaBaseDataService.DoesMediumExist" />
    public bool DoesMediumExist(QueryList predicate) =>
        AsyncExtensions.CallSynchronous<QueryList, bool>(DoesMediumExistAsync, predicate, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.GetGuids" />
    public async Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default)
    {
        Assertion.NotNull(predicate, nameof(predicate));

        return await _dbQueryProvider.QueryAsync<MediaBaseDto, List<Guid>>(async queryable =>
        {
            var queryResult = queryable.Where(predicate);
            // The result is materialised into a list inside the query callback, so callers get the
            // complete set of guids rather than a deferred query.
            return await queryResult.Select(medium => medium.Guid).ToListAsync(cancellationToken);
        }, false).ConfigureAwait(false);
    }

    /// <inheritdoc cref="IMediaBaseDataService.GetGuids" />
    public IEnumerable<Guid> GetGuids(QueryList predicate) =>
        AsyncExtensions.CallSynchronous<QueryList, IEnumerable<Guid>>(GetGuidsAsync, predicate, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.GetIds" />
    public async Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default)
    {
        Assertion.NotNull(predicate, nameof(predicate));

        return await _dbQueryProvider.QueryAsync<MediaBaseDto, List<int>>(async queryable =>
        {
            var queryResult = queryable.Where(predicate);
            return await queryResult.Select(medium => medium.Key).ToListAsync(cancellationToken);
        }, false).ConfigureAwait(false);
    }

    /// <inheritdoc cref="IMediaBaseDataService.GetIds" />
    public IEnumerable<int> GetIds(QueryList predicate) =>
        AsyncExtensions.CallSynchronous<QueryList, IEnumerable<int>>(GetIdsAsync, predicate, CancellationToken.None);

    /// <summary>Get total count of media matching (non-deleted) patient</summary>
    public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken)
    {
        // Builds a single-entry AND query that filters on the patient key alone.
        var query = new AndQueryList();

        query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientId, QueryOperator.Eq);

        return SearchCountAsync(query, false, cancellationToken);
    }

    /// <summary>Get total count of media matching (non-deleted) patient</summary>
    public int GetPatientMediaCount(int patientId) =>
        AsyncExtensions.CallSynchronous<int, int>(GetPatientMediaCountAsync, patientId, CancellationToken.None);

    /// <summary>Try to get order id by media guid</summary>
    public async Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default)
    {
        var query = new AndQueryList();
        // No operator is given here, unlike the other queries in this class, so the entry uses the
        // query list's default operator.
        query.AddQueryEntry(nameof(MediaBaseDto.Guid), mediumGuid);

        return await _dbQueryProvider.QueryAsync<MediaBaseDto, int?>(async queryable =>
        {
            var queryResult = queryable.Where(query);
            // The selector projects OrderId, so the result is that value from the first match, or
            // null when no medium has this guid.
            return await queryResult.FirstOrDefaultAsync(medium => medium.OrderId, cancellationToken);
        }, false).ConfigureAwait(false);
    }

    /// <summary>Try to get order id by media guid</summary>
    public int? TryGetOrderIdByGuid(Guid mediumGuid) =>
        AsyncExtensions.CallSynchronous<Guid, int?>(TryGetOrderIdByGuidAsync, mediumGuid, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.RemoveDeletionTag"/>
    public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken)
    {
        return UpdateDeletionTagAsync(mediumId, false, cancellationToken);
    }

    /// <inheritdoc cref="IMediaBaseDataService.RemoveDeletionTag"/>
    public void RemoveDeletionTag(int mediumId) =>
        AsyncExtensions.CallSynchronous<int>(RemoveDeletionTagAsync, mediumId, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.RemoveDeletionTagForPatientMedia"/>
    public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken)
    {
        return UpdateDeletionTagForPatientMediaAsync(patientId, false, cancellationToken);
    }

    /// <inheritdoc cref="IMediaBaseDataService.RemoveDeletionTagForPatientMedia"/>
    public void RemoveDeletionTagForPatientMedia(int patientId) =>
        AsyncExtensions.CallSynchronous<int>(RemoveDeletionTagForPatientMediaAsync, patientId, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.SearchMediaBaseDtos" />
    public async Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken)
    {
        // A negative page index or page size is rejected, while zero passes; the other callers in
        // this class pass 0 for both.
        InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "Invalid page index");

        InRange(pageSize >= 0, pageSize, nameof(pageSize), "Invalid page size");

        var result = await SearchAsync(queryList, pageSize, pageIndex, true, cancellationToken).ConfigureAwait(false);

        // The search result is copied into a new list so the declared IList can be returned.
        return result.ToList();
    }

    /// <inheritdoc cref="IMediaBaseDataService.SearchMediaBaseDtos" />
    public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex) =>
        AsyncExtensions.CallSynchronous<QueryList, int, int, IList<MediaBaseDto>>(SearchMediaBaseDtosAsync, queryList, pageSize, pageIndex, CancellationToken.None);

    /// <summary>Search for media by orderIds</summary>
    public async Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken)
    {
        var query = new AndQueryList();
        // Matches every medium whose OrderId appears in orderKeys, so several orders can be looked
        // up in one query.
        query.AddQueryEntry(nameof(MediaBaseDto.OrderId), orderKeys, QueryOperator.In);

        var result = await SearchAsync(query, 0, 0, true, cancellationToken).ConfigureAwait(false);
        return result.ToList();
    }

    /// <summary>Search for media by orderIds</summary>
    public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys) =>
        AsyncExtensions.CallSynchronous<IList<int>, IList<MediaBaseDto>>(SearchMediaByOrderIdsAsync, orderKeys, CancellationToken.None);

    /// <inheritdoc cref="IMediaBaseDataService.GetMediaBaseChildren"/>
    public IList<MediaBaseDto> GetMediaBaseChildren(Guid parentGuid)
    {
        var query = new AndQueryList();
        query.AddQueryEntry(nameof(MediaBaseDto.Parent), parentGuid, QueryOperator.Eq);
        // Only a blocking version exists, so the calling thread waits for the whole search to
        // finish.
        return SearchMediaBaseDtos(query, 0, 0);
    }

    /// <inheritdoc cref="IMediaBaseDataService.GetTreeElementsForMedia"/>
    public IReadOnlyCollection<MediaBaseDto> GetTreeElementsForMedia(Guid rootNode)
    {
        var query = new AndQueryList();
        query.AddQueryEntry(nameof(MediaBaseDto.RootNode), rootNode, QueryOperator.Eq);
        // The root itself is excluded, so for a root G with two descendants whose RootNode is G,
        // the result holds those two and not G.
        query.AddQueryEntry(nameof(MediaBaseDto.Guid), rootNode, QueryOperator.NotEq);
        return SearchMediaBaseDtos(query, 0, 0).ToList();
    }

    /// <summary>
    /// Set when a database access of this service ended in a deadlock; the media manager clears it when another
    /// patient is registered.
    /// </summary>
    public bool IsDeadlocked { get; set; }

    /// <inheritdoc cref="IMediaBaseDataService.ResetIsDeadlockedValue"/>
    public void ResetIsDeadlockedValue() => IsDeadlocked = false;

    /// <inheritdoc cref="DataServiceBase{TDto}"/>
    protected override async Task<MediaBaseDto> DoSaveAsync(MediaBaseDto item, Action<SaveContext<MediaBaseDto>>? before,
                                                                     Action<SaveContext<MediaBaseDto>>? after,
                                                                     CancellationToken cancellationToken)
    {
        Assertion.NotNull(item, nameof(item));

        // The insert-or-update decision is taken before the item is changed, so setting
        // MediaModified cannot affect it.
        var isToBeInserted = IsToBeInserted(item);
        // The modification time is stamped in UTC on both paths, before any before-callback sees
        // the item.
        item.MediaModified = DateTime.UtcNow;

        if (isToBeInserted)
        {
            // IsReimport is defaulted here, and the base save then performs the insert and runs
            // the callbacks.
            OnBeforeInsert(item);
            var insertedDto = await base.DoSaveAsync(item, before, after, cancellationToken).ConfigureAwait(false);

            // The inserted DTO's values are used for the last-media update; no change notification
            // is sent for an insert.
            await DoUpdateLastMediaDateAsync(insertedDto.PatientKey, insertedDto.Descriptor, insertedDto.FilePath, cancellationToken).ConfigureAwait(false);

            return insertedDto;
        }

        // The stored version is loaded before saving because it supplies the IsReimport fallback
        // and the old name for the notification.
        var oldDto = await DataRepository.LoadAsync<MediaBaseDto>(item.Key, cancellationToken).ConfigureAwait(false);

        // Assigned inside the transaction callback; it is read only after that callback has been
        // awaited.
        MediaBaseDto savedDto = null!;
        OnBeforeUpdate(oldDto, item);
        // The before-callback, the save and the after-callback run together inside one transaction
        // context.
        await DataRepository.InvokeInTransactionContextAsync(async () =>
        {
            before?.Invoke(new SaveContext<MediaBaseDto>(item, false));
            savedDto = await DataRepository.SaveAsync(item, cancellationToken).ConfigureAwait(false);
            // The after-callback receives the DTO returned by the repository, not the item that
            // was passed in.
            after?.Invoke(new SaveContext<MediaBaseDto>(savedDto, false));
        }, cancellationToken).ConfigureAwait(false);

        // Runs only after the transaction call has returned, so a failed save skips both the date
        // update and the notification.
        await DoUpdateLastMediaDateAsync(savedDto.PatientKey, savedDto.Descriptor, savedDto.FilePath, cancellationToken).ConfigureAwait(false);
        // Only the names are compared, so an update that changes other fields but keeps the name
        // sends no notification.
        await SendMediaChangedNotificationAsync(savedDto.Guid, savedDto.PatientKey, new NotificationEnums.MediaInfoDto(oldDto.Name), new NotificationEnums.MediaInfoDto(savedDto.Name), cancellationToken).ConfigureAwait(false);

        return savedDto;
    }

    /// <summary>Update dates for last media</summary>
    private async Task DoUpdateLastMediaDateAsync(int? patientKey,
        MediaBaseDescriptorDto mediaDescriptor,
        string? filePath,
        CancellationToken cancellationToken)
    {
        await _lastMediaDateUpdater.DoUpdateLastMediaDateAsync(
            patientKey,
            mediaDescriptor,
            filePath,
            _dbQueryProvider,
            _eventAggregator,
            cancellationToken
        ).ConfigureAwait(false);
    }

    /// <summary>Update dates for last media</summary>
    private void DoUpdateLastMediaDate(int? patientKey,
        MediaBaseDescriptorDto mediaDescriptor,
        string? filePath)
    {
        AsyncExtensions.CallSynchronous<int?, MediaBaseDescriptorDto, string?>(DoUpdateLastMediaDateAsync, patientKey, mediaDescriptor, filePath, CancellationToken.None);
    }

    /// <summary>Send a media changed notification</summary>
    private async Task SendMediaChangedNotificationAsync(Guid mediaGuid, int? patientKey, NotificationEnums.MediaInfoDto old, NotificationEnums.MediaInfoDto newDto, CancellationToken cancellationToken)
    {
        // When the old and new media info are equal, the method returns early without loading the
        // patient or publishing anything.
        if (old.Equals(newDto))
        {
            return;
        }

        Guid? patientGuid = null;
        // A medium without a patient key is reported with a null patient guid.
        if (patientKey.HasValue)
        {
            var patient = await DataRepository.LoadAsync<PatientCompactDto>(patientKey.Value, cancellationToken).ConfigureAwait(false);
            patientGuid = patient.Guid;
        }

        MediaChangedNotification mediaChangedNotification = new MediaChangedNotification(mediaGuid, patientGuid, old, newDto);
        // The patient guid goes into both the notification and the publish request.
        await _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(mediaChangedNotification, patientGuid), cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Send a media changed notification</summary>
    private void SendMediaChangedNotification(Guid mediaGuid, int? patientKey, NotificationEnums.MediaInfoDto old, NotificationEnums.MediaInfoDto newDto)
    {
        AsyncExtensions.CallSynchronous<Guid, int?, NotificationEnums.MediaInfoDto, NotificationEnums.MediaInfoDto>(SendMediaChangedNotificationAsync, mediaGuid, patientKey, old, newDto, CancellationToken.None);
    }

    /// <summary>Execute logic directly before an insert operation is performed</summary>
    private void OnBeforeInsert(MediaBaseDto newDto)
    {
        // On insert, a missing IsReimport becomes false, and an explicit true or false is kept.
        if (newDto.IsReimport is null)
        {
            newDto.IsReimport = false;
        }
    }

    /// <summary>Execute logic directly before an update operation is performed</summary>
    private void OnBeforeUpdate(MediaBaseDto oldDto, MediaBaseDto newDto)
    {
        // If the stored record has no value, the incoming value, null or not, is saved unchanged.
        if (oldDto.IsReimport is null)
        {
            return;
        }

        if (newDto.IsReimport is null)
        {
            // For example, stored true and incoming null saves true, while an incoming false stays
            // false.
            newDto.IsReimport = oldDto.IsReimport;
        }
    }

    /// <summary>Delete or undelete an existing medium.</summary>
    private async Task UpdateDeletionTagAsync(int mediumId, bool markForDeletion, CancellationToken cancellationToken)
    {
        AndQueryList query = new();
        query.AddQueryEntry(nameof(MediaBaseDto.Key), mediumId, QueryOperator.Eq);

        var results = await SearchAsync(query, 0, 0, true, cancellationToken).ConfigureAwait(false);
        // SingleOrDefault throws if the key matches more than one record; an unknown key matches
        // none and the method returns without saving.
        var dto = results.SingleOrDefault();
        if (dto is null)
        {
            return;
        }

        // The cancellation check comes before any field is changed, so a cancelled call leaves the
        // medium untouched.
        cancellationToken.ThrowIfCancellationRequested();

        // Marking stores the local time, unlike the UTC MediaModified; unmarking clears the date.
        dto.DeletionDate = markForDeletion ? DateTime.Now : null;
        dto.IsDeleted = markForDeletion;

        // Saving through the base SaveAsync keeps the write on the service's save pipeline rather
        // than writing through the repository directly.
        await SaveAsync(dto, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Delete or undelete an existing medium.</summary>
    private void UpdateDeletionTag(int mediumId, bool markForDeletion)
    {
        AsyncExtensions.CallSynchronous<int, bool>(UpdateDeletionTagAsync, mediumId, markForDeletion, CancellationToken.None);
    }
    
    /// <summary>Delete or undelete existing media for a given patient id.</summary>
    private async Task UpdateDeletionTagForPatientMediaAsync(int patientId, bool markForDeletion, CancellationToken cancellationToken)
    {
        AndQueryList query = new();
        query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientId, QueryOperator.Eq);

        var results = await SearchAsync(query, 0, 0, true, cancellationToken).ConfigureAwait(false);

        // The timestamp is taken once, so all of the patient's media marked in one call get the
        // same deletion date.
        DateTime? deletionDate = DateTime.Now;
        foreach (var dto in results)
        {
            dto.DeletionDate = markForDeletion ? deletionDate : null;
            dto.IsDeleted = markForDeletion;
            // Each medium is saved by a separate awaited call, so if one save throws, the loop
            // stops and the remaining media are left as they were.
            await SaveAsync(dto, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>Delete or undelete existing media for a given patient id.</summary>
    private void UpdateDeletionTagForPatientMedia(int patientId, bool markForDeletion)
    {
        // Blocks the calling thread until the async update has handled every medium of the
        // patient.
        AsyncExtensions.CallSynchronous<int, bool>(UpdateDeletionTagForPatientMediaAsync, patientId, markForDeletion, CancellationToken.None);
    }
}
