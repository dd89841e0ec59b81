using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Data.Services.Contracts.Base;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// WCF contract for media descriptors, which the validator uses for its existence checks.
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaBaseDescriptorDataService : IDataServiceBase<MediaBaseDescriptorDto>
    {
        /// <summary>
        /// Get media base descriptor dto based on its logical name.
        /// </summary>
        /// <param name="logicalName">logical name of descriptor</param>
        [OperationContract]
        MediaBaseDescriptorDto GetByLogicalName(string logicalName);

        /// <summary>
        /// QueryList is a concrete type so it can be serialized across the service boundary.
        /// </summary>
        [OperationContract]
        IList<MediaBaseDescriptorDto> SearchMediaBaseDescriptorDtos(QueryList queryList, int pageSize, int pageIndex);

        [OperationContract]
        bool IsLogicalNameInUse(string logicalName);
    }
}
