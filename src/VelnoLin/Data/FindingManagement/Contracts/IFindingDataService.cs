using System.Collections.Generic;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.FindingManagement.Contracts
{
    /// <summary>
    /// Finding data service interface
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IFindingDataService : IDataServiceBase<FindingDto>
    {
        /// <summary>
        /// Getting all findings by patient id
        /// </summary>
        /// <param name="patientId">patient id</param>
        /// <param name="pageSize">page size</param>
        /// <param name="pageIndex">page index</param>
        /// <param name="includeDeleted">include deleted findings</param>
        [OperationContract]
        IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted = false);

        /// <summary>
        /// Getting all findings by media id
        /// </summary>
        /// <param name="mediaId">media id</param>
        /// <param name="pageSize">page size</param>
        /// <param name="pageIndex">page index</param>
        /// <param name="includeDeleted">include deleted findings</param>
        [OperationContract]
        IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex, bool includeDeleted = false);

        /// <summary>
        /// Checking existense of findings for media
        /// </summary>
        /// <param name="mediaId">media id</param>
        /// <param name="includeDeleted">include deleted findings</param>
        [OperationContract]
        bool HasAnyFindingsForMedia(int mediaId, bool includeDeleted = false);

        /// <summary>
        /// Getting finding count by media id
        /// </summary>
        /// <param name="mediaId">media id</param>
        /// <param name="includeDeleted">include deleted findings</param>
        [OperationContract]
        int GetFindingCountByMediaId(int mediaId, bool includeDeleted = false);
    }
}
