using System.Collections.Generic;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.UserManagement.Contracts
{
    /// <summary>
    ///     User Data Service Interface
    /// </summary>
    [ServiceContract(Namespace = "http://vendor.example/imaging/fenterix/services")]
    public interface IUserDataService : IDataServiceBase<UserDto>
    {
        /// <summary>
        /// The users linked to the role (named query GetUsersByRole).
        /// </summary>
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
