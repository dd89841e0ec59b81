using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.UserManagement.Contracts
{
    /// <summary>
    /// The user data service (UserDataService): the CRUD operations of the base, and the user lookups by name and role.
    /// </summary>
    [ServiceContract(Namespace = @"http://imaging-vendor.example/imaging/fenterix/services")]
    public interface IUserDataService : IDataServiceBase<UserDto>
    {
        [OperationContract]
        IList<UserDto> GetUsersByRole(RoleDto roleDto);

        /// <summary>
        /// A null or empty name adds no filter.
        /// </summary>
        [OperationContract]
        IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false);

        [OperationContract]
        IList<UserDto> GetUsersByRoleName(string roleName);

        [OperationContract]
        IList<UserDto> GetActiveUsersByRoleName(string roleName);
    }
}
