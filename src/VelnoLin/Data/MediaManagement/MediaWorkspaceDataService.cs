using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// Creation, deletion, manipulation of <see cref="MediaWorkspaceDto"/> instances persisted by <see cref="IDataRepository"/>
    /// </summary>
    public sealed class MediaWorkspaceDataService : DataServiceBase<MediaWorkspaceDto>, IMediaWorkspaceDataService
    {
        /// <summary>
        /// All create, delete and update behaviour for MediaWorkspaceDto comes from DataServiceBase
        /// over the given repository.
        /// </summary>
        public MediaWorkspaceDataService(IDataRepository dataRepository) : base(dataRepository)
        {
        }
    }
}
