using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Credentials;

namespace VelnoLin.Business.Provisioning.Requests;

/// <summary>
/// Represents a business model used by job actions, which are feeding the request to an
/// implementation of <see cref="T:VelnoLin.Services.ProvisioningService.Contracts.IAdjustServerConfigurationFilesService" />.
/// </summary>
/// <remarks>Changes to the request may affect the execution of server provisioning activities.</remarks>
[Obsolete("Belongs to legacy server provisioning wizard.")]
public class AdjustServerConfigurationFilesRequest : IActionRequest, IAdjustServerConfigurationFiles
{
    /// <summary>Gets the port number for SQL server.</summary>
    private readonly int databasePort;
    /// <summary>Gets the SSL port of SSL/ HIPPA.</summary>
    private readonly int sslPort;
    /// <summary>
    /// Gets the SSL port of every client application services.
    /// </summary>
    private readonly int appServiceSslPort;
    /// <summary>Gets the non SSL port for AMS services.</summary>
    private readonly int nonSslPort;
    /// <summary>
    /// Gets the non ssl port for browser based client services.
    /// </summary>
    private readonly int securedDataServicesPort;
    /// <summary>Gets the rabbit MQ server name.</summary>
    private readonly string rabbitMqServerName;
    /// <summary>Gets the rabbit MQ service port.</summary>
    private readonly int rabbitMqServicePort;
    /// <summary>
    /// Gets the secured thin client application services port.
    /// </summary>
    private readonly int highSecuredAppServicesPort;
    /// <summary>Gets the location of server parts installed.</summary>
    private readonly string installLocation;
    /// <summary>
    /// Gets the media share to be used as the deployment operations folder.
    ///
    /// (Also known as installation folder; needs to be available from machines,
    ///  which are touched during an installation process)
    ///
    /// It will be the job of the utility to select the "proper" media share for each server.
    /// </summary>
    private readonly MediaShare mediaShare;
    /// <summary>Gets the name of the sidexis server.</summary>
    private readonly string sidexisServerName;
    /// <summary>Gets the name of the SQL server.</summary>
    private readonly string sqlServerName;
    /// <summary>Gets the SQL connection string.</summary>
    private readonly string sqlConnectionString;
    /// <summary>Gets the SQL administrator connection string.</summary>
    private readonly string sqlAdminConnectionString;
    /// <summary>Gets the Current S4 version</summary>
    private readonly Version currentS4Version;
    /// <summary>Gets the wizard start time</summary>
    private readonly DateTime wizardStartTimeStamp;
    /// <summary>Gets the impersonation user credentials</summary>
    private readonly UserCredentials impersonationUserCredentials;
    /// <summary>
    /// Gets the media share to serve configuration files.
    /// </summary>
    private readonly MediaShare secureMediaShare;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:VelnoLin.Business.Provisioning.Requests.AdjustServerConfigurationFilesRequest" /> class.
    /// </summary>
    /// <param name="installLocation">Gets the location of server parts installed.</param>
    /// <param name="mediaShare">Gets the installation media share.</param>
    /// <param name="currentS4Version">Gets the S4 version to which we are currently updating.</param>
    /// <param name="wizardStartTimeStamp">Gets the wizard initiation time.</param>
    /// <param name="databasePort">Gets the port number for SQL server.</param>
    /// <param name="sslPort">Gets the SSL port of SSL/ HIPPA.</param>
    /// <param name="appServiceSslPort">Gets the SSL port of every client application services.</param>
    /// <param name="nonSslPort">Gets the non SSL port for AMS services.</param>
    /// <param name="securedDataServicesPort">Gets the non ssl port for browser based client services.</param>
    /// <param name="rabbitMqServerName">Gets the rabbit MQ server name.</param>
    /// <param name="rabbitMqServicePort">Gets the rabbit MQ service port.</param>
    /// <param name="highSecuredAppServicesPort">Gets the secured thin client application services port.</param>
    /// <param name="secureMediaShare">Gets the media share to serve configuration files.</param>
    public AdjustServerConfigurationFilesRequest(
      string installLocation,
      MediaShare mediaShare,
      Version currentS4Version,
      DateTime wizardStartTimeStamp,
      int databasePort,
      int sslPort,
      int appServiceSslPort,
      int nonSslPort,
      int securedDataServicesPort,
      string rabbitMqServerName,
      int rabbitMqServicePort,
      int highSecuredAppServicesPort,
      MediaShare secureMediaShare)
    {
        // Every argument is copied into a readonly field and exposed only through get-only
        // properties, so the request is immutable once built. None of the values are validated
        // here. A null install location or media share, or an out-of-range port, reaches the
        // adjust service exactly as supplied.
        this.installLocation = installLocation;
        // MediaShare is the deployment operations share, and SecureMediaShare, assigned below, is
        // the one that serves configuration files. They are separate parameters of the same type,
        // so swapping them at a call site still compiles. Check argument order when changing the
        // signature.
        this.mediaShare = mediaShare;
        // Version is a reference type and is stored without a null check or copy. The request
        // keeps whatever instance the caller passed.
        this.currentS4Version = currentS4Version;
        // The timestamp is kept exactly as supplied, including its DateTimeKind. Nothing here
        // converts it to local time or UTC, so any comparison against other times depends on the
        // caller's convention.
        this.wizardStartTimeStamp = wizardStartTimeStamp;
        // Eight int ports follow in one parameter list with no named types to distinguish them.
        // Transposing two ports at the call site compiles and passes through silently, so keep the
        // parameter order and the field assignments aligned. A value of zero is accepted like any
        // other.
        this.databasePort = databasePort;
        this.sslPort = sslPort;
        this.appServiceSslPort = appServiceSslPort;
        this.nonSslPort = nonSslPort;
        this.securedDataServicesPort = securedDataServicesPort;
        // The RabbitMQ server name and its port travel together. Neither is checked here, so an
        // empty name with a valid port, or the reverse, is passed on unchanged.
        this.rabbitMqServerName = rabbitMqServerName;
        this.rabbitMqServicePort = rabbitMqServicePort;
        this.highSecuredAppServicesPort = highSecuredAppServicesPort;
        // SecureMediaShare is the last constructor argument and is assigned last; new parameters
        // added before it shift every position after them.
        this.secureMediaShare = secureMediaShare;
    }

    /// <summary>Gets the SSL port of every client application services.</summary>
    public int AppServiceSslPort => this.appServiceSslPort;

    /// <summary>Gets the S4 version to which we are currently updating.</summary>
    public Version CurrentS4Version => this.currentS4Version;

    /// <summary>Gets the port number for SQL server.</summary>
    public int DatabasePort => this.databasePort;

    /// <summary>
    /// Gets the secured thin client application services port.
    /// </summary>
    public int HighSecuredAppServicesPort => this.highSecuredAppServicesPort;

    /// <summary>
    /// Gets the location where server components have been installed.
    /// </summary>
    public string InstallLocation => this.installLocation;

    /// <summary>
    /// Gets the media share to be used as the deployment operations folder.
    ///
    /// (Also known as installation folder; needs to be available from machines,
    ///  which are touched during an installation process)
    ///
    /// It will be the job of the utility to select the "proper" media share for each server.
    /// </summary>
    public MediaShare MediaShare => this.mediaShare;

    /// <summary>Gets the non SSL port for AMS services.</summary>
    public int NonSslPort => this.nonSslPort;

    /// <summary>Gets the rabbit MQ server name.</summary>
    public string RabbitMqServerName => this.rabbitMqServerName;

    /// <summary>Gets the rabbit MQ service port.</summary>
    public int RabbitMqServicePort => this.rabbitMqServicePort;

    /// <summary>
    /// Gets the non ssl port for browser based client services.
    /// </summary>
    public int SecuredDataServicesPort => this.securedDataServicesPort;

    /// <summary>
    /// Gets the media share to serve configuration files.
    /// </summary>
    public MediaShare SecureMediaShare => this.secureMediaShare;

    /// <summary>Gets the name of the sidexis server.</summary>
    public string SidexisServerName => this.sidexisServerName;

    /// <summary>Gets the name of the SQL server.</summary>
    public string SqlServerName => this.sqlServerName;

    /// <summary>Gets the SQL connection string.</summary>
    public string SqlConnectionString => this.sqlConnectionString;

    /// <summary>Gets the SQL administrator connection string.</summary>
    public string SqlAdminConnectionString => this.sqlAdminConnectionString;

    /// <summary>Gets the SSL port of SSL/ HIPPA.</summary>
    public int SslPort => this.sslPort;

    /// <summary>Gets the wizard start time.</summary>
    public DateTime WizardStartTimeStamp => this.wizardStartTimeStamp;

    /// <summary>Gets the impersonation user credentials.</summary>
    public UserCredentials ImpersonationUserCredentials => this.impersonationUserCredentials;

    /// <summary>
    /// Returns a string which can be used to log messages containing information about this request.
    /// </summary>
    public string ToLogMessageInternal()
    {
        // The cast selects the IAdjustServerConfigurationFiles log overload, so the message
        // reflects that contract's members. Some of those members hold connection strings or
        // credentials, so any change to that overload decides whether they are written to logs.
        return LogMessageExtensions.ToLogMessageInternal((IAdjustServerConfigurationFiles)this);
    }
}
