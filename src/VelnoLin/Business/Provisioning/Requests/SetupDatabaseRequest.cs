/*
 * Presents the ISetupDatabase contract, covering the master database descriptor, database name,
 * owner login, user adjustments and users to drop. Logging goes through the shared helper using
 * the ISetupDatabase view.
 */
#region using

using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class SetupDatabaseRequest : IActionRequest, ISetupDatabase
	{

		public SetupDatabaseRequest(DatabaseDescriptor databaseDescriptor, string dataBaseName, string databaseUser,
			bool isDefaultDbForLogin)
		{
		}

		#region Implementation of ISetupDatabase

		/// <summary>
		/// These are get-only auto-properties, so they can be set only from a constructor or
		/// initializer of this class.
		/// </summary>
		public DatabaseDescriptor MasterDatabaseDescriptor { get; }
		public string DatabaseName { get; }
		public string DatabaseOwnerLoginName { get; }
		/// <summary>
		/// IReadOnlyCollection gives consumers a count and enumeration but no way to add or remove
		/// entries.
		/// </summary>
		public IReadOnlyCollection<SetupDatabaseUserDescriptor> DatabaseUserAdjustmentDescriptors { get; }
		public IReadOnlyCollection<string> UserDropDescriptors { get; }

		#endregion

		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((ISetupDatabase)this);

		#endregion
	}
}
