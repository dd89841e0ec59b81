using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// The media workspace data service: the CRUD operations of the base on media workspaces.
    /// </summary>
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaWorkspaceDataService : IDataServiceBase<MediaWorkspaceDto>
    {
    }
}
