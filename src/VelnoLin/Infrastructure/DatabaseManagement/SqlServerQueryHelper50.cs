/*
 * Maps one row of the 5.0 provisioning job schema onto a ProvisioningJobItem and offers no way to
 * write one back. GetProvisioningJobItemFrom first reads the required job columns, then copies
 * each optional column, turning DBNull into null. Package, version and tenant get fixed values
 * because this mapping reads no columns for them. The service host name and the plain, SSL and app
 * SSL ports also come from defaults rather than from the row. The three write members of
 * IQueryHelper throw NotSupportedException, so an instance of this class can only be used for
 * reading.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Reads provisioning job items from SQL Server records of version 5.0.
    /// </summary>
    internal partial class SqlServerQueryHelper50 : BaseQueryHelper, IQueryHelper<SqlParameter> 
    {
        /// <summary>
        /// These identifiers are written into every item this helper reads and pair with the
        /// package and version name constants below, because this mapping reads no package or
        /// version columns.
        /// </summary>
        private static readonly Guid PackageIdSidexis4 = new Guid("F93CA92F-7C0B-4DA6-8327-CAD1A7F80EA6");
        private static readonly Guid VersionId400 = new Guid("15244C5D-D9ED-40A3-A313-4337FBD0F2D9");
        private const string PACKAGE_NAME_SIDEXIS4 = "SIDEXIS 4";
        private const string TENANT_NAME_DEFAULT = "Default";
        private const string VERSION400 = "4.0.0";

        /// <summary>
        /// Builds one item from the current record, so the caller must already have positioned the
        /// reader on a row. Every column name used below must exist in the record, or the indexer
        /// throws. Required columns are cast directly, so a DBNull in Id, StartedAt,
        /// IsContinuation, JobType, TargetType, Target or JobStatus throws InvalidCastException
        /// instead of producing a partial item.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            var item = new ProvisioningJobItem
            {
                Id = (Guid) r["Id"],
                PackageId = PackageIdSidexis4,
                Package = PACKAGE_NAME_SIDEXIS4,
                VersionId = VersionId400,
                Version = VERSION400,
                Tenant = TENANT_NAME_DEFAULT,
                StartedAt = (DateTime) r["StartedAt"],
                IsContinuation = (bool) r["IsContinuation"],
                JobType = (int)r["JobType"],
                TargetType = (int)r["TargetType"],
                Target = (string) r["Target"],
                JobStatus = (int)r["JobStatus"]
            };
            
            // Each optional column is read twice, once to compare with DBNull.Value and once to
            // cast. The nullable casts unbox, so the stored type must match exactly: an int? cast
            // of a smallint DbPort value throws rather than widening.
            item.DbServer = r["DbServer"] == DBNull.Value ? null : (string) r["DbServer"];
            item.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? null : (string) r["DbSqlServerInstance"];
            item.DbPort = r["DbPort"] == DBNull.Value ? null : (int?) r["DbPort"];
            item.DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value ? null : (int?) r["DbSqlServerAuthenticationMode"];
            item.DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value ? null : (int?) r["DbSqlServerNetworkProtocol"];
            item.DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value ? null : (bool?) r["DbSqlServerBrowserIsActive"];
            item.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string) r["DbSqlServerAdminUser"];
            item.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string) r["DbSqlServerAdminPassword"];
            item.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string) r["DbSqlServerStandardUser"];
            item.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (string) r["DbSqlServerStandardPassword"];
            item.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string) r["DbSqlServerWindowsAdmins"];
            item.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string) r["DbSqlServerWindowsStandardUsers"];
            // A SQL time value arrives as a TimeSpan. Null here means that no backup time is set
            // in the row.
            item.DbBackupTime = r["DbBackupTime"] == DBNull.Value ? (TimeSpan?) null : (TimeSpan?) r["DbBackupTime"];
            item.DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? null : (int?) r["DbBackupIntervallHours"];
            item.DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? null : (int?) r["DbBackupRetentionDays"];
            item.ServiceHostType = r["ServiceHostType"] == DBNull.Value ? null : (int?) r["ServiceHostType"];
            // The host name and the plain and SSL ports are not read from the record. Every item
            // built by this version therefore carries the same defaults, whatever the row holds.
            item.ServiceUriHostName = DefaultServiceHostName;
            item.ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string) r["ServiceUriScheme"];
            item.ServiceUriPort = DefaultServicePort;
            item.ServiceUriSslPort = DefaultServiceSslPort;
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
            // The three migration statuses are required. They are cast without a DBNull check, so
            // a null in any of them throws instead of yielding a default status.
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
        /// Like the member above, this method always throws. Update queries for these jobs have to
        /// be built by some other helper.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method always throws, so inserting a job through the 5.0 mapping is not possible.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
