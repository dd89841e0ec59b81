/*
 * Turns one provisioning-job row, read from an IDataRecord, into a ProvisioningJobItem, while
 * every write-side member of the helper contract throws NotSupportedException. Only the read path
 * does work: a caller passes a positioned record to GetProvisioningJobItemFrom and gets back a
 * filled item. Each column is looked up by name. A few item fields have no column here and are
 * filled from the Default* port members or set to null. No state is kept between calls, so calls
 * need no particular order.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    /// <summary>
    /// Binds the IQueryHelper contract to SqlClient's SqlParameter and to SqlParameterDescriptor.
    /// Of its four members, only the record-to-item mapping returns a value.
    /// </summary>
    internal class SqlServerQueryHelper54_56 : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
    {
        #region Public methods
        /// <summary>
        /// Copies the record field by field into a new item. Nullable columns are compared with
        /// DBNull.Value first and map to null. Required columns are cast directly, so a DBNull
        /// there throws InvalidCastException. Each cast also needs the exact boxed type: a bigint
        /// column arrives as a boxed long, and the (int) cast on it throws.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            var item = new ProvisioningJobItem();

            // Id, PackageId, VersionId, StartedAt, IsContinuation, JobType, TargetType, Target and
            // JobStatus have no DBNull guard. A row with any of them null fails the whole mapping
            // instead of yielding a partial item.
            item.Id = (Guid)r["Id"];
            item.PackageId = (Guid)r["PackageId"];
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
            item.DbServer = r["DbServer"] == DBNull.Value ? null : (string)r["DbServer"];
            item.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? null : (string)r["DbSqlServerInstance"];
            // Unboxing to int? succeeds only for a boxed int. The DBNull test before it turns a
            // missing value into null rather than an exception.
            item.DbPort = r["DbPort"] == DBNull.Value ? null : (int?)r["DbPort"];
            item.DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value ? null : (int?)r["DbSqlServerAuthenticationMode"];
            item.DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value ? null : (int?)r["DbSqlServerNetworkProtocol"];
            item.DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value ? null : (bool?)r["DbSqlServerBrowserIsActive"];
            item.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string)r["DbSqlServerAdminUser"];
            item.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string)r["DbSqlServerAdminPassword"];
            item.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string)r["DbSqlServerStandardUser"];
            item.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (string)r["DbSqlServerStandardPassword"];
            // Unlike the other flag columns, which map DBNull to a null bool?, this one falls back
            // to false. A NULL in the database therefore reads the same as an explicit false.
            item.DbSqlServerIsIntegratedSecurityAvailable = r["DbSqlServerIsIntegratedSecurityAvailable"] == DBNull.Value ? false : (bool)r["DbSqlServerIsIntegratedSecurityAvailable"];
            item.DbSqlServerSeedUser = r["DbSqlServerSeedUser"] == DBNull.Value ? null : (string)r["DbSqlServerSeedUser"];
            item.DbSqlServerSeedPassword = r["DbSqlServerSeedPassword"] == DBNull.Value ? null : (string)r["DbSqlServerSeedPassword"];
            item.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsAdmins"];
            item.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (string)r["DbSqlServerWindowsStandardUsers"];
            item.DbBackupShare = r["DbBackupShare"] == DBNull.Value ? null : (string)r["DbBackupShare"];
            // SqlClient returns a SQL time column as a TimeSpan, which this cast expects. A
            // datetime column would come back as a DateTime and throw here.
            item.DbBackupTime = r["DbBackupTime"] == DBNull.Value ? null : (TimeSpan?)r["DbBackupTime"];
            item.DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? null : (int?)r["DbBackupIntervallHours"];
            item.DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? null : (int?)r["DbBackupRetentionDays"];
            item.ServiceHostType = r["ServiceHostType"] == DBNull.Value ? null : (int?)r["ServiceHostType"];
            item.ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? null : (string)r["ServiceUriHostName"];
            item.ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string)r["ServiceUriScheme"];
            item.ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? null : (int?)r["ServiceUriPort"];
            item.ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? null : (int?)r["ServiceUriSslPort"];
            // These four ports are not read from the record at all. Whatever the row holds, the
            // item gets the Default* values, and RabbitMqServerName is cleared to null.
            item.AppServiceUriSslPort = DefaultAppServiceUriSslPort;
            item.SecuredDataServicesPort = DefaultSecuredDataServicesPort;
            item.HighSecuredAppServicesPort = DefaultHighSecuredAppServicesPort;
            item.RabbitMqServicePort = DefaultRabbitMqServicePort;
            item.RabbitMqServerName = null;
            item.ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value ? null : (string)r["ServiceUriHostHeader"];
            item.ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? null : (string)r["ServiceUriRootPath"];
            item.WindowsServiceUserType = r["WindowsServiceUserType"] == DBNull.Value ? null : (int?)r["WindowsServiceUserType"];
            item.WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? null : (string)r["WindowsServiceUserName"];
            item.WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? null : (string)r["WindowsServicePassword"];
            item.PdataPath = r["PdataPath"] == DBNull.Value ? null : (string)r["PdataPath"];
            item.PdataShareIsOnNas = r["PdataShareIsOnNas"] == DBNull.Value ? null : (bool?)r["PdataShareIsOnNas"];
            item.PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? null : (string)r["PdataShareUsers"];
            item.DeploymentPath = r["DeploymentPath"] == DBNull.Value ? null : (string)r["DeploymentPath"];
            item.DeploymentShareIsOnNas = r["DeploymentShareIsOnNas"] == DBNull.Value ? null : (bool?)r["DeploymentShareIsOnNas"];
            item.DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? null : (string)r["DeploymentShareUsers"];
            // The three migration-status columns are required ints, with the same throw-on-DBNull
            // behaviour as the identity columns above.
            item.GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"];
            item.PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"];
            item.StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"];
            // SecurePDataPath has no column in this mapping, so it is always null on items built
            // here.
            item.SecurePDataPath = null;
            return item;
        }

        /// <summary>
        /// Throws for every input, so no parameter descriptors can be produced from an item through
        /// this helper.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws without touching the out parameters, so callers receive no statement or parameter
        /// list from it.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws like the update builder, so inserting a job item cannot go through this helper.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
