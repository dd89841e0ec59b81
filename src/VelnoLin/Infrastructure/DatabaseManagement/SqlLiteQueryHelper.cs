/*
 * Converts provisioning job records between SQLite rows and ProvisioningJobItem objects, and
 * builds the parameterized SQL that writes them to the ProvisioningJob table.
 * GetProvisioningJobItemFrom reads one record, column by column. It turns DBNull into null for the
 * members that allow it. Writing takes two calls in order. First, GetParameterDescriptorsFrom
 * turns an item into a list of name, DbType and value descriptors. Then that list goes to
 * BuildInsertJobItemQuery or BuildUpdateJobItemQuery, which return the statement text and the
 * matching SQLiteParameter objects through out parameters. The backup time is held as a TimeSpan
 * on the item and as a DateTime in the table, and the two private helpers at the end convert
 * between them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Holds the SQLite side of the query helper contract, using SQLiteParameter and
    /// SQLiteParameterDescriptor as its parameter types. Reading and writing are kept symmetric:
    /// each column written by GetParameterDescriptorsFrom is read back under the same name by
    /// GetProvisioningJobItemFrom.
    /// </summary>
    internal class SqlLiteQueryHelper : BaseQueryHelper, IQueryHelper<SQLiteParameter, SQLiteParameterDescriptor>
    {        
        /// <summary>
        /// Create new instance of ProvisioningJobItem and fill it with data from a reader
        /// </summary>
        /// <param name="r">Data Reader connected to the data source</param>
        /// <remarks>
        /// 1. Read data from reader
        /// </remarks>
        public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
        {
            // Step 1: Create a new ProvisioningJobItem instance
            var result = new ProvisioningJobItem();

            // Step 2: Fill new ProvisioningJobItem data with the values from the db-reader
            result.Id = (Guid)r["Id"];
            // Each plain cast unboxes the column value directly, so the boxed value must already
            // be exactly that type. A column with no DBNull check, such as this Guid, throws
            // InvalidCastException when the row holds NULL, because DBNull.Value cannot be cast to
            // Guid.
            result.PackageId = (Guid)r["PackageId"];
            // The test uses reference equality with DBNull.Value, which works because DBNull.Value
            // is a single shared instance. A NULL column gives a null string, and any other value
            // is cast to string.
            result.Package = r["Package"] == DBNull.Value ? (string)default : (string)r["Package"];
            result.VersionId = (Guid)r["VersionId"];
            result.Version = r["Version"] == DBNull.Value ? (string)default : (string)r["Version"];
            result.Tenant = r["Tenant"] == DBNull.Value ? (string)default : (string)r["Tenant"];
            // StartedAt is not checked for DBNull, so a NULL here throws instead of giving a
            // default date.
            result.StartedAt = (DateTime)r["StartedAt"];
            // IsContinuation is a plain bool with no NULL case. The writer always supplies a value
            // for it.
            result.IsContinuation = (bool)r["IsContinuation"];
            result.JobType = (int)r["JobType"];
            result.TargetType = (int)r["TargetType"];
            // Target has no DBNull check, unlike the other string columns, so a NULL Target throws
            // InvalidCastException on this cast.
            result.Target = (string)r["Target"];
            result.JobStatus = (int)r["JobStatus"];
            result.DbServer = r["DbServer"] == DBNull.Value ? (string)default : (string)r["DbServer"];
            result.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? (string)default : (string)r["DbSqlServerInstance"];
            // For nullable ints, NULL becomes null and any other value is unboxed as int. Because
            // the writer only writes NULL for a missing value, a stored 0 reads back as 0, not as
            // null.
            result.DbPort = r["DbPort"] == DBNull.Value ? (int?)default : (int)r["DbPort"];
            result.DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value ? (int?)default : (int)r["DbSqlServerAuthenticationMode"];
            result.DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value ? (int?)default : (int)r["DbSqlServerNetworkProtocol"];
            // Nullable bool columns follow the same rule: NULL maps to null, and true or false are
            // kept as they are.
            result.DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value ? (bool?)default : (bool)r["DbSqlServerBrowserIsActive"];
            result.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? (string)default : (string)r["DbSqlServerAdminUser"];
            result.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? (string)default : (string)r["DbSqlServerAdminPassword"];
            // The untyped default here takes its type from the other branch, string, so it yields
            // null just like the (string)default lines above.
            result.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? default : (string)r["DbSqlServerStandardUser"];
            result.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? default : (string)r["DbSqlServerStandardPassword"];
            // This bool is read with no DBNull check, matching the writer, which passes it without
            // a DBNull fallback.
            result.DbSqlServerIsIntegratedSecurityAvailable = (bool)r["DbSqlServerIsIntegratedSecurityAvailable"];
            result.DbSqlServerSeedUser = r["DbSqlServerSeedUser"] == DBNull.Value ? default : (string)r["DbSqlServerSeedUser"];
            result.DbSqlServerSeedPassword = r["DbSqlServerSeedPassword"] == DBNull.Value ? default : (string)r["DbSqlServerSeedPassword"];
            result.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? (string)default : (string)r["DbSqlServerWindowsAdmins"];
            result.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? (string)default : (string)r["DbSqlServerWindowsStandardUsers"];
            result.DbBackupShare = r["DbBackupShare"] == DBNull.Value ? (string)default : (string)r["DbBackupShare"];
            // The column is read as a DateTime, and DateTime2TimeSpan keeps only its hour, minute
            // and second. For example, 1970-01-01 02:30:15 becomes 02:30:15. Any date part and any
            // milliseconds are dropped, so only a time of day under 24 hours round-trips exactly.
            result.DbBackupTime = r["DbBackupTime"] == DBNull.Value ? (TimeSpan?)default : DateTime2TimeSpan((DateTime)r["DbBackupTime"]);
            result.DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? (int?)default : (int)r["DbBackupIntervallHours"];
            result.DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? (int?)default : (int)r["DbBackupRetentionDays"];
            result.ServiceHostType = r["ServiceHostType"] == DBNull.Value ? (int?)default : (int)r["ServiceHostType"];
            result.ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? (string)default : (string)r["ServiceUriHostName"];
            result.ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? (string)default : (string)r["ServiceUriScheme"];
            result.ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? (int?)default : (int)r["ServiceUriPort"];
            result.ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? (int?)default : (int)r["ServiceUriSslPort"];
            result.AppServiceUriSslPort = r["AppServiceUriSslPort"] == DBNull.Value ? (int?)default : (int)r["AppServiceUriSslPort"];
            // These three port columns are non-nullable ints with no DBNull check. A NULL in any
            // of them throws during the cast.
            result.SecuredDataServicesPort = (int)r["SecuredDataServicesPort"];
            result.HighSecuredAppServicesPort = (int)r["HighSecuredAppServicesPort"];
            result.RabbitMqServicePort = (int)r["RabbitMqServicePort"];
            result.RabbitMqServerName = r["RabbitMqServerName"] == DBNull.Value ? (string)default : (string)r["RabbitMqServerName"];
            result.ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value ? (string)default : (string)r["ServiceUriHostHeader"];
            result.ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? (string)default : (string)r["ServiceUriRootPath"];
            result.WindowsServiceUserType = r["WindowsServiceUserType"] == DBNull.Value ? (int?)default : (int)r["WindowsServiceUserType"];
            result.WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? (string)default : (string)r["WindowsServiceUserName"];
            result.WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? (string)default : (string)r["WindowsServicePassword"];
            result.PdataPath = r["PdataPath"] == DBNull.Value ? (string)default : (string)r["PdataPath"];
            // The NAS flags are nullable, so a NULL column gives null rather than false.
            result.PdataShareIsOnNas = r["PdataShareIsOnNas"] == DBNull.Value ? (bool?)default : (bool)r["PdataShareIsOnNas"];
            result.PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? (string)default : (string)r["PdataShareUsers"];
            result.DeploymentPath = r["DeploymentPath"] == DBNull.Value ? (string)default : (string)r["DeploymentPath"];
            result.DeploymentShareIsOnNas = r["DeploymentShareIsOnNas"] == DBNull.Value ? (bool?)default : (bool)r["DeploymentShareIsOnNas"];
            result.DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? (string)default : (string)r["DeploymentShareUsers"];
            // The three migration status columns are read as plain ints, matching the writer,
            // which always supplies a value for them.
            result.GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"];
            result.PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"];
            result.StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"];

            // Step 3: Return fully initialized item
            return result;
        }

        /// <summary>
        /// Fill a list of query parameters ouf of a ProvisioningJobItem
        /// </summary>
        /// <param name="item">Item to take data from</param>
        public List<SQLiteParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
        {
            // Builds one descriptor per column, in table order. The insert statement lists columns
            // in this order, and the update lists its SET items in this order. Strings become
            // DBNull when null. For the int? and bool? members, comparing with default means
            // comparing with null. So a value of 0 or false is still written as a value, and only
            // a missing value is written as NULL. DbBackupTime is written as 1970-01-01 plus
            // hours, minutes and seconds. For example, 1.02:30:15 is stored as 02:30:15, because
            // TimeSpan.Hours gives only the hours part (0 to 23), so whole days are dropped. A
            // negative TimeSpan gives negative parts, which makes the DateTime constructor throw.
            // Guids are passed as their own type, with DbType.String; the two times with DbType.DateTime, so that
            // they are stored in the form that reading a DATETIME column parses. The
            // non-nullable members are passed without a DBNull fallback.
            // Return result list
            return new List<SQLiteParameterDescriptor>
            {
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "Id", Value = item.Id },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "PackageId", Value = item.PackageId },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "Package", Value = (object)item.Package ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "VersionId", Value = item.VersionId },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "Version", Value = (object)item.Version ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "Tenant", Value = (object)item.Tenant ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.DateTime, Name = "StartedAt", Value = item.StartedAt },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "IsContinuation", Value = item.IsContinuation },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "JobType", Value = item.JobType },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "TargetType", Value = item.TargetType },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "Target", Value = item.Target },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "JobStatus", Value = item.JobStatus },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbServer", Value = (object)item.DbServer ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerInstance", Value = (object)item.DbSqlServerInstance ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "DbPort", Value = item.DbPort == default ? DBNull.Value : (object)item.DbPort },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "DbSqlServerAuthenticationMode",Value = item.DbSqlServerAuthenticationMode == default ? DBNull.Value : (object)item.DbSqlServerAuthenticationMode },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "DbSqlServerNetworkProtocol",Value = item.DbSqlServerNetworkProtocol == default ? DBNull.Value : (object)item.DbSqlServerNetworkProtocol },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerBrowserIsActive",Value = item.DbSqlServerBrowserIsActive == default ? DBNull.Value : (object)item.DbSqlServerBrowserIsActive },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerAdminUser", Value = (object)item.DbSqlServerAdminUser ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerAdminPassword", Value = (object)item.DbSqlServerAdminPassword ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerStandardUser", Value = (object)item.DbSqlServerStandardUser ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerStandardPassword", Value = (object)item.DbSqlServerStandardPassword ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerIsIntegratedSecurityAvailable", Value = item.DbSqlServerIsIntegratedSecurityAvailable },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerSeedUser", Value = (object)item.DbSqlServerSeedUser ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerSeedPassword", Value = (object)item.DbSqlServerSeedPassword ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerWindowsAdmins", Value = (object)item.DbSqlServerWindowsAdmins ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbSqlServerWindowsStandardUsers", Value = (object)item.DbSqlServerWindowsStandardUsers ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DbBackupShare", Value = (object)item.DbBackupShare ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.DateTime, Name = "DbBackupTime", Value = item.DbBackupTime == null ? DBNull.Value : (object)TimeSpan2DateTime(item.DbBackupTime.Value) },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "DbBackupIntervallHours", Value = item.DbBackupIntervallHours == default ? DBNull.Value : (object)item.DbBackupIntervallHours },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "DbBackupRetentionDays", Value = item.DbBackupRetentionDays == default ? DBNull.Value : (object)item.DbBackupRetentionDays },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "ServiceHostType",Value = item.ServiceHostType == default ? DBNull.Value : (object)item.ServiceHostType },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "ServiceUriHostName", Value = (object)item.ServiceUriHostName ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "ServiceUriScheme", Value = (object)item.ServiceUriScheme ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "ServiceUriPort", Value = item.ServiceUriPort == default ? DBNull.Value : (object)item.ServiceUriPort },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "ServiceUriSslPort", Value = item.ServiceUriSslPort == default ? DBNull.Value : (object)item.ServiceUriSslPort },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "AppServiceUriSslPort", Value = item.AppServiceUriSslPort == default ? DBNull.Value : (object)item.AppServiceUriSslPort },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "SecuredDataServicesPort", Value = item.SecuredDataServicesPort },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "HighSecuredAppServicesPort", Value = item.HighSecuredAppServicesPort },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "RabbitMqServicePort", Value = item.RabbitMqServicePort },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "RabbitMqServerName", Value = (object)item.RabbitMqServerName ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "ServiceUriHostHeader", Value = (object)item.ServiceUriHostHeader ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "ServiceUriRootPath", Value = (object)item.ServiceUriRootPath ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "WindowsServiceUserType",Value = item.WindowsServiceUserType == default ? DBNull.Value : (object)item.WindowsServiceUserType },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "WindowsServiceUserName", Value = (object)item.WindowsServiceUserName ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "WindowsServicePassword", Value = (object)item.WindowsServicePassword ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "PdataPath", Value = (object)item.PdataPath ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "PdataShareIsOnNas", Value = item.PdataShareIsOnNas == default ? DBNull.Value : (object)item.PdataShareIsOnNas },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "PdataShareUsers", Value = (object)item.PdataShareUsers ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DeploymentPath", Value = (object)item.DeploymentPath ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DeploymentShareIsOnNas", Value = item.DeploymentShareIsOnNas == default ? DBNull.Value : (object)item.DeploymentShareIsOnNas},
                new SQLiteParameterDescriptor() {DbType = DbType.String, Name = "DeploymentShareUsers", Value = (object)item.DeploymentShareUsers ?? DBNull.Value },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "GlobalConfigurationMigrationStatus", Value = item.GlobalConfigurationMigrationStatus },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "PluginConfigurationMigrationStatus", Value = item.PluginConfigurationMigrationStatus },
                new SQLiteParameterDescriptor() {DbType = DbType.Int64, Name = "StationConfigurationMigrationStatus", Value = item.StationConfigurationMigrationStatus }
            };
        }

        /// <summary>
        /// Build update statement for ProvisioningJob database table.
        /// </summary>
        public void BuildUpdateJobItemQuery(IList<SQLiteParameterDescriptor> parameterDescriptors, out string statement, out List<SQLiteParameter> sqlParameters)
        {
            // Collects the SET list as "Name=@Name," pairs. The trailing comma is trimmed once the
            // loop ends.
            var valueStatement = string.Empty;

            // Capacity matches the descriptor count, since exactly one parameter is added per
            // descriptor.
            sqlParameters = new List<SQLiteParameter>(parameterDescriptors.Count);

            // The descriptor order decides the order of the SET items. An empty list leaves
            // valueStatement empty, and the trim after the loop then calls Remove(-1), which
            // throws ArgumentOutOfRangeException.
            foreach (var parameterDescriptor in parameterDescriptors)
            {
                // The descriptor Name is placed into the SQL text as both the column name and the
                // parameter placeholder, so it must be a valid column of ProvisioningJob. Only the
                // Value travels through the parameter. For example, JobType adds
                // "JobType=@JobType,".
                valueStatement += $"{parameterDescriptor.Name}=@{parameterDescriptor.Name},";

                // The parameter keeps the bare descriptor name, while the statement text refers to
                // it with the @ prefix. DbType and Value are copied over unchanged.
                sqlParameters.Add(new SQLiteParameter
                {
                    ParameterName = parameterDescriptor.Name,
                    DbType = parameterDescriptor.DbType,
                    Value = parameterDescriptor.Value
                });
            }

            // Remove last ','
            valueStatement = valueStatement.Remove(valueStatement.Length - 1);

            // The WHERE clause reuses the same @Id parameter that the Id=@Id SET item uses. So the
            // list must contain an Id descriptor, and that Id both selects the row and is written
            // back unchanged. A list with Id, JobStatus gives "UPDATE ProvisioningJob SET
            // Id=@Id,JobStatus=@JobStatus WHERE Id=@Id".
            statement = $"UPDATE ProvisioningJob SET {valueStatement} WHERE Id=@Id";
        }

        /// <summary>
        /// Build insert statement for ProvisioningJob database table.
        /// </summary>
        public void BuildInsertJobItemQuery(IList<SQLiteParameterDescriptor> parameterDescriptors, out string statement, out List<SQLiteParameter> sqlParameters)
        {
            // Column names and placeholders are built in lockstep in two strings, so the column at
            // position i always lines up with the value at position i.
            var nameStatement = string.Empty;
            // The placeholder string gets one "@Name," entry per descriptor, trimmed after the
            // loop.
            var valueStatement = string.Empty;

            // Sized to the descriptor count, as in the update builder, because each descriptor
            // yields one parameter.
            sqlParameters = new List<SQLiteParameter>(parameterDescriptors.Count);

            // With an empty list, both strings stay empty, and the first trim after the loop
            // throws ArgumentOutOfRangeException from Remove(-1).
            foreach (var parameterDescriptor in parameterDescriptors)
            {
                // For descriptors Id and PackageId, the two strings end up as "Id,PackageId," and
                // "@Id,@PackageId," before trimming.
                nameStatement += parameterDescriptor.Name + ",";
                valueStatement += "@" + parameterDescriptor.Name + ",";

                // Same mapping as in the update builder: bare name, with DbType and Value taken
                // from the descriptor.
                sqlParameters.Add(new SQLiteParameter
                {
                    ParameterName = parameterDescriptor.Name,
                    DbType = parameterDescriptor.DbType,
                    Value = parameterDescriptor.Value
                });
            }

            // Remove last ','
            nameStatement = nameStatement.Remove(nameStatement.Length - 1);
            // Both strings have exactly one trailing comma, so each loses one character.
            valueStatement = valueStatement.Remove(valueStatement.Length - 1);

            // Continuing the example above gives "INSERT INTO ProvisioningJob (Id,PackageId)
            // VALUES (@Id,@PackageId)". A descriptor list from GetParameterDescriptorsFrom covers
            // every column it writes, so the inserted row is complete.
            statement = $"INSERT INTO ProvisioningJob ({nameStatement}) VALUES ({valueStatement})";
        }

        /// <summary>
        /// Convert a DateTime to a TimeSpan.
        /// </summary>
        private TimeSpan DateTime2TimeSpan(DateTime dateTime)
        {
            // Step 1: Create time span
            var timeSpan = new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
            
            // Step 2: Return computed time span
            return timeSpan;
        }

        /// <summary>
        /// Convert a TimeSpan to DateTime. Reading and writing time spans is not always
        /// well supported accross databases as of that reason the Advanced Data Access
        /// will use DateTime in these cases.
        /// </summary>
        private DateTime TimeSpan2DateTime(TimeSpan timeSpan)
        {
            // Step 1: Create date time
            var dateTime = new DateTime(1970, 1, 1, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

            // Step 2: Return computed data/time
            return dateTime;
        }
    }
}
