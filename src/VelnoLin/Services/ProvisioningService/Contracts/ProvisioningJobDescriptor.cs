namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines the status of the plugin configuration migration.
    /// </summary>
    [DataContract]
    public enum PluginConfigurationMigrationStatus
    {
        /// <summary>
        /// Indicates that plugin configurations migration is not required.
        /// </summary>
        [EnumMember]
        NotRequired = 0,

        /// <summary>
        /// Indicates that plugin configurations migration is required but not started.
        /// </summary>
        [EnumMember]
        RequiredButNotStarted = 1,

        /// <summary>
        /// Indicates that plugin configurations migration is started.
        /// </summary>
        [EnumMember]
        Started = 2,

        /// <summary>
        /// Indicates that plugin configurations migration fails.
        /// </summary>
        [EnumMember]
        DoneWithErrors = 3,

        /// <summary>
        /// Indicates that plugin configurations migration finished successfully.
        /// </summary>
        [EnumMember]
        SuccessfullyDone = 4
    }

    /// <summary>
    ///     Defines the status of the station configurations migration.
    /// </summary>
    [DataContract]
    public enum StationConfigurationMigrationStatus
    {
        /// <summary>
        /// Indicates that station configurations migration is not required.
        /// </summary>
        [EnumMember]
        NotRequired = 0,

        /// <summary>
        /// Indicates that station configurations migration is required but not started.
        /// </summary>
        [EnumMember]
        RequiredButNotStarted = 1,

        /// <summary>
        /// Indicates that station configurations migration is started.
        /// </summary>
        [EnumMember]
        Started = 2,

        /// <summary>
        /// Indicates that station configurations migration fails.
        /// </summary>
        [EnumMember]
        DoneWithErrors = 3,

        /// <summary>
        /// Indicates that station configurations migration finished successfully.
        /// </summary>
        [EnumMember]
        SuccessfullyDone = 4
    }

    /// <summary>
    ///     Defines the status of the global configuration migration.
    /// </summary>
    [DataContract]
    public enum GlobalConfigurationMigrationStatus
    {
        /// <summary>
        /// Indicates that global configuration migration is not required.
        /// </summary>
        [EnumMember]
        NotRequired = 0,

        /// <summary>
        /// Indicates that global configuration migration is required but not started.
        /// </summary>
        [EnumMember]
        RequiredButNotStarted = 1,

        /// <summary>
        /// Indicates that global configuration migration is started.
        /// </summary>
        [EnumMember]
        Started = 2,

        /// <summary>
        /// Indicates that global configuration migration fails.
        /// </summary>
        [EnumMember]
        DoneWithErrors = 3,

        /// <summary>
        /// Indicates that global configuration migration finished successfully.
        /// </summary>
        [EnumMember]
        SuccessfullyDone = 4
    }

    /// <summary>
    ///     Defines a provisioning job descriptor.
    /// </summary>
    [DataContract]
    public class ProvisioningJobDescriptor
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the job item id.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the package id.
        /// </summary>
        [DataMember]
        public Guid PackageId { get; set; }

        /// <summary>
        ///     Gets or sets the package.
        /// </summary>
        [DataMember]
        public string Package { get; set; }

        /// <summary>
        ///     Gets or sets the version id.
        /// </summary>
        [DataMember]
        public Guid VersionId { get; set; }

        /// <summary>
        ///     Gets or sets the version.
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        ///     Gets or sets the tenant.
        /// </summary>
        [DataMember]
        public string Tenant { get; set; }

        /// <summary>
        ///     Gets or sets the time when a server initial job started.
        /// </summary>
        [DataMember]
        public DateTime StartedAt { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the job is a continuation or not.
        /// </summary>
        /// <remarks>
        ///     This is used when more than one jobs are created for the server or client.
        /// </remarks>
        [DataMember]
        public bool IsContinuation { get; set; }

        /// <summary>
        ///     Gets or sets the job type.
        /// </summary>
        [DataMember]
        public JobType JobType { get; set; }

        /// <summary>
        ///     Gets or sets the target type.
        /// </summary>
        [DataMember]
        public TargetType TargetType { get; set; }

        /// <summary>
        ///     Gets or sets the target.
        /// </summary>
        [DataMember]
        public string Target { get; set; }

        /// <summary>
        ///     Gets or sets the job status.
        /// </summary>
        [DataMember]
        public JobStatus JobStatus { get; set; }

        /// <summary>
        ///     Gets or sets the DB server.
        /// </summary>
        [DataMember]
        public string DbServer { get; set; }

        /// <summary>
        ///     Gets or sets the SQL server instance.
        /// </summary>
        [DataMember]
        public string DbSqlServerInstance { get; set; }

        /// <summary>
        ///     Gets or sets the DB port.
        /// </summary>
        [DataMember]
        public int? DbPort { get; set; }

        /// <summary>
        ///     Gets or sets the SQL server authentication mode specific for the server provisioning
        ///     and configuration step 1.
        /// </summary>
        [DataMember]
        public SqlServerAuthenticationMode? DbSqlServerAuthenticationMode { get; set; }

        /// <summary>
        /// Gets or sets the SQL server network protocol.
        /// </summary>
        [DataMember]
        public SqlServerNetworkProtocol? DbSqlServerNetworkProtocol { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the SQL server browser service is active or not.
        /// </summary>
        [DataMember]
        public bool? DbSqlServerBrowserIsActive { get; set; }

        /// <summary>
        ///     Gets or sets the SQL server admin user.
        /// </summary>
        [DataMember]
        public string DbSqlServerAdminUser { get; set; }

        /// <summary>
        ///     Gets or sets the SQL server admin password.
        /// </summary>
        [DataMember]
        public string DbSqlServerAdminPassword { get; set; }

        /// <summary>
        ///     Gets or sets the DB user.
        /// </summary>
        [DataMember]
        public string DbSqlServerStandardUser { get; set; }

        /// <summary>
        ///     Gets or sets the DB password.
        /// </summary>
        [DataMember]
        public string DbSqlServerStandardPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an integration security is available.
        /// </summary>
        [DataMember]
        public bool DbSqlServerIsIntegratedSecurityAvailable { get; set; }

        /// <summary>
        ///     Gets or sets the DB seed user.
        /// </summary>
        [DataMember]
        public string DbSqlServerSeedUser { get; set; }

        /// <summary>
        ///     Gets or sets the DB seed password.
        /// </summary>
        [DataMember]
        public string DbSqlServerSeedPassword { get; set; }

        /// <summary>
        /// Gets or sets the Windows admins.
        /// </summary>
        /// <remarks>
        ///     Cannot use the '*User*Name*' notation since that clashes with the WCF API copying mechanism.
        /// </remarks>
        [DataMember]
        public string DbSqlServerWindowsAdmins { get; set; }

        /// <summary>
        ///     Gets or sets the Windows standard users.
        /// </summary>
        /// <remarks>
        ///     Cannot use the '*User*Name*' notation since that clashes with the WCF API copying mechanism.
        /// </remarks>
        [DataMember]
        public string DbSqlServerWindowsStandardUsers { get; set; }

        /// <summary>
        ///     Gets or sets the DB backup share.
        /// </summary>
        [DataMember]
        public string DbBackupShare { get; set; }

        /// <summary>
        ///     Gets or sets the database backup time.
        /// </summary>
        [DataMember]
        public TimeSpan? DbBackupTime { get; set; }

        /// <summary>
        ///     Gets or sets the database backup intervall hours.
        /// </summary>
        [DataMember]
        public int? DbBackupIntervallHours { get; set; }

        /// <summary>
        ///     Gets or sets the database backup retention days.
        /// </summary>
        [DataMember]
        public int? DbBackupRetentionDays { get; set; }

        /// <summary>
        ///     Gets or sets the service host type, e.g., IIS.
        /// </summary>
        [DataMember]
        public ServiceHostType? ServiceHostType { get; set; }

        /// <summary>
        ///     Gets or sets the service host name, services.contoso.com.
        /// </summary>
        [DataMember]
        public string ServiceUriHostName { get; set; }

        /// <summary>
        ///     Gets or sets the service scheme, http or https.
        /// </summary>
        [DataMember]
        public string ServiceUriScheme { get; set; }

        /// <summary>
        ///     Gets or sets the service port, 80.
        /// </summary>
        [DataMember]
        public int? ServiceUriPort { get; set; }

        /// <summary>
        ///     Gets or sets the service SSL port, 443.
        /// </summary>
        [DataMember]
        public int? ServiceUriSslPort { get; set; }

        /// <summary>
        /// Gets or sets the app service SSL port.
        /// </summary>
        [DataMember]
        public int? AppServiceUriSslPort { get; set; }

        /// <summary>
        ///     Gets or sets the secured data services port.
        /// </summary>
        [DataMember]
        public int SecuredDataServicesPort { get; set; }

        /// <summary>
        ///     Gets or sets the highly secured app services port.
        /// </summary>
        [DataMember]
        public int HighSecuredAppServicesPort { get; set; }

        /// <summary>
        ///     Gets or sets the rabbit MQ service port.
        /// </summary>
        [DataMember]
        public int RabbitMqServicePort { get; set; }

        /// <summary>
        /// Gets or sets the RabbitMQ server name.
        /// </summary>
        [DataMember]
        public string RabbitMqServerName { get; set; }

        /// <summary>
        ///     Gets or sets the service host header, string.Empty or replacements.contoso.com.
        /// </summary>
        [DataMember]
        public string ServiceUriHostHeader { get; set; }

        /// <summary>
        ///     Gets or sets the service root path, \Services\Mojo\.
        /// </summary>
        [DataMember]
        public string ServiceUriRootPath { get; set; }

        /// <summary>
        /// Gets or sets the Windows service user type.
        /// </summary>
        [DataMember]
        public WindowsServiceUserType? WindowsServiceUserType { get; set; }

        /// <summary>
        /// Gets or sets the Windows service user name.
        /// </summary>
        [DataMember]
        public string WindowsServiceUserName { get; set; }

        /// <summary>
        /// Gets or sets the Windows service password.
        /// </summary>
        [DataMember]
        public string WindowsServicePassword { get; set; }

        /// <summary>
        ///     Gets or sets the pdata path.
        /// </summary>
        [DataMember]
        public string PdataPath { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the pdata is on NAS.
        /// </summary>
        [DataMember]
        public bool? PdataShareIsOnNas { get; set; }

        /// <summary>
        ///     Gets or sets the pdata share users.
        /// </summary>
        [DataMember]
        public string PdataShareUsers { get; set; }

        /// <summary>
        /// Gets or sets the deployment area path.
        /// </summary>
        [DataMember]
        public string DeploymentPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the deployment data is on NAS.
        /// </summary>
        [DataMember]
        public bool? DeploymentShareIsOnNas { get; set; }

        /// <summary>
        /// Gets or sets the deployment area share users.
        /// </summary>
        [DataMember]
        public string DeploymentShareUsers { get; set; }

        /// <summary>
        /// Gets or sets the plugin configuration migration status.
        /// </summary>
        [DataMember]
        public PluginConfigurationMigrationStatus PluginConfigurationMigrationStatus { get; set; }

        /// <summary>
        /// Gets or sets the station configuration migration status.
        /// </summary>
        [DataMember]
        public StationConfigurationMigrationStatus StationConfigurationMigrationStatus { get; set; }

        /// <summary>
        /// Gets or sets the global configuration migration status.
        /// </summary>
        [DataMember]
        public GlobalConfigurationMigrationStatus GlobalConfigurationMigrationStatus { get; set; }

        /// <summary>
        /// Gets or sets the secure pdata path.
        /// </summary>
        [DataMember]
        public string SecurePDataPath { get; set; }

        #endregion
    }
}
