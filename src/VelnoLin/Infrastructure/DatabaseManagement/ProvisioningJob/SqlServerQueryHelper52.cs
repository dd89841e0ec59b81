/*
 * Reads one provisioning job row from a data record into a ProvisioningJobItem, turning nullable
 * columns into null and taking several service ports from defaults inherited from BaseQueryHelper.
 * All the write-side members of the shared query-helper contract throw NotSupportedException.
 * Creating parameter descriptors and building insert or update statements therefore never produce
 * output here. A caller can use this helper only to read existing rows, each record passed in
 * separately.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Implements the generic helper contract for SqlClient types, so it can be swapped in wherever
    /// an IQueryHelper&lt;SqlParameter, SqlParameterDescriptor&gt; is expected. Only the read
    /// mapping does work; the four Default port values it uses come from BaseQueryHelper.
    /// </summary>
    internal class SqlServerQueryHelper52 : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
    {
        /// <summary>
        /// Looks up each column by name and checks nullable ones against DBNull.Value before
        /// casting. A NULL DbPort becomes null, while a stored 1433 becomes 1433. Id, PackageId,
        /// VersionId, StartedAt, IsContinuation, JobType, TargetType, Target, JobStatus and the
        /// three migration statuses get no such check, so a NULL in any of them throws
        /// InvalidCastException. A column absent from the result set makes the name lookup throw
        /// before the item is built, so the query feeding this record must select every named
        /// column.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Unboxing casts such as (int) and (Guid) need the exact stored type. A bigint or
            // smallint column read as int, or a time column read into anything but TimeSpan,
            // throws here rather than converting.
            // Four service ports are never read from the row; they always take the base class
            // defaults. RabbitMqServerName and SecurePDataPath are always null. Writing to those
            // columns has no effect on the item built here.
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
                DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsAdmins"],
                DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsStandardUsers"],
                DbBackupTime = r["DbBackupTime"] == DBNull.Value ? null : (TimeSpan?)r["DbBackupTime"],
                DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? null : (int?)r["DbBackupIntervallHours"],
                DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? null : (int?)r["DbBackupRetentionDays"],
                ServiceHostType = r["ServiceHostType"] == DBNull.Value ? null : (int?)r["ServiceHostType"],
                ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? null : (string)r["ServiceUriHostName"],
                ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string)r["ServiceUriScheme"],
                ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? null : (int?)r["ServiceUriPort"],
                ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? null : (int?)r["ServiceUriSslPort"],
                AppServiceUriSslPort = DefaultAppServiceUriSslPort,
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
        /// Writing is not supported for this schema version; jobs of this version are only read,
        /// so the write members throw NotSupportedException.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            // The item argument is never inspected, so even a null item ends in
            // NotSupportedException rather than an argument error. No descriptors are produced for
            // the statement builders below.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The descriptor list is never read, and neither out parameter is assigned, because the
        /// throw happens before the method could return normally. A caller that catches the
        /// exception has no statement or parameter list to use.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            // Thrown whatever the input, including an empty or null descriptor list, so updates of
            // jobs read through this helper must go through another helper.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Behaves the same as the update builder: the descriptors are ignored and nothing is
        /// assigned to statement or dbParameters.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            // Unconditional, so no insert statement text is ever produced for this layout.
            throw new NotSupportedException();
        }
    }
}
