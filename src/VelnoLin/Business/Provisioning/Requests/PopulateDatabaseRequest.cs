/*
 * Bundles what a database population action needs: master and target database descriptors, the
 * target version and the supported versions, a script file, and instance and database names. The
 * constructor only stores its arguments and each property returns the stored reference unchanged.
 * Consumers read the request through IPopulateDatabase, which is also the view passed to the
 * shared log helper.
 */
#region using

using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class PopulateDatabaseRequest : IActionRequest, IPopulateDatabase
	{
		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IPopulateDatabase)this);

		#endregion

		#region construction

		readonly string database;
		readonly string fullyQualifiedInstanceName;
		readonly DatabaseDescriptor masterDatabaseDescriptor;
		readonly string scriptFilePath;
		readonly List<VersionDescriptor> supportedVersions;
		readonly DatabaseDescriptor targetDatabaseDescriptor;
		readonly VersionDescriptor targetVersion;

		/// <summary>
		/// The last three parameters are strings in the order script path, instance name, database,
		/// so the compiler cannot catch them being swapped.
		/// </summary>
		public PopulateDatabaseRequest(
			DatabaseDescriptor masterDatabaseDescriptor,
			DatabaseDescriptor targetDatabaseDescriptor,
			VersionDescriptor targetVersion,
			List<VersionDescriptor> supportedVersions,
			string scriptFilePath, 
			string fullyQualifiedInstanceName, 
			string database)
		{
			this.masterDatabaseDescriptor = masterDatabaseDescriptor;
			this.targetDatabaseDescriptor = targetDatabaseDescriptor;
			this.targetVersion = targetVersion;
			// The list is kept by reference, so entries the caller adds or removes later appear in
			// SupportedVersions.
			this.supportedVersions = supportedVersions;
			this.scriptFilePath = scriptFilePath;
			this.fullyQualifiedInstanceName = fullyQualifiedInstanceName;
			this.database = database;
		}

		#endregion

		#region attributes

		public string Database => this.database;
		public string FullyQualifiedInstanceName => this.fullyQualifiedInstanceName;
		public DatabaseDescriptor MasterDatabaseDescriptor => this.masterDatabaseDescriptor;
		public string ScriptFilePath => this.scriptFilePath;
		public List<VersionDescriptor> SupportedVersions => this.supportedVersions;
		public DatabaseDescriptor TargetDatabaseDescriptor => this.targetDatabaseDescriptor;
		public VersionDescriptor TargetVersion => this.targetVersion;

		#endregion
	}
}
