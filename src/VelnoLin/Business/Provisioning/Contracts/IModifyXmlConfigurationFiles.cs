/*
 * Exposes a mutable list of configuration file descriptors.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IModifyXmlConfigurationFiles
  {
    List<ConfigurationFileDescriptor> ConfigFileDescriptors { get; }
  }
}
