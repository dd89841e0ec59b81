using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using System.ServiceModel;

namespace VelnoLin.Data.UserManagement.Contracts
{
    /// <summary>
    /// The role data service (RoleDataService): the CRUD operations of the base, and the lookup of a role by its name.
    /// </summary>
    [ServiceContract(Namespace = @"http://imaging-vendor.example/imaging/fenterix/services")]
    public interface IRoleDataService : IDataServiceBase<RoleDto>
    {
        /// <summary>
        /// The first role of that name, or null; an empty name is refused.
        /// </summary>
        [OperationContract]
        RoleDto GetUserRoleByName(string roleName);
    }
}
