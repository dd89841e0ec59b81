using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.UserManagement.Contracts
{
    /// <summary>
    ///     Role Data Service Interface
    /// </summary>
    [ServiceContract(Namespace = "http://vendor.example/imaging/fenterix/services")]
    public interface IRoleDataService : IDataServiceBase<RoleDto>
    {
        /// <summary>
        /// The first role of that name, or null.
        /// </summary>
        [OperationContract]
        RoleDto GetUserRoleByName(string roleName);
    }
}
