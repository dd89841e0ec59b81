/*
 * Turns one stored provisioning job row into a ProvisioningJobItem, for a row layout that holds
 * database, service, share and migration settings but no product or version columns. Only the read
 * path works. GetProvisioningJobItemFrom builds the item from named columns, fixed product values
 * and the inherited base class defaults. The three members that would build parameter descriptors
 * and insert or update statements throw NotSupportedException. Calls share no state apart from
 * those inherited defaults, so the members can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Fulfils the IQueryHelper contract for SqlParameter and SqlParameterDescriptor with read
    /// support only. The default host name and the Default*Port values used during
    /// GetProvisioningJobItemFrom come from BaseQueryHelper. Each call therefore reports whatever
    /// those members hold at that moment.
    /// </summary>
    internal class SqlServerQueryHelper50 : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
    {
        /// <summary>
        /// Reads each column by name through the record indexer and copies it into a new item, in
        /// one pass with no validation. Id, StartedAt, IsContinuation, JobType, TargetType, Target,
        /// JobStatus and the three migration statuses are cast directly. A DBNull in any of them
        /// makes the cast throw InvalidCastException, and so does a value boxed as a different
        /// type, such as a smallint read as int. Every other column is compared with DBNull.Value
        /// first and read again only if set: DBNull in DbPort yields null, while 1433 yields 1433.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Product, package, version and tenant never come from the row; every item read
            // through this helper is stamped with the fixed Sidexis 4 package and the Sidexis400
            // version, whatever the row held.
            // Port settings, the service host name, RabbitMqServerName and SecurePDataPath are
            // never read from the row. The ports and host name come from the base class defaults
            // at read time, so changing those defaults changes every item read through this
            // layout, including jobs stored earlier.
            return new ProvisioningJobItem
            {
                Id = (Guid)r[name: "Id"],
                PackageId = SidexisProductInformation.Sidexis4PackageId,
                Package = SidexisProductInformation.Sidexis4PackageName,
                VersionId = SidexisProductInformation.Sidexis400.VersionId,
                Version = SidexisProductInformation.Sidexis400.Version.ToString(),
                Tenant = SidexisProductInformation.TenantName,
                StartedAt = (DateTime)r[name: "StartedAt"],
                IsContinuation = (bool)r[name: "IsContinuation"],
                JobType = (int)r[name: "JobType"],
                TargetType = (int)r[name: "TargetType"],
                Target = (string)r[name: "Target"],
                JobStatus = (int)r[name: "JobStatus"],
                DbServer = r[name: "DbServer"] == DBNull.Value
                    ? null
                    : (string)r[name: "DbServer"],
                DbSqlServerInstance =
                    r[name: "DbSqlServerInstance"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerInstance"],
                DbPort =
                    r[name: "DbPort"] != DBNull.Value
                        ? (int?)r[name: "DbPort"]
                        : null,
                DbSqlServerAuthenticationMode =
                    r[name: "DbSqlServerAuthenticationMode"] != DBNull.Value
                        ? (int?)r[name: "DbSqlServerAuthenticationMode"]
                        : null,
                DbSqlServerNetworkProtocol =
                    r[name: "DbSqlServerNetworkProtocol"] != DBNull.Value
                        ? (int?)r[name: "DbSqlServerNetworkProtocol"]
                        : null,
                DbSqlServerBrowserIsActive =
                    r[name: "DbSqlServerBrowserIsActive"] != DBNull.Value
                        ? (bool?)r[name: "DbSqlServerBrowserIsActive"]
                        : null,
                DbSqlServerAdminUser =
                    r[name: "DbSqlServerAdminUser"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerAdminUser"],
                DbSqlServerAdminPassword =
                    r[name: "DbSqlServerAdminPassword"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerAdminPassword"],
                DbSqlServerStandardUser =
                    r[name: "DbSqlServerStandardUser"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerStandardUser"],
                DbSqlServerStandardPassword =
                    r[name: "DbSqlServerStandardPassword"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerStandardPassword"],
                DbSqlServerWindowsAdmins =
                    r[name: "DbSqlServerWindowsAdmins"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerWindowsAdmins"],
                DbSqlServerWindowsStandardUsers =
                    r[name: "DbSqlServerWindowsStandardUsers"] == DBNull.Value
                        ? null
                        : (string)r[name: "DbSqlServerWindowsStandardUsers"],
                DbBackupTime =
                    r[name: "DbBackupTime"] != DBNull.Value
                        ? (TimeSpan?)r[name: "DbBackupTime"]
                        : null,
                DbBackupIntervallHours =
                    r[name: "DbBackupIntervallHours"] != DBNull.Value
                        ? (int?)r[name: "DbBackupIntervallHours"]
                        : null,
                DbBackupRetentionDays =
                    r[name: "DbBackupRetentionDays"] != DBNull.Value
                        ? (int?)r[name: "DbBackupRetentionDays"]
                        : null,
                ServiceHostType = r[name: "ServiceHostType"] != DBNull.Value ? (int?)r[name: "ServiceHostType"] : null,
                ServiceUriHostName = defaultServiceHostName,
                ServiceUriScheme =
                    r[name: "ServiceUriScheme"] == DBNull.Value
                        ? null
                        : (string)r[name: "ServiceUriScheme"],
                // Some are not stored in db because they depend on the actual configuration, e.g. on DefaultServicePort
                ServiceUriPort = DefaultServicePort,
                ServiceUriSslPort = DefaultServiceSslPort,
                AppServiceUriSslPort = DefaultAppServiceUriSslPort,
                SecuredDataServicesPort = DefaultSecuredDataServicesPort,
                HighSecuredAppServicesPort = DefaultHighSecuredAppServicesPort,
                RabbitMqServicePort = DefaultRabbitMqServicePort,
                RabbitMqServerName = null,
                ServiceUriHostHeader =
                    r[name: "ServiceUriHostHeader"] == DBNull.Value
                        ? null
                        : (string)r[name: "ServiceUriHostHeader"],
                ServiceUriRootPath = r[name: "ServiceUriRootPath"] == DBNull.Value
                    ? null
                    : (string)r[name: "ServiceUriRootPath"],
                WindowsServiceUserType =
                    r[name: "WindowsServiceUserType"] != DBNull.Value
                        ? (int?)r[name: "WindowsServiceUserType"]
                        : null,
                WindowsServiceUserName = r[name: "WindowsServiceUserName"] == DBNull.Value
                    ? null
                    : (string)r[name: "WindowsServiceUserName"],
                WindowsServicePassword =
                    r[name: "WindowsServicePassword"] == DBNull.Value
                        ? null
                        : (string)r[name: "WindowsServicePassword"],
                PdataPath = r[name: "PdataPath"] == DBNull.Value
                    ? null
                    : (string)r[name: "PdataPath"],
                PdataShareIsOnNas =
                    r[name: "PdataShareIsOnNas"] != DBNull.Value
                        ? (bool?)r[name: "PdataShareIsOnNas"]
                        : null,
                PdataShareUsers =
                    r[name: "PdataShareUsers"] == DBNull.Value
                        ? null
                        : (string)r[name: "PdataShareUsers"],
                DeploymentPath =
                    r[name: "DeploymentPath"] == DBNull.Value
                        ? null
                        : (string)r[name: "DeploymentPath"],
                DeploymentShareIsOnNas =
                    r[name: "DeploymentShareIsOnNas"] != DBNull.Value
                        ? (bool?)r[name: "DeploymentShareIsOnNas"]
                        : null,
                DeploymentShareUsers =
                    r[name: "DeploymentShareUsers"] == DBNull.Value
                        ? null
                        : (string)r[name: "DeploymentShareUsers"],
                GlobalConfigurationMigrationStatus =
                    (int)r[name: "GlobalConfigurationMigrationStatus"],
                PluginConfigurationMigrationStatus =
                    (int)r[name: "PluginConfigurationMigrationStatus"],
                StationConfigurationMigrationStatus =
                    (int)r[name: "StationConfigurationMigrationStatus"],
                SecurePDataPath = null
            };
        }

        /// <summary>
        /// Would map an item to parameter descriptors for the write path. Instead, every call
        /// throws NotSupportedException whatever the item, including null. Items read through this
        /// helper therefore cannot be turned back into parameters here, and the descriptor based
        /// builders below have nothing to receive from this class.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every call throws before either out value is assigned. A caller that catches
        /// NotSupportedException gets no statement and no parameter list. The descriptor list is
        /// never inspected, so an empty or null list fails the same way as a full one.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement,
            out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws in the same way as the update builder, and neither out value is produced. No
        /// input, whether empty, null or complete, leads to an insert statement. New jobs in this
        /// row layout therefore cannot be written through this helper.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement,
            out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
