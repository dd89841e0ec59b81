/*
 * Turns one SQL Server row into a ProvisioningJobItem for one fixed column layout, reading each
 * column by name. Nullable columns become null, and the rest are cast straight from the record.
 * The service host name and the three port values do not come from the row. They come from
 * defaults inherited from BaseQueryHelper, so whatever the table holds for them is ignored. The
 * write half of IQueryHelper<SqlParameter> only throws, so this helper can read jobs but never
 * build insert or update statements.
 */
using System.Collections.Generic;
namespace VelnoLin.Infrastructure.DatabaseManagement
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Database specific query builder.
    /// It provides a getter method creating a new <see cref="ProvisioningJobItem"/> based on a IDataRecord.
    /// </summary>
    internal class SqlServerQueryHelper51 : BaseQueryHelper, IQueryHelper<SqlParameter>
    {
        /// <summary>
        /// Every column named here must exist in the record, since an absent name makes the
        /// IDataRecord indexer throw before the item is built. Each cast unboxes the provider
        /// value, so it succeeds only when the stored SQL type maps to exactly that CLR type. For
        /// example, a DbPort int of 1433 becomes 1433 and DBNull becomes null, but a bigint column
        /// would throw InvalidCastException even for a small value.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Nullable columns map DBNull to null; Id, PackageId, VersionId, StartedAt,
            // IsContinuation, JobType, TargetType, Target, JobStatus and the three migration
            // statuses are cast directly, so a DBNull there throws InvalidCastException.
            // The returned item holds stored credentials as plain strings, exactly as read.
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
                ServiceUriHostName = DefaultServiceHostName,
                ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string)r["ServiceUriScheme"],
                ServiceUriPort = DefaultServicePort,
                ServiceUriSslPort = DefaultServiceSslPort,
                AppServiceUriSslPort = DefaultAppServiceUriSslPort,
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

            };
        }

        /// <summary>
        /// Writing is not supported for this schema version; jobs of this version are only read,
        /// so the write members throw NotSupportedException.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            // The exception comes before any descriptor list exists, so a caller that reads a job
            // and then tries to save it fails at this first step.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Because the method throws, statement and dbParameters are never assigned, and the
        /// caller's variables stay definitely unassigned if it catches the exception.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Insert behaves like update. No SQL text or parameter list is produced, so nothing
        /// reaches the database through this helper.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
