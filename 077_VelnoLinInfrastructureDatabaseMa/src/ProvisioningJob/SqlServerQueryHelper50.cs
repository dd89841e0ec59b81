using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Maps job rows from an older table layout into ProvisioningJobItem; this layout supports
    /// reading only, and every write-side member throws NotSupportedException.
    /// </summary>
    internal class SqlServerQueryHelper50 : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
    {
        /// <summary>
        /// Id, StartedAt, IsContinuation, JobType, TargetType, Target, JobStatus and the three
        /// migration status columns are cast directly, so a DBNull in any of them throws
        /// InvalidCastException instead of yielding null. Every other column maps DBNull to null. A
        /// missing column name makes the indexer throw before any item is built.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Product, package, version and tenant never come from the row; every item read
            // through this helper is stamped with the fixed Sidexis 4 package and the Sidexis400
            // version, whatever the row held.
            var item = new ProvisioningJobItem
            {
                Id = (Guid)r[columnName: "Id"],
                PackageId = SidexisProductInformation.Sidexis4PackageId,
                Package = SidexisProductInformation.Sidexis4PackageName,
                VersionId = SidexisProductInformation.Sidexis400.VersionId,
                Version = SidexisProductInformation.Sidexis400.Version.ToString(),
                Tenant = SidexisProductInformation.TenantName,
                StartedAt = (DateTime)r[columnName: "StartedAt"],
                IsContinuation = (bool)r[columnName: "IsContinuation"],
                JobType = (int)r[columnName: "JobType"],
                TargetType = (int)r[columnName: "TargetType"],
                Target = (string)r[columnName: "Target"],
                JobStatus = (int)r[columnName: "JobStatus"],
                DbServer = r[columnName: "DbServer"] == DBNull.Value
                    ? null
                    : (string)r[columnName: "DbServer"],
                DbSqlServerInstance =
                    r[columnName: "DbSqlServerInstance"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerInstance"],
                DbPort =
                    r[columnName: "DbPort"] != DBNull.Value
                        ? (int?)r[columnName: "DbPort"]
                        : null,
                DbSqlServerAuthenticationMode =
                    r[columnName: "DbSqlServerAuthenticationMode"] != DBNull.Value
                        ? (int?)r[columnName: "DbSqlServerAuthenticationMode"]
                        : null,
                DbSqlServerNetworkProtocol =
                    r[columnName: "DbSqlServerNetworkProtocol"] != DBNull.Value
                        ? (int?)r[columnName: "DbSqlServerNetworkProtocol"]
                        : null,
                DbSqlServerBrowserIsActive =
                    r[columnName: "DbSqlServerBrowserIsActive"] != DBNull.Value
                        ? (bool?)r[columnName: "DbSqlServerBrowserIsActive"]
                        : null,
                DbSqlServerAdminUser =
                    r[columnName: "DbSqlServerAdminUser"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerAdminUser"],
                DbSqlServerAdminPassword =
                    r[columnName: "DbSqlServerAdminPassword"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerAdminPassword"],
                DbSqlServerStandardUser =
                    r[columnName: "DbSqlServerStandardUser"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerStandardUser"],
                DbSqlServerStandardPassword =
                    r[columnName: "DbSqlServerStandardPassword"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerStandardPassword"],
                DbSqlServerWindowsAdmins =
                    r[columnName: "DbSqlServerWindowsAdmins"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerWindowsAdmins"],
                DbSqlServerWindowsStandardUsers =
                    r[columnName: "DbSqlServerWindowsStandardUsers"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DbSqlServerWindowsStandardUsers"],
                DbBackupTime =
                    r[columnName: "DbBackupTime"] != DBNull.Value
                        ? (TimeSpan?)r[columnName: "DbBackupTime"]
                        : null,
                DbBackupIntervallHours =
                    r[columnName: "DbBackupIntervallHours"] != DBNull.Value
                        ? (int?)r[columnName: "DbBackupIntervallHours"]
                        : null,
                DbBackupRetentionDays =
                    r[columnName: "DbBackupRetentionDays"] != DBNull.Value
                        ? (int?)r[columnName: "DbBackupRetentionDays"]
                        : null,
                ServiceHostType = r[columnName: "ServiceHostType"] != DBNull.Value ? (int?)r[columnName: "ServiceHostType"] : null,
                ServiceUriHostName = defaultServiceHostName,
                ServiceUriScheme =
                    r[columnName: "ServiceUriScheme"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "ServiceUriScheme"],
                // Some are not stored in db because they depend on the actual configuration, e.g. on DefaultServicePort
                ServiceUriPort = DefaultServicePort,
                ServiceUriSslPort = DefaultServiceSslPort,
                AppServiceUriSslPort = DefaultAppServiceUriSslPort,
                SecuredDataServicesPort = DefaultSecuredDataServicesPort,
                HighSecuredAppServicesPort = DefaultHighSecuredAppServicesPort,
                RabbitMqServicePort = DefaultRabbitMqServicePort,
                RabbitMqServerName = null,
                ServiceUriHostHeader =
                    r[columnName: "ServiceUriHostHeader"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "ServiceUriHostHeader"],
                ServiceUriRootPath = r[columnName: "ServiceUriRootPath"] == DBNull.Value
                    ? null
                    : (string)r[columnName: "ServiceUriRootPath"],
                WindowsServiceUserType =
                    r[columnName: "WindowsServiceUserType"] != DBNull.Value
                        ? (int?)r[columnName: "WindowsServiceUserType"]
                        : null,
                WindowsServiceUserName = r[columnName: "WindowsServiceUserName"] == DBNull.Value
                    ? null
                    : (string)r[columnName: "WindowsServiceUserName"],
                WindowsServicePassword =
                    r[columnName: "WindowsServicePassword"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "WindowsServicePassword"],
                PdataPath = r[columnName: "PdataPath"] == DBNull.Value
                    ? null
                    : (string)r[columnName: "PdataPath"],
                PdataShareIsOnNas =
                    r[columnName: "PdataShareIsOnNas"] != DBNull.Value
                        ? (bool?)r[columnName: "PdataShareIsOnNas"]
                        : null,
                PdataShareUsers =
                    r[columnName: "PdataShareUsers"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "PdataShareUsers"],
                DeploymentPath =
                    r[columnName: "DeploymentPath"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DeploymentPath"],
                DeploymentShareIsOnNas =
                    r[columnName: "DeploymentShareIsOnNas"] != DBNull.Value
                        ? (bool?)r[columnName: "DeploymentShareIsOnNas"]
                        : null,
                DeploymentShareUsers =
                    r[columnName: "DeploymentShareUsers"] == DBNull.Value
                        ? null
                        : (string)r[columnName: "DeploymentShareUsers"],
                GlobalConfigurationMigrationStatus =
                    (int)r[columnName: "GlobalConfigurationMigrationStatus"],
                PluginConfigurationMigrationStatus =
                    (int)r[columnName: "PluginConfigurationMigrationStatus"],
                StationConfigurationMigrationStatus =
                    (int)r[columnName: "StationConfigurationMigrationStatus"],
                SecurePDataPath = null
            };

            // Port settings, the service host name, RabbitMqServerName and SecurePDataPath are
            // never read from the row. The ports and host name come from the base class defaults
            // at read time, so changing those defaults changes every item read through this
            // layout, including jobs stored earlier.
            return item;
        }

        /// <summary>
        /// Turning an item into parameters is not available for this layout; callers must not route
        /// writes through this helper.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Updates are rejected for this layout, so a job read this way cannot be saved back
        /// through it.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement,
            out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Inserts are rejected for the same reason as updates.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement,
            out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
