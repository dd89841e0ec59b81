/*
 * Serves users and roles to the business layer as models, reading from the user and role data
 * services through a shared caching helper. Roles are cached under one key once loaded. Users are
 * cached under another key whose entry is either absent, a loaded array, or a shared empty array
 * used as a "disabled" marker. The user cache is enabled only while the notifications connection
 * is up, and user-list change events clear it so the next read reloads. All cache access and saves
 * are serialized on one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement
{
    /// <inheritdoc/>
    public class UserManager : IUserManagerInternal
    {
        private const string ROLES_CACHING_KEY = "USERMANAGER_ROLES";
        private const string USERS_CACHING_KEY = "USERMANAGER_USERS";

        /// <summary>
        /// Marker that switches the user cache off; it is compared with == on arrays, so only this
        /// exact instance counts, never an ordinary empty result.
        /// </summary>
        private static readonly UserDto[] DISABLED_USER_CACHE = new UserDto[0];
        private readonly object _lock = new object();
        private readonly IFenterixContainer _container;
        private readonly IRoleDataService _roleDataService;
        private readonly IUserDataService _userDataService;

        private ICachingHelper<Array> _cachingHelper;

        private WeakEventSubscriptionManager _eventSubscriptions;

        /// <summary>
        /// Constructs a new <see cref="UserManager"/>.
        /// </summary>
        public UserManager(
            IFenterixContainer container,
            IUserDataService userDataService,
            IRoleDataService roleDataService,
            IFenterixEventAggregator eventAggregator,
            ICachingHelper<Array> cachingHelper,
            VelnoLin.Services.Notifications.Contract.INotificationManager notificationManager)
        {
            _container = container;
            _roleDataService = roleDataService;
            _userDataService = userDataService;
            _cachingHelper = cachingHelper;
            _eventSubscriptions = new WeakEventSubscriptionManager(this, eventAggregator);

            // Starts with the user cache disabled, so reads go to the data service until
            // InitializeAsync learns the connection state.
            ClearUserCache(false);
            // Not awaited, so the constructor returns before the subscriptions exist and before
            // the cache can be enabled.
            InitializeAsync(notificationManager);
        }

        private async void InitializeAsync(VelnoLin.Services.Notifications.Contract.INotificationManager notificationManager)
        {
            await _eventSubscriptions.SubscribeAsync<UserListChangedEvent, UserListChangedEventArgs>(OnUserListChanged, default, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<VelnoLin.Business.Model.Contracts.Events.ConnectionStateChangedEvent, VelnoLin.Business.Model.Contracts.Events.ConnectionStateChangedEventArgument>(OnNotificationSystemConnectionChanged, default, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);
            // Enables the cache only if notifications are already connected when subscribing
            // finishes; later changes arrive through OnNotificationSystemConnectionChanged.
            ClearUserCache(notificationManager.ConnectionState == VelnoLin.Services.Notifications.Contract.ConnectionState.Connected);
        }

        /// <inheritdoc/>
        public RoleDto Doctor => EnumToDto(RoleNames.Doctor);

        /// <inheritdoc/>
        public RoleDto RadiologyTech => EnumToDto(RoleNames.RadiologyTech);

        /// <inheritdoc/>
        public RoleDto DentalAssistant => EnumToDto(RoleNames.DentalAssistant);

        /// <inheritdoc/>
        public RoleDto EnumToDto(RoleNames roleNames)
        {
            // Looks the role up by the enum's name among the cached roles; the result is null if
            // the store has no role with that name.
            return GetUserRoleByName(roleNames.ToString());
        }

        /// <inheritdoc/>
        public RoleNames DtoToEnum(RoleDto roleDto)
        {
            var name = roleDto.RoleName;
            if (name == "Doctor")
            {
                return RoleNames.Doctor;
            }
            else if (name == "DentalAssistant")
            {
                return RoleNames.DentalAssistant;
            }
            else if (name == "RadiologyTech")
            {
                return RoleNames.RadiologyTech;
            }
            else if (name == "Administrator")
            {
                return RoleNames.Administrator;
            }
            else
            {
                // Any role name not matched above, including an unknown one, maps to
                // DentalAssistant.
                return RoleNames.DentalAssistant;
            }
        }

        /// <inheritdoc/>
        public IUserModel CreateUserModel()
        {
            // Starts with an empty role list and a fresh Guid; Key is left unset, so Delete skips
            // the data service for it and ToEditModel leaves its Key null.
            var dto = new UserDto
            {
                FirstName = string.Empty,
                LastName = string.Empty,
                Degree = string.Empty,
                Roles = new List<RoleNames>().Select(EnumToDto).ToList(),
                IsVisible = true,
                Guid = Guid.NewGuid()
            };

            return ToModel(dto);
        }

        /// <inheritdoc/>
        public async Task<IUserModel> CreateUserModelAsync()
        {
            // Builds the same default DTO as CreateUserModel, but on a thread-pool thread.
            var dto = await Task.Run(GetDefaultUserDto).ConfigureAwait(false);
            return ToModel(dto);
        }

        /// <inheritdoc/>
        public IList<IUserModel> GetAllUsers() => ToModels(GetAllUsersCached(true));

        /// <summary>
        /// Retrieves all users that are marked as visisble.
        /// </summary>
        public IList<IUserModel> GetAllVisibleUsers()
            => ToModels(GetAllUsersCached(true).Where(userDto => userDto.IsVisible));

        /// <inheritdoc/>
        public IUserModel GetUserModel(Guid guid)
        {
            // Passes false so a missing or disabled cache returns null instead of loading every
            // user; the lookup then falls back to one data-service call.
            var cache = GetAllUsersCached(false);
            // SingleOrDefault throws if two cached users share the Guid.
            var dto = cache?.SingleOrDefault(userDto => userDto.Guid == guid);
            if (dto is null)
            {
                dto = _userDataService.GetByGuid(guid);
            }
            
            return ToModel(dto);
        }

        /// <inheritdoc/>
        public IUserModel GetUserModel(int key)
        {
            var cache = GetAllUsersCached(false);
            var dto = cache?.SingleOrDefault(userDto => userDto.Key == key);
            if (dto is null)
            {
                dto = _userDataService.GetByKey(key);
            }

            return ToModel(dto);
        }

        /// <inheritdoc/>
        public Task<IUserModel> GetUserModelAsync(int key, CancellationToken cancellationToken = default) => Task.Run(() => GetUserModel(key), cancellationToken).WaitAsync(cancellationToken: cancellationToken);
        
        /// <inheritdoc/>
        public Task<IUserModel> GetUserModelAsync(Guid guid, CancellationToken cancellationToken = default) => Task.Run(() => GetUserModel(guid), cancellationToken).WaitAsync(cancellationToken: cancellationToken);

        /// <inheritdoc/>
        public IList<IUserModel> GetUserModelsByRoleName(RoleNames roleName) => ToModels(GetAllUsersCached(true).Where(userDto => userDto.Roles.Any(roleDto => roleDto.RoleName == roleName.ToString())));

        /// <inheritdoc/>
        public IList<IUserModel> GetActiveUserModelsByRoleName(RoleNames roleName) => ToModels(GetAllUsersCached(true).Where(userDto => userDto.IsActive && userDto.Roles.Any(roleDto => roleDto.RoleName == roleName.ToString())));

        /// <inheritdoc/>
        public Task<IList<IUserModel>> GetActiveUserModelsByRoleNameAsync(RoleNames roleName)
            => Task.Run(() => GetActiveUserModelsByRoleName(roleName));

        /// <inheritdoc/>
        public async Task<IUserModel> FetchAdministratorUserAsync(CancellationToken cancellationToken = default)
        {
            UserDto dto = default;
            // Goes straight to the data service, bypassing the user cache, and takes the first
            // administrator returned.
            var users = await Task.Run(() => _userDataService.GetUsersByRoleName(RoleNames.Administrator.ToString()), cancellationToken).ConfigureAwait(false);
            dto = users?.FirstOrDefault();

            return dto is null ? null : ToModel(dto);
        }

        /// <inheritdoc/>
        public IList<IUserModel> GetUserModelsByName(string firstName, string lastName)
        {
            // Either name may be empty alone; one empty name is then matched exactly, so ("Ann",
            // null) finds only users whose LastName is null.
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
            {
                throw new ArgumentException($"{nameof(GetUserModelsByName)}: {nameof(firstName)} and {nameof(lastName)} must not be empty.");
            }

            IList<UserDto> cache = GetAllUsersCached(false);
            // Without a usable cache the data service is queried, and its results still pass the
            // exact-match filter below.
            return ToModels((cache ?? _userDataService.GetUsersByName(firstName, lastName, false))
                .Where(userDto => userDto.FirstName == firstName && userDto.LastName == lastName));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<IUserModel>> GetAttendingDoctorsAsync(System.Threading.CancellationToken cancellationToken)
        {
            return await GetActiveUserModelsByRoleNameAsync(RoleNames.Doctor).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public void Delete(IUserModel userModel)
        {
            lock (_lock)
            {
                int key = userModel.Key;

                // A key of zero or less means the user was never stored, so only the cache is
                // cleared.
                if (key > 0)
                {
                    _userDataService.Delete(key);
                }

                // Keeps the current cache mode: an enabled cache is emptied for reload, a disabled
                // one stays disabled.
                ClearUserCache();
            }
        }

        /// <inheritdoc/>
        public void Save(IUserModel userModel)
        {
            lock (_lock)
            {
                // Throws InvalidCastException for any IUserModel that is not a UserModel.
                var model = (UserModel)userModel;
                var userDto = model.UserDto;

                // The model takes the DTO returned by the save, so values set while storing, such
                // as the key, are visible to the caller.
                model.UserDto = _userDataService.Save(userDto);

                ClearUserCache();
            }
        }

        /// <inheritdoc/>
        public IUserModel InsertExternalDoctor(string firstName, string lastName)
        {
            var dto = new UserDto
            {
                FirstName = firstName,
                LastName = lastName
            };

            // External doctors are stored inactive but visible, with only the Doctor role.
            dto.Roles = new RoleDto[] { EnumToDto(RoleNames.Doctor) };
            dto.IsActive = false;
            dto.IsVisible = true;
            dto.Guid = Guid.NewGuid();
            
            var model = ToModel(dto);
            Save(model);

            return model;
        }

        /// <inheritdoc/>
        public IUserEditModel GetEditModel(IUserModel userModel)
        {
            if (userModel is null)
            {
                // A null model gives an empty edit model with no Key, which CreateOrUpdate treats
                // as a new user.
                return new UserEditModel();
            }
            else
            {
                return ToEditModel(userModel.UserDto);
            }
        }

        /// <inheritdoc/>
        public IUserEditModel GetOrCreateFromImportInfo(UserImportInfo importInfo)
        {
            IUserEditModel result;
            // Uses the first user whose names match exactly; GetUserModelsByName throws if both
            // names are empty.
            var singleUserModel = GetUserModelsByName(importInfo.FirstName, importInfo.LastName).FirstOrDefault();
            if (singleUserModel is null)
            {
                // Create a new one...
                var dto = new UserDto();
                dto.Guid = Guid.NewGuid();
                result = ToEditModel(dto);
            }
            else
            {
                // An existing match is returned as stored; the import values below apply only to a
                // new user.
                return ToEditModel(singleUserModel.UserDto);
            }

            // These change on import...
            result.FirstName.Set(importInfo.FirstName);
            result.LastName.Set(importInfo.LastName);

            // Update this...
            result.Degree.Set(importInfo.Degree);

            // Reset these...
            result.Roles.Set(new RoleNames[1]);
            result.IsActive.Set(false);
            result.IsVisible.Set(true);

            return result;
        }

        /// <inheritdoc/>
        public IUserModel CreateOrUpdate(IUserEditModel editModel)
        {
            // An existing user with no edits is returned as is, through the cache when possible,
            // without a save.
            if (editModel.Key.HasValue && !editModel.IsModelChanged)
            {
                return GetUserModel((int)editModel.Key);
            }

            // An existing user is re-read from the data service rather than the cache, so fields
            // left unchanged in the edit model keep their stored values.
            var dto = editModel.Key is null
                          ? new UserDto { Guid = Guid.NewGuid() }
                          : _userDataService.GetByKey((int)editModel.Key);

            editModel.FirstName.ApplyWhenChanged(value => dto.FirstName = value);
            editModel.LastName.ApplyWhenChanged(value => dto.LastName = value);
            editModel.Degree.ApplyWhenChanged(value => dto.Degree = value);

            // Role names become role DTOs through the cached role list; a name with no stored role
            // becomes a null entry.
            editModel.Roles.ApplyWhenChanged(value => dto.Roles = value.Select(EnumToDto).ToArray());

            editModel.IsVisible.ApplyWhenChanged(value => dto.IsVisible = value);
            editModel.IsActive.ApplyWhenChanged(value => dto.IsActive = value);

            // Return the latest version.
            dto = _userDataService.Save(dto);

            return ToModel(dto);
        }

        /// <inheritdoc/>
        public Task<IUserModel> CreateOrUpdateAsync(IUserEditModel editModel, CancellationToken cancellationToken)
        {
            return Task.Run(() => CreateOrUpdate(editModel), cancellationToken).WaitAsync(cancellationToken: cancellationToken);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            _eventSubscriptions?.Dispose();
        }

        /// <summary>
        /// Turns a DTO into an edit model whose fields start at the DTO's values; CreateOrUpdate
        /// later copies back only the fields reported as changed.
        /// </summary>
        private IUserEditModel ToEditModel(UserDto dto)
        {
            var result = new UserEditModel();
            // Key 0 marks an unsaved DTO, so the edit model's Key stays null and CreateOrUpdate
            // will create rather than load.
            if (dto.Key != 0)
            {
                result.Key = dto.Key;
            }

            result.Guid = dto.Guid;

            result.FirstName.SetDefault(dto.FirstName);
            result.LastName.SetDefault(dto.LastName);
            result.Degree.SetDefault(dto.Degree);
            result.Roles.SetDefault(dto.Roles.Select(DtoToEnum).ToArray());
            result.IsVisible.SetDefault(dto.IsVisible);
            result.IsActive.SetDefault(dto.IsActive);

            return result;
        }

        private UserDto GetDefaultUserDto()
        {
            return new UserDto
            {
                FirstName = string.Empty,
                LastName = string.Empty,
                Degree = string.Empty,
                Roles = new List<RoleNames>().Select(EnumToDto).ToList(),
                IsVisible = true,
                Guid = Guid.NewGuid()
            };
        }
        /// <summary>
        /// Each call resolves a fresh model from the container and casts it to UserModel before
        /// attaching the DTO.
        /// </summary>
        private IUserModel ToModel(UserDto user)
        {
            if (user is null)
            {
                return null;
            }
            else
            {
                var result = (UserModel)_container.Resolve<IUserModel>();
                result.UserDto = user;
                return result;
            }
        }

        /// <summary>
        /// Null DTOs in the input become null entries in the list.
        /// </summary>
        private IList<IUserModel> ToModels(IEnumerable<UserDto> users) => users.Select(ToModel).ToList();

        private RoleDto GetUserRoleByName(string name) => GetAllRolesCached().FirstOrDefault(role => role.RoleName == name);

        /// <summary>
        /// Role DTOs are loaded once and served from the cache afterwards; nothing in this class
        /// clears the roles entry.
        /// </summary>
        private RoleDto[] GetAllRolesCached()
        {
            lock (_lock)
            {
                var roleCacheResult = _cachingHelper.GetCacheItem<RoleDto[]>(ROLES_CACHING_KEY);
                RoleDto[] roles;
                if (!roleCacheResult.ContainsData)
                {
                    roles = _roleDataService.GetAll().ToArray();
                    _cachingHelper.SetCacheItem<RoleDto[]>(ROLES_CACHING_KEY, roles);
                }
                else
                {
                    roles = roleCacheResult.ResultValue;
                }

                return roles;
            }
        }

        /// <summary>
        /// With ensureData true a missing or disabled cache is loaded from the data service, but
        /// the result is stored only when the cache is not disabled. With ensureData false the
        /// cached array is returned only when enabled and filled, otherwise null, and callers then
        /// query the data service themselves.
        /// </summary>
        private UserDto[] GetAllUsersCached(bool ensureData)
        {
            lock (_lock)
            {
                UserDto[] users = null;
                var userCacheResult = _cachingHelper.GetCacheItem<UserDto[]>(USERS_CACHING_KEY);
                if (ensureData
                    && (!userCacheResult.ContainsData || userCacheResult.ResultValue == DISABLED_USER_CACHE))
                {
                    users = _userDataService.GetAll().ToArray();
                    // When disabled, the marker is left in place so the cache stays off and every
                    // ensureData read hits the data service.
                    if (userCacheResult.ResultValue != DISABLED_USER_CACHE)
                    {
                        _cachingHelper.SetCacheItem<UserDto[]>(USERS_CACHING_KEY, users);
                    }
                }
                else if (userCacheResult.ContainsData && userCacheResult.ResultValue != DISABLED_USER_CACHE)
                {
                    users = userCacheResult.ResultValue;
                }

                return users;
            }
        }

        /// <summary>
        /// A null argument keeps the current mode: any entry other than the disabled marker counts as
        /// enabled, no entry included. True drops the entry so the next
        /// ensureData read reloads it; false stores the disabled marker.
        /// </summary>
        private void ClearUserCache(bool? enable = default)
        {
            lock (_lock)
            {
                if (!enable.HasValue)
                {
                    // An absent entry is not the marker, so a cache that is merely empty counts as
                    // enabled.
                    enable = _cachingHelper.GetCacheItem<UserDto[]>(USERS_CACHING_KEY).ResultValue != DISABLED_USER_CACHE;
                }

                if (enable == true)
                {
                    _cachingHelper.ClearCacheItem(USERS_CACHING_KEY);
                }
                else
                {
                    _cachingHelper.SetCacheItem<UserDto[]>(USERS_CACHING_KEY, DISABLED_USER_CACHE);
                }
            }
        }

        private void OnUserListChanged(UserListChangedEventArgs eventArgs)
        {
            // Another change to the user list makes the cached array stale; clearing keeps the
            // current mode, so a disabled cache stays disabled.
            ClearUserCache();
        }

        private void OnNotificationSystemConnectionChanged(Model.Contracts.Events.ConnectionStateChangedEventArgument args)
        {
            // Only the notifications connection decides the cache mode; events for other
            // connection types are ignored.
            if (args.ConnectionType != Business.Model.Contracts.Events.ConnectionType.Notifications)
            {
                return;
            }

            // Connecting enables the cache by dropping the entry, so the next full read reloads
            // it; any other state stores the disabled marker.
            ClearUserCache(args.ConnectionState == Business.Model.Contracts.Events.ConnectionState.Connected);
        }
    }
}
