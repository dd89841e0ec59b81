using System;
using System.Collections.Generic;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Assertions;

namespace VelnoLin.Data.MediaManagement;

/// <summary>
/// MediaFrameDataService
/// </summary>
public sealed class MediaFrameDataService : DataServiceBase<MediaFrameDto>, IMediaFrameDataService
{
    /// <summary>
    /// CTOR
    /// </summary>
    /// <param name="dataRepository"></param>
    public MediaFrameDataService(IDataRepository dataRepository) : base(dataRepository)
    {
    }

    /// <summary>
    /// Get all media frames by workspace id paged
    /// </summary>
    /// <param name="workspaceId"></param>
    /// <param name="pageSize"></param>
    /// <param name="pageIndex"></param>
    /// <param name="includeDeleted"></param>
    /// <returns></returns>
    public IList<MediaFrameDto> GetAllMediaFramesByWorkspaceId(int workspaceId, int pageSize, int pageIndex, bool includeDeleted)
    {
        // Only positive workspace ids are accepted; zero or a negative id throws before any query
        // runs.
        ArgumentAssert.InRange(workspaceId > 0, workspaceId, nameof(workspaceId), nameof(workspaceId) + " <= 0");

        var searchList = new AndQueryList();
        searchList.AddQueryEntry(nameof(MediaFrameDto.MediaWorkspaceId), workspaceId);

        // The includeDeleted flag decides whether deleted frames come back; the shorter overloads
        // always pass false.
        return base.Search(searchList, pageSize, pageIndex, includeDeleted);
    }

    /// <summary>
    /// Get all media frames by workspace id paged
    /// </summary>
    /// <param name="workspaceId"></param>
    /// <param name="pageSize"></param>
    /// <param name="pageIndex"></param>
    /// <returns></returns>
    public IList<MediaFrameDto> GetAllMediaFramesByWorkspaceId(int workspaceId, int pageSize, int pageIndex)
    {
        return GetAllMediaFramesByWorkspaceId(workspaceId, pageSize, pageIndex, false);
    }

    /// <summary>
    /// Get all media frames by workspace id
    /// </summary>
    /// <param name="workspaceId"></param>
    /// <returns></returns>
    public IList<MediaFrameDto> GetAllMediaFramesByWorkspaceId(int workspaceId)
    {
        // A page size and index of 0 and 0 is used for all frames, the same value the delete below
        // uses to collect every frame.
        return GetAllMediaFramesByWorkspaceId(workspaceId, 0, 0, false);
    }

    /// <summary>
    /// Get media frames by media base guid paged
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="pageSize"></param>
    /// <param name="pageIndex"></param>
    /// <param name="includeDeleted"></param>
    /// <returns></returns>
    public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid guid, int pageSize, int pageIndex, bool includeDeleted)
    {
        var searchList = new AndQueryList();
        // Unlike the workspace lookup, this guid is not checked, so an empty guid is passed on to
        // the search unchanged.
        searchList.AddQueryEntry(nameof(MediaFrameDto.MediaBaseGuid), guid);

        return base.Search(searchList, pageSize, pageIndex, includeDeleted);
    }

    /// <summary>
    /// Get media frames by media base guid paged
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="pageSize"></param>
    /// <param name="pageIndex"></param>
    /// <returns></returns>
    public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid guid, int pageSize, int pageIndex)
    {
        return GetMediaFramesByMediaBaseGuid(guid, pageSize, pageIndex, false);
    }

    /// <summary>
    /// Get media frames by media base guid
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid guid)
    {
        return GetMediaFramesByMediaBaseGuid(guid, 0, 0, false);
    }

    /// <summary>
    /// Deletes all media frames by media base guid
    /// </summary>
    /// <param name="guid"></param>
    public void DeleteMediaFramesbyMediaBaseGuid(Guid guid)
    {
        // Deleted frames are included and no paging is used, so every frame of the media item is
        // collected, even ones already marked deleted.
        var items = GetMediaFramesByMediaBaseGuid(guid, 0, 0, true);
        foreach (var item in items)
        {
            // Every frame is deleted one at a time by key, so a guid with no frames does nothing.
            Delete(item.Key);
        }
    }
}
