/*
 * Maps one result row of a provisioning job query into a ProvisioningJobItem, following the column
 * layout of version 5.1. Each column is looked up by name in the record. Nullable columns go
 * through a DBNull check, and required ones are unboxed directly. Host name, ports and a few other
 * settings come from defaults in the base class, not from the row. Building parameter descriptors
 * and insert or update statements throws NotSupportedException, so this helper is used for reading
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Queries for version 5.1
    /// </summary>
    internal class SqlServerQueryHelper51 : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
    {
        /// <summary>
        /// The record must contain every named column, or the name indexer throws. Casts are exact
        /// unboxing, so each column's SQL type must match the cast: an int column that arrives as
        /// bigint fails the (int) cast even though the value would fit.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            var item = new ProvisioningJobItem();
            // Id, PackageId, VersionId, StartedAt, IsContinuation, JobType, TargetType, Target and
            // JobStatus are cast without a DBNull check, so a NULL in any of them throws
            // InvalidCastException instead of leaving the property empty.
            item.Id = (Guid)r["Id"];
            item.PackageId = (Guid)r["PackageId"];
            // Text columns turn DBNull into a null reference; any other value is cast to string.
            item.Package = r["Package"] == DBNull.Value ? null : (string)r["Package"];
            item.VersionId = (Guid)r["VersionId"];
            item.Version = r["Version"] == DBNull.Value ? null : (string)r["Version"];
            item.Tenant = r["Tenant"] == DBNull.Value ? null : (string)r["Tenant"];
            item.StartedAt = (DateTime)r["StartedAt"];
            item.IsContinuation = (bool)r["IsContinuation"];
            item.JobType = (int)r["JobType"];
            item.TargetType = (int)r["TargetType"];
            item.Target = (string)r["Target"];
            item.JobStatus = (int)r["JobStatus"];

            // database
            item.DbServer = r["DbServer"] == DBNull.Value? null : (string)r["DbServer"];
            item.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? null : (string)r["DbSqlServerInstance"];

            // Nullable value columns follow one pattern: DBNull becomes an empty Nullable, and
            // anything else is unboxed. The (int?)null branch gives both sides of the conditional
            // the type int?.
            item.DbPort = r["DbPort"] != DBNull.Value? (int)r["DbPort"] : (int?)null;
            item.DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] != DBNull.Value 
                ? (int)r["DbSqlServerAuthenticationMode"] 
                : (int?)null;
            item.DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] != DBNull.Value 
                ? (int)r["DbSqlServerNetworkProtocol"] 
                : (int?)null;
            item.DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] != DBNull.Value 
                ? (bool)r["DbSqlServerBrowserIsActive"] 
                : (bool?)null;
            item.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string)r["DbSqlServerAdminUser"];
            item.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string)r["DbSqlServerAdminPassword"];
            item.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string)r["DbSqlServerStandardUser"];
            item.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (string)r["DbSqlServerStandardPassword"];
            item.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string) r["DbSqlServerWindowsAdmins"];
            item.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsStandardUsers"];
            // SqlClient returns SQL time columns as TimeSpan, so the stored backup time is unboxed
            // straight into TimeSpan?.
            item.DbBackupTime = r["DbBackupTime"] != DBNull.Value ? (TimeSpan)r["DbBackupTime"] : (TimeSpan?)null;
            item.DbBackupIntervallHours = r["DbBackupIntervallHours"] != DBNull.Value ? (int)r["DbBackupIntervallHours"] : (int?)null;
            item.DbBackupRetentionDays = r["DbBackupRetentionDays"] != DBNull.Value ? (int)r["DbBackupRetentionDays"] : (int?)null;

            item.ServiceHostType = r["ServiceHostType"] != DBNull.Value ? (int)r["ServiceHostType"] : (int?)null;

            // These settings ignore the row and take base-class defaults, so every item built here
            // gets the same host name and ports whatever the row holds. ServiceUriScheme, between
            // them, is still read from the record.
            item.ServiceUriHostName = defaultServiceHostName;
            item.ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value? null : (string)r["ServiceUriScheme"];
            item.ServiceUriPort = DefaultServicePort;
            item.ServiceUriSslPort = DefaultServiceSslPort;
            item.AppServiceUriSslPort = DefaultAppServiceUriSslPort;
            item.SecuredDataServicesPort = DefaultSecuredDataServicesPort;
            item.HighSecuredAppServicesPort = DefaultHighSecuredAppServicesPort;
            item.RabbitMqServicePort = DefaultRabbitMqServicePort;
            // No column supplies the RabbitMQ server name, so it stays null.
            item.RabbitMqServerName = null;
            item.ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value? null:(string)r["ServiceUriHostHeader"];
            item.ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? null : (string)r["ServiceUriRootPath"];
            item.WindowsServiceUserType = r["WindowsServiceUserType"] != DBNull.Value ? (int)r["WindowsServiceUserType"] : (int?)null;
            item.WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? null : (string)r["WindowsServiceUserName"];
            item.WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? null : (string)r["WindowsServicePassword"];
            item.PdataPath = r["PdataPath"] == DBNull.Value ? null : (string)r["PdataPath"];
            item.PdataShareIsOnNas = r["PdataShareIsOnNas"] != DBNull.Value ? (bool)r["PdataShareIsOnNas"] : (bool?)null;
            item.PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? null : (string)r["PdataShareUsers"];
            item.DeploymentPath = r["DeploymentPath"] == DBNull.Value ? null : (string)r["DeploymentPath"];
            item.DeploymentShareIsOnNas = r["DeploymentShareIsOnNas"] != DBNull.Value ? (bool)r["DeploymentShareIsOnNas"] : (bool?)null;
            item.DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? null : (string)r["DeploymentShareUsers"];
            // The three migration status columns are required like the job fields above: a NULL in
            // any of them throws.
            item.GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"];
            item.PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"];
            item.StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"];
            // SecurePDataPath is not read from the row and is set to null.
            item.SecurePDataPath = null;

            return item;
        }




        /// <summary>
        /// Every call throws NotSupportedException, so no parameter descriptors can be built
        /// through this helper.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every call throws NotSupportedException, so no update statement or parameters are
        /// produced through this helper.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every call throws NotSupportedException, so no insert statement or parameters are
        /// produced through this helper.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
