using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.MediaManagement;

/// <summary>
/// Media base descriptor data service
/// </summary>
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
public sealed class MediaBaseDescriptorDataService : DataServiceBase<MediaBaseDescriptorDto>, IMediaBaseDescriptorDataService
{
    private readonly INotificationSendingManager _notificationSendingManager;

    /// <summary>
    /// CTOR
    /// </summary>
    /// <param name="dataRepository"></param>
    /// <param name="notificationManager"></param>
    /// <param name="notificationSendingManager"></param>
    public MediaBaseDescriptorDataService(IDataRepository dataRepository, INotificationManager notificationManager,
        INotificationSendingManager notificationSendingManager) : base(dataRepository)
    {
        // The notification type is registered once here, before any save can publish it.
        notificationManager.RegisterNotificationType(typeof(MediaBaseDescriptorChangedNotification));
        _notificationSendingManager = notificationSendingManager;
    }

    /// <summary>
    /// Get a MediaDescriptor by logical name
    /// </summary>
    /// <param name="logicalName"></param>
    /// <returns></returns>
    public MediaBaseDescriptorDto GetByLogicalName(string logicalName)
    {
        Assertion.NotNullOrEmpty(logicalName, () => logicalName);

        // A page size of 1 at index 0 returns at most one row; because names are unique,
        // SingleOrDefault yields that descriptor or null when nothing matches.
        var searchList = new AndQueryList();
        // An exact match on the logical name, combined by AND with nothing else.
        searchList.AddQueryEntry(nameof(MediaBaseDescriptorDto.LogicalName), logicalName, QueryOperator.Eq);

        // logical name should be unique
        return SearchMediaBaseDescriptorDtos(searchList, 1, 0).SingleOrDefault();
    }

    /// <summary>
    /// Media base descriptor DTO search
    /// </summary>
    /// <param name="queryList"></param>
    /// <param name="pageSize"></param>
    /// <param name="pageIndex"></param>
    /// <returns></returns>
    public IList<MediaBaseDescriptorDto> SearchMediaBaseDescriptorDtos(QueryList queryList, int pageSize, int pageIndex)
    {
        // Deleted descriptors are always excluded from the search.
        return base.Search(queryList, pageSize, pageIndex, false);
    }

    /// <summary>
    /// Get MediaBaseDescriptorDto by guid
    /// </summary>
    /// <param name="guid">The guid of the DTO</param>
    /// <returns>Dto with specified guid</returns>
    /// <exception cref="FenterixNotSupportedException">
    /// MediaBaseDescriptors are logically named but do not have a guid.
    /// To get a MediaBaseDescriptors please use GetByLogicalName().
    /// </exception>
    public override MediaBaseDescriptorDto GetByGuid(Guid guid)
    {
        // Descriptors are looked up by logical name, so a lookup by guid always throws.
        throw new FenterixNotSupportedException();
    }

    /// <summary>
    /// Is logical name in use
    /// </summary>
    /// <param name="logicalName"></param>
    /// <returns></returns>
    public bool IsLogicalNameInUse(string logicalName)
    {
        var searchList = new AndQueryList();
        searchList.AddQueryEntry(nameof(MediaBaseDescriptorDto.LogicalName), logicalName);

        // Only descriptors that are not deleted count, so a deleted descriptor does not hold on to
        // its name.
        return base.Any(searchList, false);
    }

    /// <summary>
    /// OnSaving
    /// </summary>
    /// <param name="saveContext"></param>
    protected override void OnSaving(SaveContext<MediaBaseDescriptorDto> saveContext)
    {
        if (saveContext.IsNew)
        {
            // New descriptors are checked for insertion and the method returns, so the update
            // check below only ever runs for existing descriptors; a fault stops the save by
            // throwing.
            new MediaBaseDescriptorValidator(saveContext.Dto, this).EnsureInsertable().ThrowOnFault();
            return;
        }

        new MediaBaseDescriptorValidator(saveContext.Dto, this).EnsureUpdatable().ThrowOnFault();
    }

    /// <summary>
    /// OnSaved
    /// </summary>
    /// <param name="saveContext"></param>
    protected override async void OnSaved(SaveContext<MediaBaseDescriptorDto> saveContext)
    {
        var notification = new MediaBaseDescriptorChangedNotification(saveContext.Dto);

        // This method is async void, so the save does not wait for the publish, and a failure
        // while publishing is not reported back to the caller of the save.
        try
        {
            await _notificationSendingManager.PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification), default(System.Threading.CancellationToken))
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceError("Publishing MediaBaseDescriptorChangedNotification failed: {0}", ex);
        }
    }
}
