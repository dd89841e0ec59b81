/*
 * Maps the current row of a data record onto a new ProvisioningJobItem, using the same columns and
 * casts as SqlServerQueryHelper53 plus DbSqlServerIsIntegratedSecurityAvailable. Like that helper
 * it supports reading only: descriptor extraction and the insert and update builders each throw
 * NotSupportedException. Each call reads just the row the record is on, so the caller moves the
 * reader forward between calls. It keeps no fields; the one value it takes from BaseQueryHelper is
 * DefaultAppServiceUriSslPort.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// The two helpers duplicate every other column mapping line for line, so a column change has
    /// to be made in both, or rows read through one will differ from rows read through the other.
    /// </summary>
    internal class SqlServerQueryHelper54_56 : BaseQueryHelper, IQueryHelper<SqlParameter>
    {
        /// <summary>
        /// Expects a record positioned on a row whose result set has all the named columns,
        /// including DbSqlServerIsIntegratedSecurityAvailable; a result set without that column
        /// fails the lookup for it. Casts unbox to exact types, so an int column returned as Int16
        /// or Int64, or a flag column that does not come back as Boolean, throws
        /// InvalidCastException. Example: a row with DbSqlServerIsIntegratedSecurityAvailable NULL
        /// and DbPort NULL gives false and null. A NULL in Id, StartedAt, Target, JobStatus or a
        /// migration-status column throws, because those casts have no DBNull guard.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // DbSqlServerIsIntegratedSecurityAvailable collapses DBNull to false, because the &&
            // short-circuits before the cast. So null and false read the same, and the property
            // stays non-nullable. AppServiceUriSslPort is not read from the row and always takes
            // the base default.
            // Each call returns a new item with no shared state across rows.
            return new ProvisioningJobItem
            {
                Id = (Guid)r["Id"],
                PackageId = (Guid)r["PackageId"],
                Package = (r["Package"] == DBNull.Value ? null : (String)r["Package"]),
                VersionId = (Guid)r["VersionId"],
                Version = (r["Version"] == DBNull.Value ? null : (String)r["Version"]),
                Tenant = (r["Tenant"] == DBNull.Value ? null : (String)r["Tenant"]),
                StartedAt = (DateTime)r["StartedAt"],
                IsContinuation = (Boolean)r["IsContinuation"],
                JobType = (int)r["JobType"],
                TargetType = (int)r["TargetType"],
                Target = (String)r["Target"],
                JobStatus = (int)r["JobStatus"],
                DbServer = (r["DbServer"] == DBNull.Value ? null : (String)r["DbServer"]),
                DbSqlServerInstance = (r["DbSqlServerInstance"] == DBNull.Value ? null : (String)r["DbSqlServerInstance"]),
                DbPort = (r["DbPort"] == DBNull.Value ? (int?)null : (int)r["DbPort"]),
                DbSqlServerAuthenticationMode = (r["DbSqlServerAuthenticationMode"] == DBNull.Value ? (int?)null : (int)r["DbSqlServerAuthenticationMode"]),
                DbSqlServerNetworkProtocol = (r["DbSqlServerNetworkProtocol"] == DBNull.Value ? (int?)null : (int)r["DbSqlServerNetworkProtocol"]),
                DbSqlServerBrowserIsActive = (r["DbSqlServerBrowserIsActive"] == DBNull.Value ? (bool?)null : (Boolean)r["DbSqlServerBrowserIsActive"]),
                DbSqlServerAdminUser = (r["DbSqlServerAdminUser"] == DBNull.Value ? null : (String)r["DbSqlServerAdminUser"]),
                DbSqlServerAdminPassword = (r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (String)r["DbSqlServerAdminPassword"]),
                DbSqlServerStandardUser = (r["DbSqlServerStandardUser"] == DBNull.Value ? null : (String)r["DbSqlServerStandardUser"]),
                DbSqlServerStandardPassword = (r["DbSqlServerStandardPassword"] == DBNull.Value ? null : (String)r["DbSqlServerStandardPassword"]),
                DbSqlServerIsIntegratedSecurityAvailable = (r["DbSqlServerIsIntegratedSecurityAvailable"] != DBNull.Value && (Boolean)r["DbSqlServerIsIntegratedSecurityAvailable"]),
                DbSqlServerSeedUser = (r["DbSqlServerSeedUser"] == DBNull.Value ? null : (String)r["DbSqlServerSeedUser"]),
                DbSqlServerSeedPassword = (r["DbSqlServerSeedPassword"] == DBNull.Value ? null : (String)r["DbSqlServerSeedPassword"]),
                DbSqlServerWindowsAdmins = (r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (String)r["DbSqlServerWindowsAdmins"]),
                DbSqlServerWindowsStandardUsers = (r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? null : (String)r["DbSqlServerWindowsStandardUsers"]),
                DbBackupShare = (r["DbBackupShare"] == DBNull.Value ? null : (String)r["DbBackupShare"]),
                DbBackupTime = (r["DbBackupTime"] == DBNull.Value ? (TimeSpan?)null : (TimeSpan)r["DbBackupTime"]),
                DbBackupIntervallHours = (r["DbBackupIntervallHours"] == DBNull.Value ? (int?)null : (int)r["DbBackupIntervallHours"]),
                DbBackupRetentionDays = (r["DbBackupRetentionDays"] == DBNull.Value ? (int?)null : (int)r["DbBackupRetentionDays"]),
                ServiceHostType = (r["ServiceHostType"] == DBNull.Value ? (int?)null : (int)r["ServiceHostType"]),
                ServiceUriHostName = (r["ServiceUriHostName"] == DBNull.Value ? null : (String)r["ServiceUriHostName"]),
                ServiceUriScheme = (r["ServiceUriScheme"] == DBNull.Value ? null : (String)r["ServiceUriScheme"]),
                ServiceUriPort = (r["ServiceUriPort"] == DBNull.Value ? (int?)null : (int)r["ServiceUriPort"]),
                ServiceUriSslPort = (r["ServiceUriSslPort"] == DBNull.Value ? (int?)null : (int)r["ServiceUriSslPort"]),
                AppServiceUriSslPort = DefaultAppServiceUriSslPort,
                ServiceUriHostHeader = (r["ServiceUriHostHeader"] == DBNull.Value ? null : (String)r["ServiceUriHostHeader"]),
                ServiceUriRootPath = (r["ServiceUriRootPath"] == DBNull.Value ? null : (String)r["ServiceUriRootPath"]),
                WindowsServiceUserType = (r["WindowsServiceUserType"] == DBNull.Value ? (int?)null : (int)r["WindowsServiceUserType"]),
                WindowsServiceUserName = (r["WindowsServiceUserName"] == DBNull.Value ? null : (String)r["WindowsServiceUserName"]),
                WindowsServicePassword = (r["WindowsServicePassword"] == DBNull.Value ? null : (String)r["WindowsServicePassword"]),
                PdataPath = (r["PdataPath"] == DBNull.Value ? null : (String)r["PdataPath"]),
                PdataShareIsOnNas = (r["PdataShareIsOnNas"] == DBNull.Value ? (bool?)null : (Boolean)r["PdataShareIsOnNas"]),
                PdataShareUsers = (r["PdataShareUsers"] == DBNull.Value ? null : (String)r["PdataShareUsers"]),
                DeploymentPath = (r["DeploymentPath"] == DBNull.Value ? null : (String)r["DeploymentPath"]),
                DeploymentShareIsOnNas = (r["DeploymentShareIsOnNas"] == DBNull.Value ? (bool?)null : (Boolean)r["DeploymentShareIsOnNas"]),
                DeploymentShareUsers = (r["DeploymentShareUsers"] == DBNull.Value ? null : (String)r["DeploymentShareUsers"]),
                GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"],
                PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"],
                StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"]
            };
        }

        /// <summary>
        /// Always throws NotSupportedException without reading item, so a null item surfaces as
        /// that exception, not ArgumentNullException.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds no UPDATE statement or SqlParameter list. The call throws NotSupportedException
        /// before either out parameter is assigned, so callers never reach code that uses them.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out String statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Behaves like the update builder: it throws NotSupportedException for any descriptor
        /// list, null or empty included, and returns no INSERT text.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out String statement, out List<SqlParameter> dbParameters)
        {
            throw new NotSupportedException();
        }
    }
}
