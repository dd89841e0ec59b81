using System;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.UserManagement
{
	/// <summary>
	/// Represents the Role data service
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public sealed class RoleDataService : DataServiceBase<RoleDto>, IRoleDataService, IDataServiceBase<RoleDto>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RoleDataService" /> class.
		/// </summary>
		/// <param name="dataRepository">The data repository.</param>
		public RoleDataService(IDataRepository dataRepository) : base(dataRepository)
		{
		}

		/// <summary>
		/// Gets a single role by name.
		/// </summary>
		/// <param name="roleName">Name of the role.</param>
		/// <returns>The first matching role, or null if none is found.</returns>
		public RoleDto GetUserRoleByName(string roleName)
		{
			// An empty or null name is rejected before any query is built, so a blank name never
			// reaches the repository.
			Assertion.NotNullOrEmpty(roleName, () => roleName);

			// The entries in this list are combined with AND.
			var aqlRole = new AndQueryList();

			aqlRole.AddQueryEntry(nameof(RoleDto.RoleName), roleName);

			// Only the first match is returned; if several roles share the name, which one comes
			// back depends on the order Search yields. The arguments 0, 0 and false are passed as
			// they stand.
			return Search(aqlRole, 0, 0, false).FirstOrDefault();
		}
	}
}
