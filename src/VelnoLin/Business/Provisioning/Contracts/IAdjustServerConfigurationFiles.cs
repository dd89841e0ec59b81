/*
 * Server-side counterpart of the client adjustment contract: the same version, share, port and
 * broker values, plus database port, SQL server name, two connection strings and impersonation
 * credentials, all read-only.
 */
using System;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IAdjustServerConfigurationFiles
  {
    string InstallLocation { get; }

    MediaShare MediaShare { get; }

    Version CurrentS4Version { get; }
    DateTime WizardStartTimeStamp { get; }

    int DatabasePort { get; }

    int SslPort { get; }
    int AppServiceSslPort { get; }
    int NonSslPort { get; }
    int SecuredDataServicesPort { get; }

    string RabbitMqServerName { get; }
    int RabbitMqServicePort { get; }

    int HighSecuredAppServicesPort { get; }

    MediaShare SecureMediaShare { get; }

    string SidexisServerName { get; }

    string SqlServerName { get; }

    /// <summary>
    /// Two connection strings are kept apart, one plain and one labelled for administrative access.
    /// </summary>
    string SqlConnectionString { get; }
    string SqlAdminConnectionString { get; }

    UserCredentials ImpersonationUserCredentials { get; }
  }
}
