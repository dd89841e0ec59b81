/*
 * Wraps a list of configuration file descriptors for an XML configuration modification action and
 * exposes it through IModifyXmlConfigurationFiles; ToLogMessageInternal hands that same view to
 * the shared log helper.
 */
#region using

using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class ModifyXmlConfigurationFilesRequest : IActionRequest, IModifyXmlConfigurationFiles
	{
		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IModifyXmlConfigurationFiles)this);

		#endregion

		#region construction
		
		readonly List<ConfigurationFileDescriptor> configFileDescriptors;

		public ModifyXmlConfigurationFilesRequest(List<ConfigurationFileDescriptor> configFileDescriptors)
		{
			// The caller's list is kept by reference and not copied, so a null list is stored as
			// is and later edits by the caller appear in ConfigFileDescriptors.
			this.configFileDescriptors = configFileDescriptors;
		}

		#endregion

		#region attributes

		public List<ConfigurationFileDescriptor> ConfigFileDescriptors => this.configFileDescriptors;
		
		#endregion
	}
}
