/*
 * Reads one provisioning job row with a fixed column layout into a ProvisioningJobItem, and
 * refuses every write operation of the query helper interface. The reader method looks up each
 * column by name on the given IDataRecord. It turns DBNull into null for the nullable columns and
 * casts the rest directly. Several item properties have no column here and get fixed or default
 * values instead. The three write members throw, so this helper can only turn stored rows into
 * items and never produces insert or update statements.
 */
using System.Data.SqlClient;
using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    partial class SqlServerQueryHelper53 : BaseQueryHelper,
        IQueryHelper<System.Data.SqlClient.SqlParameter, SqlParameterDescriptor>
    {
        /// <summary>
        /// Expects r to be positioned on a row that has every column named below, because the
        /// indexer throws when a name is not present in the record.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(System.Data.IDataRecord r)
        {
            var item = new ProvisioningJobItem();

            // Id, PackageId, VersionId, StartedAt, IsContinuation, JobType, TargetType, Target,
            // JobStatus and the three migration statuses are cast without a DBNull check. A NULL
            // in any of them throws InvalidCastException instead of yielding a default.
            item.Id = (Guid)r["Id"];
            item.PackageId = (Guid)r["PackageId"];
            // Each nullable column follows one pattern: compare with DBNull.Value first, then
            // cast. For value types the null branch is written as, for example, (int?)null, so
            // both branches of the conditional share one type.
            item.Package = r["Package"] == DBNull.Value ? null : (string)r["Package"];
            item.VersionId = (Guid)r["VersionId"];
            item.Version = r["Version"] == DBNull.Value ? null : (string)r["Version"];
            item.Tenant = r["Tenant"] == DBNull.Value ? null : (string)r["Tenant"];
            item.StartedAt = (DateTime)r["StartedAt"];
            item.IsContinuation = (bool)r["IsContinuation"];
            // Enum-like values such as JobType, TargetType and JobStatus are kept as raw int. The
            // column must come back as a 32-bit integer, since unboxing a boxed short or long
            // straight to int throws.
            item.JobType = (int)r["JobType"];
            item.TargetType = (int)r["TargetType"];
            item.Target = (string)r["Target"];
            item.JobStatus = (int)r["JobStatus"];
            item.DbServer = r["DbServer"] == DBNull.Value ? null : (string)r["DbServer"];
            item.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? null : (string)r["DbSqlServerInstance"];
            item.DbPort = r["DbPort"] == DBNull.Value ? (int?)null : (int)r["DbPort"];
            item.DbSqlServerAuthenticationMode = (r["DbSqlServerAuthenticationMode"] == DBNull.Value ?
                (int?)null : (int)r["DbSqlServerAuthenticationMode"]);
            item.DbSqlServerNetworkProtocol = (r["DbSqlServerNetworkProtocol"] == DBNull.Value ? 
                (int?)null : (int)r["DbSqlServerNetworkProtocol"]);
            item.DbSqlServerBrowserIsActive = (r["DbSqlServerBrowserIsActive"] == DBNull.Value ?
                (bool?)null : (bool)r["DbSqlServerBrowserIsActive"]);
            item.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string)r["DbSqlServerAdminUser"];
            item.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string)r["DbSqlServerAdminPassword"];
            item.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string)r["DbSqlServerStandardUser"];
            item.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (string)r["DbSqlServerStandardPassword"];
            // Not read from the row, so every item built by this helper reports false here.
            item.DbSqlServerIsIntegratedSecurityAvailable = false;
            item.DbSqlServerSeedUser = r["DbSqlServerSeedUser"] == DBNull.Value ? null : (string)r["DbSqlServerSeedUser"];
            item.DbSqlServerSeedPassword = r["DbSqlServerSeedPassword"] == DBNull.Value ? null : (string)r["DbSqlServerSeedPassword"];
            item.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsAdmins"];
            item.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsStandardUsers"];
            item.DbBackupShare = r["DbBackupShare"] == DBNull.Value ? null : (string)r["DbBackupShare"];
            // Unboxes to TimeSpan, so the column must be returned as a TimeSpan, which is what
            // SqlClient produces for a SQL Server time column.
            item.DbBackupTime = (r["DbBackupTime"] == DBNull.Value ? (TimeSpan?)null : (TimeSpan)r["DbBackupTime"]);
            item.DbBackupIntervallHours = (r["DbBackupIntervallHours"] == DBNull.Value ? (int?)null : (int)r["DbBackupIntervallHours"]);
            item.DbBackupRetentionDays = (r["DbBackupRetentionDays"] == DBNull.Value ?
                (int?)null : (int)r["DbBackupRetentionDays"]);
            item.ServiceHostType = (r["ServiceHostType"] == DBNull.Value ? (int?)null : (int)r["ServiceHostType"]);
            item.ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? null : (string)r["ServiceUriHostName"];
            item.ServiceUriScheme = (r["ServiceUriScheme"] == DBNull.Value ? null : (string)r["ServiceUriScheme"]);
            item.ServiceUriPort = (r["ServiceUriPort"] == DBNull.Value ? (int?)null : (int)r["ServiceUriPort"]);
            item.ServiceUriSslPort = (r["ServiceUriSslPort"] == DBNull.Value ? (int?)null : (int)r["ServiceUriSslPort"]);
            // These four ports have no column in this layout and take the Default values instead.
            // Every item read here therefore carries the same ports, whatever the stored row
            // holds.
            item.AppServiceUriSslPort = DefaultAppServiceUriSslPort;
            item.SecuredDataServicesPort = DefaultSecuredDataServicesPort;
            item.HighSecuredAppServicesPort = DefaultHighSecuredAppServicesPort;
            item.RabbitMqServicePort = DefaultRabbitMqServicePort;
            // No column supplies the RabbitMQ server name, so it is left null.
            item.RabbitMqServerName = null;
            item.ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value ? null : (string)r["ServiceUriHostHeader"];
            item.ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? null : (string)r["ServiceUriRootPath"];
            item.WindowsServiceUserType = (r["WindowsServiceUserType"] == DBNull.Value ?
                (int?)null : (int)r["WindowsServiceUserType"]);
            item.WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? null : (string)r["WindowsServiceUserName"];
            item.WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? null : (string)r["WindowsServicePassword"];
            item.PdataPath = r["PdataPath"] == DBNull.Value ? null : (string)r["PdataPath"];
            item.PdataShareIsOnNas = (r["PdataShareIsOnNas"] == DBNull.Value ?
                (bool?)null : (bool)r["PdataShareIsOnNas"]);
            item.PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? null : (string)r["PdataShareUsers"];
            item.DeploymentPath = r["DeploymentPath"] == DBNull.Value ? null : (string)r["DeploymentPath"];
            item.DeploymentShareIsOnNas = (r["DeploymentShareIsOnNas"] == DBNull.Value ?
                (bool?)null : (bool)r["DeploymentShareIsOnNas"]);
            item.DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? null : (string)r["DeploymentShareUsers"];
            item.GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"];
            item.PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"];
            item.StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"];

            // SecurePDataPath has no column either and stays null, so code that reads these items
            // must handle a missing path.
            item.SecurePDataPath = null;

            return item;
        }

        /// <summary>
        /// Writing is not supported for this schema version; jobs of this version are only read,
        /// so the write members throw NotSupportedException.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The out parameters are never assigned because the throw runs first, which C# allows. A
        /// caller gets the exception rather than an empty statement or parameter list.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Behaves like the update builder: no insert text or parameters are ever produced, and the
        /// call always ends in NotSupportedException.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
