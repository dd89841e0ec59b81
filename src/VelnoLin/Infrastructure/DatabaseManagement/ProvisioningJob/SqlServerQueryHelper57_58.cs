/*
 * Reads provisioning job rows from a SQL Server data record into ProvisioningJobItem objects and
 * does nothing else. GetProvisioningJobItemFrom copies each column by name onto a new item.
 * Database nulls become null, and several port fields are filled from constants inherited from
 * BaseQueryHelper rather than from the row. The parameter, update and insert members that
 * IQueryHelper requires all throw NotSupportedException, so a caller can read jobs through this
 * helper but cannot write them back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Data.SqlClient;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Implements IQueryHelper for the SqlParameter and SqlParameterDescriptor pair, but only the
    /// mapping from a record to an item is usable.
    /// </summary>
    internal class SqlServerQueryHelper57_58 : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
    {
        /// <summary>
        /// The record must expose every column named below, or the indexer throws before any item
        /// is built. Each nullable column is read twice, once for the DBNull test and once for the
        /// cast. Fourteen columns are cast with no DBNull test: the three Guids, StartedAt,
        /// IsContinuation, JobType, TargetType, Target, JobStatus,
        /// DbSqlServerIsIntegratedSecurityAvailable and the three migration statuses. A null in any
        /// of them throws InvalidCastException. The casts unbox, so the stored type must match
        /// exactly. For example, DbPort holding the int 1433 gives 1433 and DBNull gives null, but
        /// a long or short value throws even when it is not null.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Nullable columns are compared with DBNull.Value before the cast, because casting
            // DBNull to string or to a nullable value type throws rather than giving null.
            // The port settings from the newer schema are never read from the record. They always
            // get the defaults from the base class, and the RabbitMQ server name and the secure
            // pdata path are always null.
            return new ProvisioningJobItem
            {
                Id = (Guid)r["Id"],
                PackageId = (Guid)r["PackageId"],
                Package = r["Package"] == DBNull.Value ? null : (string)r["Package"],
                VersionId = (Guid)r["VersionId"],
                Version = r["Version"] == DBNull.Value ? null : (string)r["Version"],
                Tenant = r["Tenant"] == DBNull.Value ? null : (string)r["Tenant"],
                StartedAt = (DateTime)r["StartedAt"],
                IsContinuation = (bool)r["IsContinuation"],
                JobType = (int)r["JobType"],
                TargetType = (int)r["TargetType"],
                Target = (string)r["Target"],
                JobStatus = (int)r["JobStatus"],
                DbServer = r["DbServer"] == DBNull.Value ? null : (string)r["DbServer"],
                DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? null : (string)r["DbSqlServerInstance"],
                DbPort = r["DbPort"] == DBNull.Value ? null : (int?)r["DbPort"],
                DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value ? null : (int?)r["DbSqlServerAuthenticationMode"],
                DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value ? null : (int?)r["DbSqlServerNetworkProtocol"],
                DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value ? null : (bool?)r["DbSqlServerBrowserIsActive"],
                DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string)r["DbSqlServerAdminUser"],
                DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string)r["DbSqlServerAdminPassword"],
                DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string)r["DbSqlServerStandardUser"],
                DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (string)r["DbSqlServerStandardPassword"],
                DbSqlServerIsIntegratedSecurityAvailable = (bool)r["DbSqlServerIsIntegratedSecurityAvailable"],
                DbSqlServerSeedUser = r["DbSqlServerSeedUser"] == DBNull.Value ? null : (string)r["DbSqlServerSeedUser"],
                DbSqlServerSeedPassword = r["DbSqlServerSeedPassword"] == DBNull.Value ? null : (string)r["DbSqlServerSeedPassword"],
                DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsAdmins"],
                DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsStandardUsers"],
                DbBackupShare = r["DbBackupShare"] == DBNull.Value ? null : (string)r["DbBackupShare"],
                DbBackupTime = r["DbBackupTime"] == DBNull.Value ? null : (TimeSpan?)r["DbBackupTime"],
                DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? null : (int?)r["DbBackupIntervallHours"],
                DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? null : (int?)r["DbBackupRetentionDays"],
                ServiceHostType = r["ServiceHostType"] == DBNull.Value ? null : (int?)r["ServiceHostType"],
                ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? null : (string)r["ServiceUriHostName"],
                ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string)r["ServiceUriScheme"],
                ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? null : (int?)r["ServiceUriPort"],
                ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? null : (int?)r["ServiceUriSslPort"],
                AppServiceUriSslPort = r["AppServiceUriSslPort"] == DBNull.Value ? null : (int?)r["AppServiceUriSslPort"],
                SecuredDataServicesPort = DefaultSecuredDataServicesPort,
                HighSecuredAppServicesPort = DefaultHighSecuredAppServicesPort,
                RabbitMqServicePort = DefaultRabbitMqServicePort,
                RabbitMqServerName = null,
                ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value ? null : (string)r["ServiceUriHostHeader"],
                ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? null : (string)r["ServiceUriRootPath"],
                WindowsServiceUserType = r["WindowsServiceUserType"] == DBNull.Value ? null : (int?)r["WindowsServiceUserType"],
                WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? null : (string)r["WindowsServiceUserName"],
                WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? null : (string)r["WindowsServicePassword"],
                PdataPath = r["PdataPath"] == DBNull.Value ? null : (string)r["PdataPath"],
                PdataShareIsOnNas = r["PdataShareIsOnNas"] == DBNull.Value ? null : (bool?)r["PdataShareIsOnNas"],
                PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? null : (string)r["PdataShareUsers"],
                DeploymentPath = r["DeploymentPath"] == DBNull.Value ? null : (string)r["DeploymentPath"],
                DeploymentShareIsOnNas = r["DeploymentShareIsOnNas"] == DBNull.Value ? null : (bool?)r["DeploymentShareIsOnNas"],
                DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? null : (string)r["DeploymentShareUsers"],
                GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"],
                PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"],
                StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"],
                SecurePDataPath = null
            };
        }

        /// <summary>
        /// Always throws NotSupportedException and ignores item. Code that turns an item into
        /// parameter descriptors cannot go through this helper.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException before either out parameter is assigned. A caller
        /// gets neither a statement nor a parameter list, so no update can be built here.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException in the same way as the update builder. A caller gets
        /// neither a statement nor parameters, so no insert can be built through this helper.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
