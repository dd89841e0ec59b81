/*
 * Prepares the inputs for a configuration migration tool, building the tool's path from the
 * install location and normalizing the new and old paths by removing trailing backslashes. It also
 * carries database credentials, a master station and a master data path. All values are fixed at
 * construction and read through IXgServerConfigurationMigration.
 */
#region using

using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class XgServerConfigurationMigrationRequest : IActionRequest, IXgServerConfigurationMigration
	{
		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IXgServerConfigurationMigration)this);

		#endregion

		#region construction

		readonly string migrationTool;
		readonly string newSidexisPath;
		readonly string oldSidexisPath;
		readonly string xgDatabaseUser;
		readonly string xgDatabasePassword;
		readonly string masterStation;
		readonly string masterDataPath;

		public XgServerConfigurationMigrationRequest(
				string installLocation, string newSidexisPath, string oldSidexisPath,
				string xgDatabaseUser, string xgDatabasePassword,
				string masterDataPath,
				string masterStation)
		{
			// With installLocation "C:\Program Files\App" the tool path becomes "C:\Program
			// Files\App\ConfigMigration.exe".
			this.migrationTool = Path.Combine(installLocation, "ConfigMigration.exe");
			// TrimEnd strips every trailing backslash, so "D:\Viewer\\" and "D:\Viewer" both
			// become "D:\Viewer"; a null path throws NullReferenceException here.
			this.newSidexisPath = newSidexisPath.TrimEnd('\\');
			this.oldSidexisPath = oldSidexisPath.TrimEnd('\\');
			this.xgDatabaseUser = xgDatabaseUser;
			this.xgDatabasePassword = xgDatabasePassword;
			this.masterDataPath = masterDataPath;
			this.masterStation = masterStation;
		}

		#endregion

		#region attributes

		public string MigrationTool => this.migrationTool;
		public string NewSidexisPath => this.newSidexisPath;
		public string OldSidexisPath => this.oldSidexisPath;
		public string XgDatabaseUser => this.xgDatabaseUser;
		public string XgDatabasePassword => this.xgDatabasePassword;
		public string MasterStation => this.masterStation;
		public string MasterDataPath => this.masterDataPath;

		#endregion

	}
}
