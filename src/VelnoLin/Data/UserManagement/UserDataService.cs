/*
 * Serves user records over WCF on top of the shared data service base, adding cached paging,
 * lookups by Guid, name and role, and save validation. Role lookups pass named placeholders to
 * stored query strings, while Guid and name lookups build an AND query list for the base search.
 * Paged results are cached under one key prefix, and OnSaved clears every key with that prefix.
 */
namespace VelnoLin.Data.UserManagement
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.ServiceModel;

	using VelnoLin.Data.Dto;
	using VelnoLin.Data.Management.Contracts;
	using VelnoLin.Data.Services.Base;
	using VelnoLin.Data.Services.Contracts.Base;
	using VelnoLin.Data.UserManagement.Contracts;
	using VelnoLin.Fundamentals.CachingBehavior;
	using VelnoLin.Infrastructure.Core.Assertions;
	using VelnoLin.Tools.Assertions;
	using VelnoLin.Tools.Extensions.Query;

	/// <summary>
	/// Single instance mode means one object serves all calls, so the class keeps no per-call
	/// state.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public sealed class UserDataService : DataServiceBase<UserDto>, IUserDataService
	{
		private const string USER_CACHING_KEY_FULL_LIST = "UserDto_FullList";

		public UserDataService(IDataRepository dataRepository)
			: base(dataRepository)
		{
		}

		public override List<UserDto> GetAll(int pageIndex, int pageSize)
		{
			// Each page gets its own key, e.g. page 2 of size 50 becomes UserDto_FullList2_50, and
			// all of them share the prefix that OnSaved clears.
			string key = USER_CACHING_KEY_FULL_LIST + pageIndex + "_" + pageSize;
			return CachingHelper.EnforceCacheItem(key, () => base.GetAll(pageIndex, pageSize), CachingDurations.Hour, false);
		}

		public override UserDto GetByGuid(Guid guid)
		{
			ArgumentAssert.NotEmptyGuid(guid, nameof(guid));
			var queryList = new AndQueryList();
			queryList.AddQueryEntry(nameof(UserDto.Guid), guid);
			// The true flag sits where GetUsersByName passes includeDeleted, so deleted users can
			// still be found by Guid.
			return base.Search(queryList, 0, 0, true).FirstOrDefault();
		}

		public IList<UserDto> GetUsersByRole(RoleDto roleDto)
		{
			Assertion.NotNull(roleDto, () => roleDto);

			IDictionary<string, object> placeholders = new Dictionary<string, object>();

			placeholders.Add("roleName", roleDto.RoleName);
			// Invariant culture keeps the key text the same under any server culture.
			placeholders.Add("roleKey", roleDto.Key.ToString(CultureInfo.InvariantCulture));

			return SearchDtoListWithNamedQueryString("GetUsersByRole", 0, 0, placeholders, false);
		}

		public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false)
		{
			var queryList = new AndQueryList();

			if (!string.IsNullOrEmpty(firstName))
			{
				queryList.AddQueryEntry(nameof(UserDto.FirstName), firstName);
			}

			if (!string.IsNullOrEmpty(lastName))
			{
				queryList.AddQueryEntry(nameof(UserDto.LastName), lastName);
			}

			// Blank names add no criteria, so passing both empty leaves the AND list without
			// entries.
			return base.Search(queryList, 0, 0, includeDeleted);
		}

		public IList<UserDto> GetUsersByRoleName(string roleName)
		{
			Assertion.NotNullOrEmpty(roleName, () => roleName);

			IDictionary<string, object> placeholders = new Dictionary<string, object>();

			placeholders.Add("roleName", roleName);

			return SearchDtoListWithNamedQueryString("GetUsersByRoleName", 0, 0, placeholders, false);
		}
		public IList<UserDto> GetActiveUsersByRoleName(string roleName)
		{
			Assertion.NotNullOrEmpty(roleName, () => roleName);
			
			IDictionary<string, object> placeholders = new Dictionary<string, object>();

			placeholders.Add("roleName", roleName);

			return SearchDtoListWithNamedQueryString("GetActiveUsersByRoleName", 0, 0, placeholders, false);
		}

		protected override void OnSaving(SaveContext<UserDto> saveContext)
		{
			// All three checks run before throwing, so the client gets every failing field name in
			// one typed WCF fault.
			ValidationResult result = new ValidationResult();
			if (string.IsNullOrWhiteSpace(saveContext.Dto.LastName))
			{
				result.Violations.Add(nameof(UserDto.LastName));
			}

			if (!saveContext.Dto.Roles.Any())
			{
				result.Violations.Add(nameof(UserDto.Roles));
			}

			if (saveContext.Dto.Guid == Guid.Empty)
			{
				result.Violations.Add(nameof(UserDto.Guid));
			}

			if (!result.Success)
			{
				throw new FaultException<ValidationResult>(result);
			}
		}

		protected override void OnSaved(SaveContext<UserDto> saveContext)
		{
			CachingHelper.ClearAllCacheItemsStartingWith(USER_CACHING_KEY_FULL_LIST);
		}
	}
}
