/*
 * Carries a source directory, a destination directory and a list of obsolete files for a viewer
 * setup deployment, and derives each directory's Tools subfolder on every read. Consumers and the
 * log helper both see it through IDeployViewerSetup.
 */
#region using

using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class DeployViewerSetupRequest : IActionRequest, IDeployViewerSetup
	{
		#region construction

		readonly string destDirectoryBase;
		readonly string sourceDirectory;
		readonly List<string> obsoleteFiles;

		public DeployViewerSetupRequest(string sourceDirectory, string destDirectoryBase, List<string> obsoleteFiles)
		{
			// The list is stored by reference, so changes the caller makes afterwards show up
			// through ObsoleteFiles.
			this.obsoleteFiles = obsoleteFiles;
			this.sourceDirectory = sourceDirectory;
			this.destDirectoryBase = destDirectoryBase;
		}

		#endregion

		#region attributes

		public string DestinationDirectory => destDirectoryBase;
		public string SourceDirectory => sourceDirectory;
		/// <summary>
		/// With SourceDirectory "C:\Setup" this yields "C:\Setup\Tools"; a null base directory
		/// makes Path.Combine throw ArgumentNullException.
		/// </summary>
		public string SourceTools => Path.Combine(SourceDirectory, "Tools");
		public string DestTools => Path.Combine(DestinationDirectory, "Tools");
		public List<string> ObsoleteFiles => obsoleteFiles;

		#endregion

		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IDeployViewerSetup)this);

		#endregion
	}
}
