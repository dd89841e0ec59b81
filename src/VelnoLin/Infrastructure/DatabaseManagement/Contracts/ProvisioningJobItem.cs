using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines a data container for state information about the execution of a provisioning job.
    /// </summary>
    public class ProvisioningJobItem
    {
        /// <summary>
        /// The primary key (table#=1, column#=1, auto generated)
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Specifies the unique identifier of the package.
        /// </summary>
        public Guid PackageId { get; set; }
        /// <summary>
        /// Specifies the name of the package.
        /// </summary>
        public string Package { get; set; }
        /// <summary>
        /// Specifies the unique identifier of the version.
        /// </summary>
        public Guid VersionId { get; set; }
        /// <summary>
        /// Specifies the name of the version.
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Specifies the name of the tenant for which the provisioning job will be executed.
        /// </summary>
        public string Tenant { get; set; }
        /// <summary>
        /// Specifies the time the provisioning execution process has been started. This value is set by the job execution instance.
        /// </summary>
        public DateTime StartedAt { get; set; }
        /// <summary>
        /// If true, specifies that the provisioning job is executed after some attempts.
        /// </summary>
        public bool IsContinuation { get; set; }
        /// <summary>
        /// Specifies the type of the job that will be executed.
        /// </summary>
        public int JobType { get; set; }
        /// <summary>
        /// Specifies the type of the target entity on which the job will be executed.
        /// </summary>
        public int TargetType { get; set; }
        /// <summary>
        /// Specifies the storage target on which the job will be executed.
        /// </summary>
        public string Target { get; set; }
        /// <summary>
        /// Specifies the status of the provisioning job.
        /// </summary>
        public int JobStatus { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbServer { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerInstance { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public int? DbPort { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public int? DbSqlServerAuthenticationMode { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public int? DbSqlServerNetworkProtocol { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public bool? DbSqlServerBrowserIsActive { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerAdminUser { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerAdminPassword { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerStandardUser { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerStandardPassword { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public bool DbSqlServerIsIntegratedSecurityAvailable { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerSeedUser { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerSeedPassword { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerWindowsAdmins { get; set; }
        /// <summary>
        /// Defines database properties for server administration. (always local)
        /// </summary>
        public string DbSqlServerWindowsStandardUsers { get; set; }
        /// <summary>
        /// Defines a network share path for the database backup/restore. (always local)
        /// </summary>
        public string DbBackupShare { get; set; }
        /// <summary>
        /// Defines the timestamp for an automatic execution of the database backup. (always local)
        /// </summary>
        public TimeSpan? DbBackupTime { get; set; }
        /// <summary>
        /// Defines the time intervall in hours for an automatic execution of the database backup. (always local)
        /// </summary>
        public int? DbBackupIntervallHours { get; set; }
        /// <summary>
        /// Defines the database backup/restore retention time for an automatic deletion. (always local)
        /// </summary>
        public int? DbBackupRetentionDays { get; set; }
        /// <summary>
        /// Defines the type of the service host. (always local)
        /// </summary>
        public int? ServiceHostType { get; set; }
        /// <summary>
        /// Defines the root hostname of the Dais services. (always local)
        /// </summary>
        public string ServiceUriHostName { get; set; }
        /// <summary>
        /// Defines the protocol of the Dais services. (always local)
        /// </summary>
        public string ServiceUriScheme { get; set; }
        /// <summary>
        /// Defines the port of the IIS binding of the Dais services. (always local)
        /// </summary>
        public int? ServiceUriPort { get; set; }
        /// <summary>
        /// Defines an ssl port with high protection of the Dais services. (always local)
        /// </summary>
        public int? ServiceUriSslPort { get; set; }
        /// <summary>
        /// Defines an ssl port with high protection of the AppServices. (always local)
        /// </summary>
        public int? AppServiceUriSslPort { get; set; }
        /// <summary>
        /// Defines the http port of the Data services. (always local)
        /// </summary>
        public int SecuredDataServicesPort { get; set; }
        /// <summary>
        /// Defines the http secured port of the application services. (always local)
        /// </summary>
        public int HighSecuredAppServicesPort { get; set; }
        /// <summary>
        /// Defines the tcp port of the RabbitMQ service. (always local)
        /// </summary>
        public int RabbitMqServicePort { get; set; }
        /// <summary>
        /// Defines the server name of the RabbitMQ service. (always local)
        /// </summary>
        public string RabbitMqServerName { get; set; }
        /// <summary>
        /// Defines the host header modifier of the Dais services. (always local)
        /// </summary>
        public string ServiceUriHostHeader { get; set; }
        /// <summary>
        /// Defines the root path of the Dais services. (always local)
        /// </summary>
        public string ServiceUriRootPath { get; set; }
        /// <summary>
        /// Defines the username type of the user which is used for Services. (always local)
        /// </summary>
        public int? WindowsServiceUserType { get; set; }
        /// <summary>
        /// Defines the username type of the user which is used for Services. (always local)
        /// Might be empty if NETWORKSERVICE is selected.
        /// </summary>
        public string WindowsServiceUserName { get; set; }
        /// <summary>
        /// Defines the password of the user which is used for Services. (always local)
        /// Might be empty if NETWORKSERVICE is selected.
        /// </summary>
        public string WindowsServicePassword { get; set; }
        /// <summary>
        /// Defines the path of the FENTERIX P-Data share name. (always local)
        /// </summary>
        public string PdataPath { get; set; }
        /// <summary>
        /// Defines the state modifier of the P-data share. (always local)
        /// </summary>
        public bool? PdataShareIsOnNas { get; set; }
        /// <summary>
        /// Defines the P-Data user access right assignment. (always local)
        /// </summary>
        public string PdataShareUsers { get; set; }
        /// <summary>
        /// Defines the path of the FENTERIX Deployment-Content share name. (always local)
        /// </summary>
        public string DeploymentPath { get; set; }
        /// <summary>
        /// Defines the state modifier of the deployment/content share. (always local)
        /// </summary>
        public bool? DeploymentShareIsOnNas { get; set; }
        /// <summary>
        /// Defines the deployment/content user access right assignment. (always local)
        /// </summary>
        public string DeploymentShareUsers { get; set; }
        /// <summary>
        /// Defines the state of migration activity on the plugin configurations. (always local)
        /// </summary>
        public int PluginConfigurationMigrationStatus { get; set; }
        /// <summary>
        /// Defines the state of migration activity on the station configuration. (always local)
        /// </summary>
        public int StationConfigurationMigrationStatus { get; set; }
        /// <summary>
        /// Defines the state of migration activity on the global configuration. (always local)
        /// </summary>
        public int GlobalConfigurationMigrationStatus { get; set; }
        /// <summary>
        /// Defines the path of the P-Data of a secure drive (BitLocker). (always local)
        /// </summary>
        public string SecurePDataPath { get; set; }
    }
}
