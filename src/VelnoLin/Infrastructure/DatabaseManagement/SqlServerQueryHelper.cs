/*
 * Converts rows of the dbo.ProvisioningJob table into ProvisioningJobItem objects and back, and
 * builds the parameterized INSERT and UPDATE text for that table. Reading copies each column from
 * an IDataRecord into a new item and turns DBNull into null. Writing takes two steps:
 * GetParameterDescriptorsFrom flattens an item into an ordered list of name, SqlDbType and value
 * descriptors, and then BuildInsertJobItemQuery or BuildUpdateJobItemQuery turns any such list
 * into statement text with matching SqlParameter objects. Each descriptor name is used as both the
 * column name and the parameter name, so the methods agree only while those names match the
 * table's columns.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Knows the concrete strucutre of the ProvisioningJob table of a given instance,
    /// generates statements and SqlParameters from parameter descriptors and transform a table record into an entity instance and vice versa.
    /// </summary>
    internal class SqlServerQueryHelper : BaseQueryHelper, IQueryHelper<SqlParameter>
    {
        /// <summary>
        /// Builds one ProvisioningJobItem from the current row of a reader, looking up every value
        /// by column name. The row must therefore contain every column named here, or the name
        /// lookup fails before any item is returned.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Columns read with a plain cast (Id, PackageId, VersionId, StartedAt, IsContinuation,
            // JobType, TargetType, Target, JobStatus, DbSqlServerIsIntegratedSecurityAvailable and
            // the three migration statuses) are expected to be non-null: DBNull there throws
            // InvalidCastException. Every other column is first compared with DBNull.Value. A
            // boxed int such as 1433 unboxes directly to int? 1433, and DBNull becomes null.
            return new ProvisioningJobItem
            {
                Id = (Guid)r["Id"],
                PackageId = (Guid)r["PackageId"],
                Package = (r["Package"] == DBNull.Value) ? null : (string)r["Package"],
                VersionId = (Guid)r["VersionId"],
                Version = (r["Version"] == DBNull.Value) ? null : (string)r["Version"],
                Tenant = (r["Tenant"] == DBNull.Value) ? null : (string)r["Tenant"],
                StartedAt = (DateTime)r["StartedAt"],
                IsContinuation = (bool)r["IsContinuation"],
                JobType = (int)r["JobType"],
                TargetType = (int)r["TargetType"],
                Target = (string)r["Target"],
                JobStatus = (int)r["JobStatus"],
                DbServer = (r["DbServer"] == DBNull.Value) ? null : (string)r["DbServer"],
                DbSqlServerInstance = (r["DbSqlServerInstance"] == DBNull.Value) ? null : (string)r["DbSqlServerInstance"],
                DbPort = (r["DbPort"] == DBNull.Value) ? (int?)null : (int?)r["DbPort"],
                DbSqlServerAuthenticationMode = (r["DbSqlServerAuthenticationMode"] == DBNull.Value) ? (int?)null : (int?)r["DbSqlServerAuthenticationMode"],
                DbSqlServerNetworkProtocol = (r["DbSqlServerNetworkProtocol"] == DBNull.Value) ? (int?)null : (int?)r["DbSqlServerNetworkProtocol"],
                DbSqlServerBrowserIsActive = (r["DbSqlServerBrowserIsActive"] == DBNull.Value) ? (bool?)null : (bool?)r["DbSqlServerBrowserIsActive"],
                DbSqlServerAdminUser = (r["DbSqlServerAdminUser"] == DBNull.Value) ? null : (string)r["DbSqlServerAdminUser"],
                DbSqlServerAdminPassword = (r["DbSqlServerAdminPassword"] == DBNull.Value) ? null : (string)r["DbSqlServerAdminPassword"],
                DbSqlServerStandardUser = (r["DbSqlServerStandardUser"] == DBNull.Value) ? null : (string)r["DbSqlServerStandardUser"],
                DbSqlServerStandardPassword = (r["DbSqlServerStandardPassword"] == DBNull.Value) ? null : (string)r["DbSqlServerStandardPassword"],
                DbSqlServerIsIntegratedSecurityAvailable = (bool)r["DbSqlServerIsIntegratedSecurityAvailable"],
                DbSqlServerSeedUser = (r["DbSqlServerSeedUser"] == DBNull.Value) ? null : (string)r["DbSqlServerSeedUser"],
                DbSqlServerSeedPassword = (r["DbSqlServerSeedPassword"] == DBNull.Value) ? null : (string)r["DbSqlServerSeedPassword"],
                DbSqlServerWindowsAdmins = (r["DbSqlServerWindowsAdmins"] == DBNull.Value) ? null : (string)r["DbSqlServerWindowsAdmins"],
                DbSqlServerWindowsStandardUsers = (r["DbSqlServerWindowsStandardUsers"] == DBNull.Value) ? null : (string)r["DbSqlServerWindowsStandardUsers"],
                DbBackupShare = (r["DbBackupShare"] == DBNull.Value) ? null : (string)r["DbBackupShare"],
                DbBackupTime = (r["DbBackupTime"] == DBNull.Value) ? (TimeSpan?)null : (TimeSpan?)r["DbBackupTime"],
                DbBackupIntervallHours = (r["DbBackupIntervallHours"] == DBNull.Value) ? (int?)null : (int?)r["DbBackupIntervallHours"],
                DbBackupRetentionDays = (r["DbBackupRetentionDays"] == DBNull.Value) ? (int?)null : (int?)r["DbBackupRetentionDays"],
                ServiceHostType = (r["ServiceHostType"] == DBNull.Value) ? (int?)null : (int?)r["ServiceHostType"],
                ServiceUriHostName = (r["ServiceUriHostName"] == DBNull.Value) ? null : (string)r["ServiceUriHostName"],
                ServiceUriScheme = (r["ServiceUriScheme"] == DBNull.Value) ? null : (string)r["ServiceUriScheme"],
                ServiceUriPort = (r["ServiceUriPort"] == DBNull.Value) ? (int?)null : (int?)r["ServiceUriPort"],
                ServiceUriSslPort = (r["ServiceUriSslPort"] == DBNull.Value) ? (int?)null : (int?)r["ServiceUriSslPort"],
                AppServiceUriSslPort = (r["AppServiceUriSslPort"] == DBNull.Value) ? (int?)null : (int?)r["AppServiceUriSslPort"],
                ServiceUriHostHeader = (r["ServiceUriHostHeader"] == DBNull.Value) ? null : (string)r["ServiceUriHostHeader"],
                ServiceUriRootPath = (r["ServiceUriRootPath"] == DBNull.Value) ? null : (string)r["ServiceUriRootPath"],
                WindowsServiceUserType = (r["WindowsServiceUserType"] == DBNull.Value) ? (int?)null : (int?)r["WindowsServiceUserType"],
                WindowsServiceUserName = (r["WindowsServiceUserName"] == DBNull.Value) ? null : (string)r["WindowsServiceUserName"],
                WindowsServicePassword = (r["WindowsServicePassword"] == DBNull.Value) ? null : (string)r["WindowsServicePassword"],
                PdataPath = (r["PdataPath"] == DBNull.Value) ? null : (string)r["PdataPath"],
                PdataShareIsOnNas = (r["PdataShareIsOnNas"] == DBNull.Value) ? (bool?)null : (bool?)r["PdataShareIsOnNas"],
                PdataShareUsers = (r["PdataShareUsers"] == DBNull.Value) ? null : (string)r["PdataShareUsers"],
                DeploymentPath = (r["DeploymentPath"] == DBNull.Value) ? null : (string)r["DeploymentPath"],
                DeploymentShareIsOnNas = (r["DeploymentShareIsOnNas"] == DBNull.Value) ? (bool?)null : (bool?)r["DeploymentShareIsOnNas"],
                DeploymentShareUsers = (r["DeploymentShareUsers"] == DBNull.Value) ? null : (string)r["DeploymentShareUsers"],
                GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"],
                PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"],
                StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"],
            };
        }

        /// <summary>
        /// Flattens an item into one descriptor per column, in the same column set that
        /// GetProvisioningJobItemFrom reads. A row written from this list can therefore be read
        /// back into an equal item. The list can go unchanged to either query builder, or be
        /// trimmed first to change fewer columns.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            // Null reference-type and empty nullable values become DBNull.Value, because ADO.NET
            // sends DBNull as SQL NULL. Nullable values that hold something are boxed as their
            // inner type, so a DbPort of 1433 becomes a boxed int 1433 and a null DbPort becomes
            // DBNull.Value. Target and the other non-nullable members are passed as they are.
            return new List<SqlParameterDescriptor>
            {
                 new SqlParameterDescriptor { DbType = SqlDbType.UniqueIdentifier, Name = "Id", Value = item.Id },
                 new SqlParameterDescriptor { DbType = SqlDbType.UniqueIdentifier, Name = "PackageId", Value = item.PackageId },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "Package", Value = item.Package ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.UniqueIdentifier, Name = "VersionId", Value = item.VersionId },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "Version", Value = item.Version ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "Tenant", Value = item.Tenant ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.DateTime, Name = "StartedAt", Value = item.StartedAt },
                 new SqlParameterDescriptor { DbType = SqlDbType.Bit, Name = "IsContinuation", Value = item.IsContinuation },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "JobType", Value = item.JobType },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "TargetType", Value = item.TargetType },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "Target", Value = item.Target },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "JobStatus", Value = item.JobStatus },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbServer", Value = item.DbServer ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerInstance", Value = item.DbSqlServerInstance ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "DbPort", Value =  item.DbPort.HasValue ? (object)item.DbPort : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "DbSqlServerAuthenticationMode", Value = item.DbSqlServerAuthenticationMode.HasValue ? (object)item.DbSqlServerAuthenticationMode : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "DbSqlServerNetworkProtocol" , Value = item.DbSqlServerNetworkProtocol.HasValue ? (object)item.DbSqlServerNetworkProtocol : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Bit, Name = "DbSqlServerBrowserIsActive", Value = item.DbSqlServerBrowserIsActive.HasValue ? (object)item.DbSqlServerBrowserIsActive : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerAdminUser", Value = item.DbSqlServerAdminUser ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerAdminPassword", Value = item.DbSqlServerAdminPassword ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerStandardUser", Value = item.DbSqlServerStandardUser ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerStandardPassword", Value = item.DbSqlServerStandardPassword ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Bit, Name = "DbSqlServerIsIntegratedSecurityAvailable", Value = item.DbSqlServerIsIntegratedSecurityAvailable },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerSeedUser", Value = item.DbSqlServerSeedUser ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerSeedPassword", Value = item.DbSqlServerSeedPassword ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerWindowsAdmins", Value = item.DbSqlServerWindowsAdmins ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbSqlServerWindowsStandardUsers", Value = item.DbSqlServerWindowsStandardUsers ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DbBackupShare", Value = item.DbBackupShare ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Time, Name = "DbBackupTime", Value = item.DbBackupTime.HasValue ? (object)item.DbBackupTime : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "DbBackupIntervallHours", Value = item.DbBackupIntervallHours.HasValue ? (object)item.DbBackupIntervallHours : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "DbBackupRetentionDays", Value = item.DbBackupRetentionDays.HasValue ? (object)item.DbBackupRetentionDays : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "ServiceHostType", Value = item.ServiceHostType.HasValue ? (object)item.ServiceHostType : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "ServiceUriHostName", Value = item.ServiceUriHostName ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "ServiceUriScheme", Value = item.ServiceUriScheme ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "ServiceUriPort", Value = item.ServiceUriPort.HasValue ? (object)item.ServiceUriPort : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "ServiceUriSslPort", Value = item.ServiceUriSslPort.HasValue ? (object)item.ServiceUriSslPort : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "AppServiceUriSslPort", Value = item.AppServiceUriSslPort.HasValue ? (object)item.AppServiceUriSslPort : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "ServiceUriHostHeader", Value = item.ServiceUriHostHeader ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "ServiceUriRootPath", Value = item.ServiceUriRootPath ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "WindowsServiceUserType", Value = item.WindowsServiceUserType.HasValue ? (object)item.WindowsServiceUserType : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "WindowsServiceUserName", Value = item.WindowsServiceUserName ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "WindowsServicePassword", Value = item.WindowsServicePassword ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "PdataPath", Value = item.PdataPath ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Bit, Name = "PdataShareIsOnNas", Value = item.PdataShareIsOnNas.HasValue ? (object)item.PdataShareIsOnNas : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "PdataShareUsers", Value = item.PdataShareUsers ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DeploymentPath", Value = item.DeploymentPath ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Bit, Name = "DeploymentShareIsOnNas", Value = item.DeploymentShareIsOnNas.HasValue ? (object)item.DeploymentShareIsOnNas : (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.NVarChar, Name = "DeploymentShareUsers", Value = item.DeploymentShareUsers ?? (object)DBNull.Value },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "GlobalConfigurationMigrationStatus", Value = item.GlobalConfigurationMigrationStatus },
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "PluginConfigurationMigrationStatus", Value = item.PluginConfigurationMigrationStatus},
                 new SqlParameterDescriptor { DbType = SqlDbType.Int, Name = "StationConfigurationMigrationStatus", Value = item.StationConfigurationMigrationStatus }
            };
        }

        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> sqlParameters)
        {
            // The SET clause is built up here one "name=@name," piece per descriptor.
            string columnsStatement = string.Empty;
            // The output list is sized to the descriptor count, because each descriptor adds
            // exactly one parameter.
            sqlParameters = new List<SqlParameter>(parameterDescriptors.Count);

            // Descriptor order decides the column order in SET and the order of the parameters.
            // SQL Server binds the parameters by name, so the order does not change the result.
            foreach (var desc in parameterDescriptors)
            {
                // For descriptors Id and JobStatus, this line first appends "Id=@Id," and then
                // "JobStatus=@JobStatus,", giving "Id=@Id,JobStatus=@JobStatus,".
                columnsStatement += $"{desc.Name}=@{desc.Name},";
                // The parameter copies the name, type and value of the descriptor, so a DBNull
                // value from GetParameterDescriptorsFrom writes NULL to that column.
                sqlParameters.Add(new SqlParameter
                {
                    ParameterName = desc.Name,
                    SqlDbType = desc.DbType,
                    Value = desc.Value
                });
            }
            // Drops the trailing comma left by the loop, so "Id=@Id,JobStatus=@JobStatus," becomes
            // "Id=@Id,JobStatus=@JobStatus". With an empty descriptor list the string is empty,
            // Remove gets -1 and throws ArgumentOutOfRangeException, so at least one descriptor is
            // required.
            columnsStatement = columnsStatement.Remove(columnsStatement.Length - 1);

            // With the example list this gives "UPDATE dbo.ProvisioningJob SET
            // Id=@Id,JobStatus=@JobStatus WHERE Id=@Id". The parts are joined with spaces so the
            // keywords stay separate.
            statement =
            "UPDATE dbo.ProvisioningJob " +
            $"SET {columnsStatement} " +
            "WHERE Id=@Id";
        }

        /// <summary>
        /// Produces an INSERT into dbo.ProvisioningJob whose column list and VALUES list come from
        /// the same descriptors in the same order. Any table column not in the list is left to the
        /// database for the new row.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> sqlParameters)
        {
            // This string holds the column-name list, built as "name," per descriptor.
            string columnsStatement = string.Empty;
            // This string holds the placeholder list, built as "@name," per descriptor. It must
            // stay in step with the column list so that each value lands in its own column.
            string parameterStatement = string.Empty;
            // One SqlParameter is added per descriptor, so the output list is sized to the
            // descriptor count.
            sqlParameters = new List<SqlParameter>(parameterDescriptors.Count);

            // One pass fills both lists and the parameters, which keeps the position of each
            // column equal to the position of its placeholder.
            foreach (var desc in parameterDescriptors)
            {
                // For descriptors Id and Tenant, this builds "Id,Tenant," across the two
                // iterations.
                columnsStatement += $"{desc.Name},";
                // For the same descriptors, this builds "@Id,@Tenant,", one placeholder per column
                // in the same order.
                parameterStatement += $"@{desc.Name},";
                // The parameter names match the placeholders added above, so every @name in VALUES
                // has a supplied value, or DBNull for NULL.
                sqlParameters.Add(new SqlParameter
                {
                    ParameterName = desc.Name,
                    SqlDbType = desc.DbType,
                    Value = desc.Value
                });
            }
            // Drops the trailing comma from the column list. An empty descriptor list makes
            // Remove(-1) throw ArgumentOutOfRangeException, so at least one descriptor is needed
            // here too.
            columnsStatement = columnsStatement.Remove(columnsStatement.Length - 1);
            // Drops the trailing comma from the placeholder list, which ends with a comma exactly
            // when the column list does.
            parameterStatement = parameterStatement.Remove(parameterStatement.Length - 1);

            // With the example list this gives "INSERT INTO dbo.ProvisioningJob (Id,Tenant) VALUES
            // (@Id,@Tenant)".
            statement =
            "INSERT INTO dbo.ProvisioningJob " +
            $"({columnsStatement}) VALUES ({parameterStatement})";
        }
    }
}
