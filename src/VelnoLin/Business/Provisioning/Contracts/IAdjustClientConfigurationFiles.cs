/*
 * Read-only contract for the values a client configuration adjustment draws on: version, machine
 * name, both media shares, install location, a server name with its port numbers, and a message
 * broker endpoint.
 */
using System;
using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IAdjustClientConfigurationFiles
  {
    Version CurrentS4Version { get; }

    string ClientMachineName { get; }

    MediaShare MediaShare { get; }
    MediaShare SecureMediaShare { get; }

    string InstallLocation { get; }

    string SidexisServerName { get; }
    int SslPort { get; }
    int NonSslPort { get; }
    int AppServiceSslPort { get; }
    int SecuredDataServicesPort { get; }
    int HighSecuredAppServicesPort { get; }

    string RabbitMqServerName { get; }
    int RabbitMqServicePort  { get; }

    DateTime WizardStartTimeStamp { get; }
  }
}
