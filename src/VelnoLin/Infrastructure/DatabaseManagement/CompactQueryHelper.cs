/*
 * Maps provisioning job rows between an SQL Server Compact table named ProvisioningJob and
 * ProvisioningJobItem objects. A row is read from an IDataRecord by column name, with DBNull
 * turned into null. In the other direction, an item is flattened into named, typed parameter
 * descriptors, and the two Build methods turn that descriptor list into a parameterized UPDATE or
 * INSERT statement plus matching SqlCeParameter objects. Each descriptor name serves as both the
 * column name and the parameter name, so the names in GetParameterDescriptorsFrom must match the
 * table's columns. Backup times are stored as DateTime values on a fixed date and converted to and
 * from TimeSpan by the two private helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// The SqlCeParameter type argument ties this helper to the SQL Server Compact provider. Every
    /// statement it builds targets the ProvisioningJob table.
    /// </summary>
    internal class CompactQueryHelper : BaseQueryHelper, IQueryHelper<SqlCeParameter>
    {
        #region IQueryHelper<SqlCeParameter> Members

        /// <summary>
        /// Reads every column by name, so column order in the result set does not matter, but each
        /// named column must exist in the record. Direct casts are unboxing conversions, so each
        /// stored value must be of exactly the cast type. For example, a JobType column that comes
        /// back as a long rather than an int makes (int) throw InvalidCastException.
        /// </summary>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Columns read without a DBNull check (Id, PackageId, VersionId, StartedAt,
            // IsContinuation, JobType, TargetType, Target, JobStatus,
            // DbSqlServerIsIntegratedSecurityAvailable and the three migration statuses) throw
            // InvalidCastException if the row holds NULL. Every other column becomes null or an
            // empty Nullable on NULL. Each nullable column is looked up twice through the indexer,
            // once for the test and once for the value. DbBackupTime is stored as a DateTime and
            // keeps only its time of day through DateTime2TimeSpan.
            return new ProvisioningJobItem
                {
                    Id = (Guid) r["Id"],
                    PackageId = (Guid) r["PackageId"],
                    Package = r["Package"] == DBNull.Value ? null : (string) r["Package"],
                    VersionId = (Guid) r["VersionId"],
                    Version = r["Version"] == DBNull.Value ? null : (string) r["Version"],
                    Tenant = r["Tenant"] == DBNull.Value ? null : (string) r["Tenant"],
                    StartedAt = (DateTime) r["StartedAt"],
                    IsContinuation = (bool) r["IsContinuation"],
                    JobType = (int) r["JobType"],
                    TargetType = (int) r["TargetType"],
                    Target = (string) r["Target"],
                    JobStatus = (int) r["JobStatus"],
                    DbServer = r["DbServer"] == DBNull.Value ? null : (string) r["DbServer"],
                    DbSqlServerInstance =
                        r["DbSqlServerInstance"] == DBNull.Value ? null : (string) r["DbSqlServerInstance"],
                    DbPort = r["DbPort"] == DBNull.Value ? (int?) null : (int) r["DbPort"],
                    DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value
                                                        ? (int?) null
                                                        : (int) r["DbSqlServerAuthenticationMode"],
                    DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value
                                                     ? (int?) null
                                                     : (int) r["DbSqlServerNetworkProtocol"],
                    DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value
                                                     ? (bool?) null
                                                     : (bool) r["DbSqlServerBrowserIsActive"],
                    DbSqlServerAdminUser =
                        r["DbSqlServerAdminUser"] == DBNull.Value ? null : (string) r["DbSqlServerAdminUser"],
                    DbSqlServerAdminPassword =
                        r["DbSqlServerAdminPassword"] == DBNull.Value ? null : (string) r["DbSqlServerAdminPassword"],
                    DbSqlServerStandardUser =
                        r["DbSqlServerStandardUser"] == DBNull.Value ? null : (string) r["DbSqlServerStandardUser"],
                    DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value
                                                      ? null
                                                      : (string) r["DbSqlServerStandardPassword"],
                    DbSqlServerIsIntegratedSecurityAvailable = (bool) r["DbSqlServerIsIntegratedSecurityAvailable"],
                    DbSqlServerSeedUser =
                        r["DbSqlServerSeedUser"] == DBNull.Value ? null : (string) r["DbSqlServerSeedUser"],
                    DbSqlServerSeedPassword =
                        r["DbSqlServerSeedPassword"] == DBNull.Value ? null : (string) r["DbSqlServerSeedPassword"],
                    DbSqlServerWindowsAdmins =
                        r["DbSqlServerWindowsAdmins"] == DBNull.Value ? null : (string) r["DbSqlServerWindowsAdmins"],
                    DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value
                                                          ? null
                                                          : (string) r["DbSqlServerWindowsStandardUsers"],
                    DbBackupShare = r["DbBackupShare"] == DBNull.Value ? null : (string) r["DbBackupShare"],
                    DbBackupTime =
                        r["DbBackupTime"] == DBNull.Value ? (TimeSpan?) null : DateTime2TimeSpan((DateTime) r["DbBackupTime"]),
                    DbBackupIntervallHours =
                        r["DbBackupIntervallHours"] == DBNull.Value ? (int?) null : (int) r["DbBackupIntervallHours"],
                    DbBackupRetentionDays =
                        r["DbBackupRetentionDays"] == DBNull.Value ? (int?) null : (int) r["DbBackupRetentionDays"],
                    ServiceHostType = r["ServiceHostType"] == DBNull.Value ? (int?) null : (int) r["ServiceHostType"],
                    ServiceUriHostName =
                        r["ServiceUriHostName"] == DBNull.Value ? null : (string) r["ServiceUriHostName"],
                    ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? null : (string) r["ServiceUriScheme"],
                    ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? (int?) null : (int) r["ServiceUriPort"],
                    ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? (int?) null : (int) r["ServiceUriSslPort"],
                    AppServiceUriSslPort = r["AppServiceUriSslPort"] == DBNull.Value ? (int?)null : (int)r["AppServiceUriSslPort"],
                    ServiceUriHostHeader =
                        r["ServiceUriHostHeader"] == DBNull.Value ? null : (string) r["ServiceUriHostHeader"],
                    ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? null : (string) r["ServiceUriRootPath"],
                    WindowsServiceUserType =
                        r["WindowsServiceUserType"] == DBNull.Value ? (int?) null : (int) r["WindowsServiceUserType"],
                    WindowsServiceUserName =
                        r["WindowsServiceUserName"] == DBNull.Value ? null : (string) r["WindowsServiceUserName"],
                    WindowsServicePassword =
                        r["WindowsServicePassword"] == DBNull.Value ? null : (string) r["WindowsServicePassword"],
                    PdataPath = r["PdataPath"] == DBNull.Value ? null : (string) r["PdataPath"],
                    PdataShareIsOnNas =
                        r["PdataShareIsOnNas"] == DBNull.Value ? (bool?) null : (bool) r["PdataShareIsOnNas"],
                    PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? null : (string) r["PdataShareUsers"],
                    DeploymentPath = r["DeploymentPath"] == DBNull.Value ? null : (string) r["DeploymentPath"],
                    DeploymentShareIsOnNas =
                        r["DeploymentShareIsOnNas"] == DBNull.Value ? (bool?) null : (bool) r["DeploymentShareIsOnNas"],
                    DeploymentShareUsers =
                        r["DeploymentShareUsers"] == DBNull.Value ? null : (string) r["DeploymentShareUsers"],
                    GlobalConfigurationMigrationStatus = (int) r["GlobalConfigurationMigrationStatus"],
                    PluginConfigurationMigrationStatus = (int) r["PluginConfigurationMigrationStatus"],
                    StationConfigurationMigrationStatus = (int) r["StationConfigurationMigrationStatus"]
                };
        }

        /// <summary>
        /// Builds one descriptor per ProvisioningJobItem column, using the same names
        /// GetProvisioningJobItemFrom reads, so a row written through these descriptors can be read
        /// back by that method. The returned list is the input that BuildUpdateJobItemQuery and
        /// BuildInsertJobItemQuery expect. It includes Id, which the UPDATE statement's WHERE
        /// clause needs as a parameter. List order only sets the column order in the generated
        /// INSERT, because values are matched by name.
        /// </summary>
        public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            // Null reference values are replaced by DBNull.Value so the parameter carries SQL
            // NULL. Nullable value types are checked with HasValue: when a value is present, the
            // cast to object boxes the underlying int or bool, otherwise DBNull.Value is used.
            // DbBackupTime is converted with TimeSpan2DateTime to fit the DateTime column type.
            // Non-nullable members and Target are passed as they are.
            return new List<SqlParameterDescriptor>
                {
                    new SqlParameterDescriptor {DbType = SqlDbType.UniqueIdentifier, Name = "Id", Value = item.Id},
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.UniqueIdentifier, Name = "PackageId", Value = item.PackageId},
                    new SqlParameterDescriptor {DbType = SqlDbType.NVarChar, Name = "Package", Value = item.Package ?? (object) DBNull.Value},
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.UniqueIdentifier, Name = "VersionId", Value = item.VersionId},
                    new SqlParameterDescriptor {DbType = SqlDbType.NVarChar, Name = "Version", Value = item.Version ?? (object) DBNull.Value},
                    new SqlParameterDescriptor {DbType = SqlDbType.NVarChar, Name = "Tenant", Value = item.Tenant ?? (object) DBNull.Value},
                    new SqlParameterDescriptor {DbType = SqlDbType.DateTime, Name = "StartedAt", Value = item.StartedAt},
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.Bit, Name = "IsContinuation", Value = item.IsContinuation},
                    new SqlParameterDescriptor {DbType = SqlDbType.Int, Name = "JobType", Value = item.JobType},
                    new SqlParameterDescriptor {DbType = SqlDbType.Int, Name = "TargetType", Value = item.TargetType},
                    new SqlParameterDescriptor {DbType = SqlDbType.NVarChar, Name = "Target", Value = item.Target},
                    new SqlParameterDescriptor {DbType = SqlDbType.Int, Name = "JobStatus", Value = item.JobStatus},
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.NVarChar, Name = "DbServer", Value = item.DbServer ?? (object) DBNull.Value},
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerInstance",
                            Value = item.DbSqlServerInstance ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.Int, Name = "DbPort", Value = item.DbPort.HasValue ? (object) item.DbPort : DBNull.Value},
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "DbSqlServerAuthenticationMode",
                            Value =
                                item.DbSqlServerAuthenticationMode.HasValue
                                    ? (object) item.DbSqlServerAuthenticationMode
                                    : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "DbSqlServerNetworkProtocol",
                            Value =
                                item.DbSqlServerNetworkProtocol.HasValue
                                    ? (object) item.DbSqlServerNetworkProtocol
                                    : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Bit, Name = "DbSqlServerBrowserIsActive",
                            Value =
                                item.DbSqlServerBrowserIsActive.HasValue
                                    ? (object) item.DbSqlServerBrowserIsActive
                                    : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerAdminUser",
                            Value = item.DbSqlServerAdminUser ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerAdminPassword",
                            Value = item.DbSqlServerAdminPassword ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerStandardUser",
                            Value = item.DbSqlServerStandardUser ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerStandardPassword",
                            Value = item.DbSqlServerStandardPassword ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Bit, Name = "DbSqlServerIsIntegratedSecurityAvailable",
                            Value = item.DbSqlServerIsIntegratedSecurityAvailable
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerSeedUser",
                            Value = item.DbSqlServerSeedUser ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerSeedPassword",
                            Value = item.DbSqlServerSeedPassword ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerWindowsAdmins",
                            Value = item.DbSqlServerWindowsAdmins ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DbSqlServerWindowsStandardUsers",
                            Value = item.DbSqlServerWindowsStandardUsers ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.NVarChar, Name = "DbBackupShare", Value = item.DbBackupShare ?? (object) DBNull.Value},
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.DateTime,
                            Name = "DbBackupTime",
                            Value = item.DbBackupTime == null ? (object) DBNull.Value : TimeSpan2DateTime(item.DbBackupTime.Value)
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "DbBackupIntervallHours",
                            Value = item.DbBackupIntervallHours.HasValue ? (object) item.DbBackupIntervallHours : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "DbBackupRetentionDays",
                            Value = item.DbBackupRetentionDays.HasValue ? (object) item.DbBackupRetentionDays : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "ServiceHostType",
                            Value = item.ServiceHostType.HasValue ? (object) item.ServiceHostType : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "ServiceUriHostName",
                            Value = item.ServiceUriHostName ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "ServiceUriScheme",
                            Value = item.ServiceUriScheme ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "ServiceUriPort",
                            Value = item.ServiceUriPort.HasValue ? (object) item.ServiceUriPort : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "ServiceUriSslPort",
                            Value = item.ServiceUriSslPort.HasValue ? (object) item.ServiceUriSslPort : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "AppServiceUriSslPort",
                            Value = item.AppServiceUriSslPort.HasValue ? (object) item.AppServiceUriSslPort : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "ServiceUriHostHeader",
                            Value = item.ServiceUriHostHeader ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "ServiceUriRootPath",
                            Value = item.ServiceUriRootPath ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "WindowsServiceUserType",
                            Value = item.WindowsServiceUserType.HasValue ? (object) item.WindowsServiceUserType : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "WindowsServiceUserName",
                            Value = item.WindowsServiceUserName ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "WindowsServicePassword",
                            Value = item.WindowsServicePassword ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {DbType = SqlDbType.NVarChar, Name = "PdataPath", Value = item.PdataPath ?? (object) DBNull.Value},
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Bit, Name = "PdataShareIsOnNas",
                            Value = item.PdataShareIsOnNas.HasValue ? (object) item.PdataShareIsOnNas : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "PdataShareUsers",
                            Value = item.PdataShareUsers ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DeploymentPath",
                            Value = item.DeploymentPath ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Bit, Name = "DeploymentShareIsOnNas",
                            Value = item.DeploymentShareIsOnNas.HasValue ? (object) item.DeploymentShareIsOnNas : DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.NVarChar, Name = "DeploymentShareUsers",
                            Value = item.DeploymentShareUsers ?? (object) DBNull.Value
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "GlobalConfigurationMigrationStatus",
                            Value = item.GlobalConfigurationMigrationStatus
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "PluginConfigurationMigrationStatus",
                            Value = item.PluginConfigurationMigrationStatus
                        },
                    new SqlParameterDescriptor
                        {
                            DbType = SqlDbType.Int, Name = "StationConfigurationMigrationStatus",
                            Value = item.StationConfigurationMigrationStatus
                        }
                };
        }

        public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlCeParameter> sqlParameters)
        {
            // Accumulates "name=@name," fragments. The trailing comma is removed after the loop.
            string setClause = string.Empty;
            // Sized to the descriptor count, since exactly one parameter is added per descriptor.
            sqlParameters = new List<SqlCeParameter>(parameterDescriptors.Count);

            // Descriptor names go into the SQL text unchanged, while values only travel as
            // parameters. Each name therefore has to be a valid column identifier.
            foreach(SqlParameterDescriptor descriptor in parameterDescriptors)
            {
                // The same name is used for the column and the parameter placeholder. This is what
                // lets a single descriptor drive both sides of the assignment.
                setClause += descriptor.Name + "=@" + descriptor.Name + ",";

                // ParameterName is set without the @ prefix used in the statement text. Type and
                // value are copied from the descriptor, so DBNull.Value set by
                // GetParameterDescriptorsFrom becomes SQL NULL.
                sqlParameters.Add(new SqlCeParameter
                    {
                        ParameterName = descriptor.Name,
                        SqlDbType = descriptor.DbType,
                        Value = descriptor.Value
                    });
            }

            // Drops the last comma. On an empty descriptor list, setClause is empty, Remove(-1)
            // throws ArgumentOutOfRangeException, and no statement is produced.
            setClause = setClause.Remove(setClause.Length - 1);

            // The WHERE clause reuses the @Id parameter added in the loop, so one parameter serves
            // both the SET and the filter.
            statement = "UPDATE ProvisioningJob SET " + setClause + " WHERE Id=@Id";
        }

        public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlCeParameter> sqlParameters)
        {
            // The two clauses grow in step inside one loop, which keeps their order identical.
            string fieldClause = string.Empty;
            string valueClause = string.Empty;
            // One SqlCeParameter per descriptor, created the same way as in
            // BuildUpdateJobItemQuery.
            sqlParameters = new List<SqlCeParameter>(parameterDescriptors.Count);

            // Unlike the update, no Id descriptor is required here, because the statement has no
            // WHERE clause.
            foreach(SqlParameterDescriptor descriptor in parameterDescriptors)
            {
                // Column names and placeholders each get a trailing comma that is trimmed after
                // the loop.
                fieldClause += descriptor.Name + ",";
                valueClause += "@" + descriptor.Name + ",";

                // The parameter name has no @ prefix, matching how parameters are built for the
                // UPDATE statement.
                sqlParameters.Add(new SqlCeParameter
                    {
                        ParameterName = descriptor.Name,
                        SqlDbType = descriptor.DbType,
                        Value = descriptor.Value
                    });
            }

            // On an empty descriptor list, both clauses are empty and this Remove(-1) throws
            // ArgumentOutOfRangeException before any statement is built.
            fieldClause = fieldClause.Remove(fieldClause.Length - 1);
            valueClause = valueClause.Remove(valueClause.Length - 1);

            // Both the statement and the parameters are returned through out arguments. Executing
            // them is left to the caller.
            statement = "INSERT INTO ProvisioningJob (" + fieldClause + ") VALUES (" + valueClause + ")";
        }

        #endregion
        #region private methods

        /// <summary>
        /// Keeps only hours, minutes and seconds, discarding the date and any milliseconds. For
        /// example, 1970-01-01 14:30:05.250 becomes 14:30:05. A value written by TimeSpan2DateTime
        /// therefore round-trips to the same time of day.
        /// </summary>
        private TimeSpan DateTime2TimeSpan(DateTime dateTime)
        {
            // The result always lies between 00:00:00 and 23:59:59 because DateTime components are
            // in those ranges.
            return new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        /// <summary>
        /// Places a time of day on the fixed date 1970-01-01 so it can be stored in a DateTime
        /// column. Only the Hours, Minutes and Seconds components are used: a TimeSpan of
        /// 1.02:03:04 becomes 1970-01-01 02:03:04, so whole days and milliseconds are lost.
        /// </summary>
        private DateTime TimeSpan2DateTime(TimeSpan timeSpan)
        {
            // A negative TimeSpan has negative components, which the DateTime constructor rejects
            // with ArgumentOutOfRangeException. For example, -00:30:00 yields Minutes = -30 and
            // throws.
            return new DateTime(1970, 1, 1, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        #endregion

    }
}
