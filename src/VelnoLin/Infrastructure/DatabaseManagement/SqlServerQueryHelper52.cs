/*
 * Maps one row of the 5.2 provisioning job schema onto a ProvisioningJobItem. Unlike the 5.0
 * mapping, it reads package, version, tenant, the service host name and the plain and SSL service
 * ports from the record. Package and version ids are required, while their names and the tenant
 * may be null. Only the app service SSL port still comes from a default. The write members throw
 * NotSupportedException, so this helper is used for reads only.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Reads provisioning job items from <see cref="SqlConnection"/> records of version 5.2.
    /// </summary>
    internal partial class SqlServerQueryHelper52 : BaseQueryHelper, IQueryHelper<SqlParameter>
    {
        /// <summary>
        /// The caller must have positioned the reader on a row that exposes every column named
        /// below, or the indexer throws. A DBNull in any required column makes its direct cast
        /// throw InvalidCastException, and the method returns no item.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            var item = new ProvisioningJobItem
            {
                Id = (Guid) r["Id"],
                PackageId = (Guid) r["PackageId"],
                Package = r["Package"] == DBNull.Value ? null : (string) r["Package"],
                VersionId = (Guid) r["VersionId"],
                Version = r["Version"] == DBNull.Value ? null : (string)r["Version"],
                Tenant = r["Tenant"] == DBNull.Value ? null : (string) r["Tenant"],
                StartedAt = (DateTime) r["StartedAt"],
                IsContinuation = (bool) r["IsContinuation"],
                JobType = (int)r["JobType"],
                TargetType = (int)r["TargetType"],
                Target = (string) r["Target"],
                JobStatus = (int)r["JobStatus"]
            };

            item.DbServer = r["DbServer"] == DBNull.Value ? null : (string) r["DbServer"];
            item.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? null : (string) r["DbSqlServerInstance"];
            item.DbPort = r["DbPort"] == DBNull.Value ? null : (int?) r["DbPort"];
            item.DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value ? null : (int?) r["DbSqlServerAuthenticationMode"];
            item.DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value ? null : (int?) r["DbSqlServerNetworkProtocol"];
            // The bool? unboxing needs a bit column. A value of any other stored type throws even
            // when it looks like a flag.
            item.DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value ? null : (bool?) r["DbSqlServerBrowserIsActive"];
            item.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string) r["DbSqlServerAdminUser"];
            item.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string) r["DbSqlServerAdminPassword"];
            item.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string) r["DbSqlServerStandardUser"];
            item.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (string) r["DbSqlServerStandardPassword"];
            item.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string) r["DbSqlServerWindowsAdmins"];
            item.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string) r["DbSqlServerWindowsStandardUsers"];
            item.DbBackupTime = r["DbBackupTime"] == DBNull.Value ? (TimeSpan?)null : (TimeSpan?) r["DbBackupTime"];
            item.DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? null : (int?) r["DbBackupIntervallHours"];
            item.DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? null : (int?) r["DbBackupRetentionDays"];
            item.ServiceHostType = r["ServiceHostType"] == DBNull.Value ? null : (int?) r["ServiceHostType"];
            // The host name and ports now come from the row. A DBNull becomes null rather than
            // falling back to the defaults the 5.0 mapping uses, so code further along sees null
            // for an unset port.
            item.ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? null : (string)r["ServiceUriHostName"];
            item.ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string) r["ServiceUriScheme"];
            item.ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? null : (int?) r["ServiceUriPort"];
            item.ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? null : (int?) r["ServiceUriSslPort"];
            // No app service SSL port is read from the record, so every item gets the same default
            // value.
            item.AppServiceUriSslPort = DefaultAppServiceUriSslPort;
            item.ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value ? null : (string) r["ServiceUriHostHeader"];
            item.ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? null : (string) r["ServiceUriRootPath"];
            item.WindowsServiceUserType = r["WindowsServiceUserType"] == DBNull.Value ? null : (int?) r["WindowsServiceUserType"];
            item.WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? null : (string) r["WindowsServiceUserName"];
            item.WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? null : (string) r["WindowsServicePassword"];
            item.PdataPath = r["PdataPath"] == DBNull.Value ? null : (string) r["PdataPath"];
            item.PdataShareIsOnNas = r["PdataShareIsOnNas"] == DBNull.Value ? null : (bool?) r["PdataShareIsOnNas"];
            item.PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? null : (string) r["PdataShareUsers"];
            item.DeploymentPath = r["DeploymentPath"] == DBNull.Value ? null : (string) r["DeploymentPath"];
            item.DeploymentShareIsOnNas = r["DeploymentShareIsOnNas"] == DBNull.Value ? null : (bool?) r["DeploymentShareIsOnNas"];
            item.DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? null : (string) r["DeploymentShareUsers"];
            // The migration statuses stay required, so a null in any of the three columns throws.
            item.GlobalConfigurationMigrationStatus = (int) r["GlobalConfigurationMigrationStatus"];
            item.PluginConfigurationMigrationStatus = (int) r["PluginConfigurationMigrationStatus"];
            item.StationConfigurationMigrationStatus = (int) r["StationConfigurationMigrationStatus"];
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
        /// Always throws, so updates of jobs in this schema cannot go through this helper.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws, so inserts of jobs in this schema are not supported here either.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
