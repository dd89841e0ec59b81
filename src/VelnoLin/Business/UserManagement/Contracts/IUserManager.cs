/*
 * Declares the user-management contract: a manager creates, looks up, edits, saves and deletes
 * users exposed as IUserModel, with Task-based variants beside several synchronous operations.
 * Editing goes through IUserEditModel: GetEditModel produces one from a model, CreateOrUpdate
 * turns one back into a model, and GetOrCreateFromImportInfo yields one from UserImportInfo.
 * Lookups work by Guid, integer key, name or role. IUserManagerInternal adds conversion between
 * RoleNames values and RoleDto.
 */
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement.Contracts
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUserManager
    {
        IUserModel CreateUserModel();
        Task<IUserModel> CreateUserModelAsync();

        IUserEditModel GetEditModel(IUserModel userModel);
        IUserModel CreateOrUpdate(IUserEditModel editModel);
        Task<IUserModel> CreateOrUpdateAsync(IUserEditModel editModel, CancellationToken cancellationToken = default);
        IUserEditModel GetOrCreateFromImportInfo(UserImportInfo import);

        IUserModel GetUserModel(System.Guid userModelGuid);
        Task<IUserModel> GetUserModelAsync(System.Guid guid, CancellationToken cancellationToken = default);

        IUserModel GetUserModel(int key);
        Task<IUserModel> GetUserModelAsync(int key, CancellationToken cancellationToken = default);

        IList<IUserModel> GetUserModelsByName(string firstName, string lastName);
        IList<IUserModel> GetActiveUserModelsByRoleName(RoleNames roleName);
        Task<IList<IUserModel>> GetActiveUserModelsByRoleNameAsync(RoleNames roleName);
        Task<IUserModel> FetchAdministratorUserAsync(CancellationToken cancellationToken = default);
        IList<IUserModel> GetAllUsers();

        void Delete(IUserModel userModel);
        void Save(IUserModel userModel);

        IUserModel InsertExternalDoctor(string firstName, string lastName);
        IList<IUserModel> GetAllVisibleUsers();
        Task<IEnumerable<IUserModel>> GetAttendingDoctorsAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Extends the public contract with two-way mapping between the RoleNames enum and its RoleDto
    /// form.
    /// </summary>
    public interface IUserManagerInternal : IUserManager
    {
        RoleDto EnumToDto(RoleNames roleNames);
        RoleNames DtoToEnum(RoleDto roleDto);
    }

    /// <summary>
    /// User model exposing its UserDto; Key, IsTransient, FullName and UserDto are read-only, while
    /// the other properties, including Guid and Password, are settable.
    /// </summary>
    public interface IUserModel
    {
        UserDto UserDto { get; }
        int Key { get; }
        bool IsTransient { get; }
        System.Guid Guid { get; set; }
        bool IsActive { get; set; }
        string Degree { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string FullName { get; }
        IEnumerable<RoleNames> Roles { get; set; }
        string Password { get; set; }
        bool IsVisible { get; set; }
    }
}
