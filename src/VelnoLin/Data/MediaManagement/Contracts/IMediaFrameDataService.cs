/*
 * Declares the media frame contract on top of IDataServiceBase for MediaFrameDto: frames are
 * fetched by workspace id or by the guid of their media base, and deleted by that guid.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaFrameDataService :  IDataServiceBase<MediaFrameDto>
    {
        /// <summary>
        /// Each query has three overloads, dropping first includeDeleted and then the paging
        /// arguments.
        /// </summary>
        IList<MediaFrameDto> GetAllMediaFramesByWorkspaceId(int workspaceId, int pageSize, int pageIndex, bool includeDeleted);

        IList<MediaFrameDto> GetAllMediaFramesByWorkspaceId(int workspaceId, int pageSize, int pageIndex);

        IList<MediaFrameDto> GetAllMediaFramesByWorkspaceId(int workspaceId);

        IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid guid, int pageSize, int pageIndex, bool includeDeleted);

        IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid guid, int pageSize, int pageIndex);

        IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid guid);

        void  DeleteMediaFramesbyMediaBaseGuid(Guid guid);
    }
}
