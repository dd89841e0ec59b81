/*
 * Maps rows of the dbo.ProvisioningJob table to ProvisioningJobItem objects and back, and builds
 * parameterized INSERT and UPDATE statements for that table. GetProvisioningJobItemFrom reads one
 * data record by column name and turns DBNull into null. For writing, GetParameterDescriptorsFrom
 * turns an item into an ordered list of name, SQL type and value descriptors, turning null back
 * into DBNull. Either Build method then takes that list and produces the statement text plus one
 * SqlParameter per descriptor. Each descriptor Name serves at once as column name and parameter
 * name, so these names must match the table's columns. The methods shown keep no fields, so they
 * can be called in any order.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
  /// <summary>
  /// Implements the query-helper contract for SqlClient, with SqlParameter as the concrete
  /// parameter type and SqlParameterDescriptor as the intermediate form that both Build methods
  /// accept and that GetParameterDescriptorsFrom produces.
  /// </summary>
  internal class SqlServerQueryHelper : BaseQueryHelper, IQueryHelper<SqlParameter, SqlParameterDescriptor>
  {
    /// <summary>
    /// Builds an item from the current row of a record that must expose every column named below,
    /// otherwise the lookup by name fails. Columns that may be NULL are compared to DBNull first
    /// and mapped to null. Columns read with a bare cast are expected to hold a non-null value of
    /// exactly the cast type.
    /// </summary>
    public ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r)
    {
      ProvisioningJobItem item = new ProvisioningJobItem();
      // A bare unboxing cast needs the stored value to be exactly a Guid, so a DBNull or any other
      // type throws InvalidCastException here. The same holds for every unguarded cast below.
      item.Id = (Guid)r["Id"];
      item.PackageId = (Guid)r["PackageId"];
      // This is the pattern for reference-type columns: DBNull becomes null through default, and
      // any other value is cast to string.
      item.Package = r["Package"] == DBNull.Value ? default : (string)r["Package"];
      item.VersionId = (Guid)r["VersionId"];
      item.Version = r["Version"] == DBNull.Value ? default : (string)r["Version"];
      item.Tenant = r["Tenant"] == DBNull.Value ? default : (string)r["Tenant"];
      // StartedAt, IsContinuation, JobType, TargetType, Target and JobStatus are read without a
      // DBNull check, so a NULL in any of them stops the mapping with an exception.
      item.StartedAt = (DateTime)r["StartedAt"];
      item.IsContinuation = (bool)r["IsContinuation"];
      item.JobType = (int)r["JobType"];
      item.TargetType = (int)r["TargetType"];
      item.Target = (string)r["Target"];
      item.JobStatus = (int)r["JobStatus"];
      item.DbServer = r["DbServer"] == DBNull.Value ? default : (string)r["DbServer"];
      item.DbSqlServerInstance = r["DbSqlServerInstance"] == DBNull.Value ? default : (string)r["DbSqlServerInstance"];
      // For value types the ternary names default(int?) explicitly so that both branches share the
      // type int? and a NULL column becomes null rather than 0. The (int) cast unboxes, so the
      // column must come back as a SQL int; a boxed short or long would not unbox to int.
      item.DbPort = r["DbPort"] == DBNull.Value ? default(int?) : (int)r["DbPort"];
      item.DbSqlServerAuthenticationMode = r["DbSqlServerAuthenticationMode"] == DBNull.Value ? default(int?) : (int)r["DbSqlServerAuthenticationMode"];
      item.DbSqlServerNetworkProtocol = r["DbSqlServerNetworkProtocol"] == DBNull.Value ? default(int?) : (int)r["DbSqlServerNetworkProtocol"];
      item.DbSqlServerBrowserIsActive = r["DbSqlServerBrowserIsActive"] == DBNull.Value ? default(bool?) : (bool)r["DbSqlServerBrowserIsActive"];
      item.DbSqlServerAdminUser = r["DbSqlServerAdminUser"] == DBNull.Value ? default : (string)r["DbSqlServerAdminUser"];
      item.DbSqlServerAdminPassword = r["DbSqlServerAdminPassword"] == DBNull.Value ? default : (string)r["DbSqlServerAdminPassword"];
      item.DbSqlServerStandardUser = r["DbSqlServerStandardUser"] == DBNull.Value ? default : (string)r["DbSqlServerStandardUser"];
      item.DbSqlServerStandardPassword = r["DbSqlServerStandardPassword"] == DBNull.Value ? default : (string)r["DbSqlServerStandardPassword"];
      // Unlike the neighbouring flag columns, this one has no DBNull guard and must hold a
      // non-null bit.
      item.DbSqlServerIsIntegratedSecurityAvailable = (bool)r["DbSqlServerIsIntegratedSecurityAvailable"];
      item.DbSqlServerSeedUser = r["DbSqlServerSeedUser"] == DBNull.Value ? default : (string)r["DbSqlServerSeedUser"];
      item.DbSqlServerSeedPassword = r["DbSqlServerSeedPassword"] == DBNull.Value ? default : (string)r["DbSqlServerSeedPassword"];
      item.DbSqlServerWindowsAdmins = r["DbSqlServerWindowsAdmins"] == DBNull.Value ? default : (string)r["DbSqlServerWindowsAdmins"];
      item.DbSqlServerWindowsStandardUsers = r["DbSqlServerWindowsStandardUsers"] == DBNull.Value ? default : (string)r["DbSqlServerWindowsStandardUsers"];
      item.DbBackupShare = r["DbBackupShare"] == DBNull.Value ? default : (string)r["DbBackupShare"];
      // A SQL time column is returned boxed as TimeSpan, which this cast unboxes, while NULL
      // yields an empty TimeSpan?.
      item.DbBackupTime = r["DbBackupTime"] == DBNull.Value ? default(TimeSpan?) : (TimeSpan)r["DbBackupTime"];
      item.DbBackupIntervallHours = r["DbBackupIntervallHours"] == DBNull.Value ? default(int?) : (int)r["DbBackupIntervallHours"];
      item.DbBackupRetentionDays = r["DbBackupRetentionDays"] == DBNull.Value ? default(int?) : (int)r["DbBackupRetentionDays"];
      item.ServiceHostType = r["ServiceHostType"] == DBNull.Value ? default(int?) : (int)r["ServiceHostType"];
      item.ServiceUriHostName = r["ServiceUriHostName"] == DBNull.Value ? default : (string)r["ServiceUriHostName"];
      item.ServiceUriScheme = r["ServiceUriScheme"] == DBNull.Value ? default : (string)r["ServiceUriScheme"];
      item.ServiceUriPort = r["ServiceUriPort"] == DBNull.Value ? default(int?) : (int)r["ServiceUriPort"];
      item.ServiceUriSslPort = r["ServiceUriSslPort"] == DBNull.Value ? default(int?) : (int)r["ServiceUriSslPort"];
      item.AppServiceUriSslPort = r["AppServiceUriSslPort"] == DBNull.Value ? default(int?) : (int)r["AppServiceUriSslPort"];
      // These three port columns, like the three migration status columns further down, are read
      // as non-nullable int, so NULL there throws.
      item.SecuredDataServicesPort = (int)r["SecuredDataServicesPort"];
      item.HighSecuredAppServicesPort = (int)r["HighSecuredAppServicesPort"];
      item.RabbitMqServicePort = (int)r["RabbitMqServicePort"];
      item.RabbitMqServerName = r["RabbitMqServerName"] == DBNull.Value ? default : (string)r["RabbitMqServerName"];
      item.ServiceUriHostHeader = r["ServiceUriHostHeader"] == DBNull.Value ? default : (string)r["ServiceUriHostHeader"];
      item.ServiceUriRootPath = r["ServiceUriRootPath"] == DBNull.Value ? default : (string)r["ServiceUriRootPath"];
      item.WindowsServiceUserType = r["WindowsServiceUserType"] == DBNull.Value ? default(int?) : (int)r["WindowsServiceUserType"];
      item.WindowsServiceUserName = r["WindowsServiceUserName"] == DBNull.Value ? default : (string)r["WindowsServiceUserName"];
      item.WindowsServicePassword = r["WindowsServicePassword"] == DBNull.Value ? default : (string)r["WindowsServicePassword"];
      item.PdataPath = r["PdataPath"] == DBNull.Value ? default : (string)r["PdataPath"];
      item.PdataShareIsOnNas = r["PdataShareIsOnNas"] == DBNull.Value ? default(bool?) : (bool)r["PdataShareIsOnNas"];
      item.PdataShareUsers = r["PdataShareUsers"] == DBNull.Value ? default : (string)r["PdataShareUsers"];
      item.DeploymentPath = r["DeploymentPath"] == DBNull.Value ? default : (string)r["DeploymentPath"];
      item.DeploymentShareIsOnNas = r["DeploymentShareIsOnNas"] == DBNull.Value ? default(bool?) : (bool)r["DeploymentShareIsOnNas"];
      item.DeploymentShareUsers = r["DeploymentShareUsers"] == DBNull.Value ? default : (string)r["DeploymentShareUsers"];
      item.GlobalConfigurationMigrationStatus = (int)r["GlobalConfigurationMigrationStatus"];
      item.PluginConfigurationMigrationStatus = (int)r["PluginConfigurationMigrationStatus"];
      item.StationConfigurationMigrationStatus = (int)r["StationConfigurationMigrationStatus"];
      item.SecurePDataPath = r["SecurePDataPath"] == DBNull.Value ? default : (string)r["SecurePDataPath"];

      return item;
    }

    

    /// <summary>
    /// Produces one descriptor per column read by GetProvisioningJobItemFrom, in the same order, so
    /// an item read from a row can be written back through the same column set. Null strings and
    /// nullables without a value become DBNull.Value, which SqlClient sends as SQL NULL.
    /// </summary>
    public List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item)
    {
     
        // The (object) cast on DBNull.Value gives both sides of ?? and ?: a common type. A
        // nullable that has a value is boxed as its underlying int, bool or TimeSpan, not as a
        // Nullable wrapper. The order of this list sets the column order in both built statements.
        return new List<SqlParameterDescriptor>()
      {
            new SqlParameterDescriptor() { DbType = SqlDbType.UniqueIdentifier, Name = "Id", Value = item.Id },
            new SqlParameterDescriptor() { DbType = SqlDbType.UniqueIdentifier, Name = "PackageId", Value = item.PackageId },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "Package", Value = item.Package ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.UniqueIdentifier, Name = "VersionId", Value = item.VersionId },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "Version", Value = item.Version ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "Tenant", Value = item.Tenant ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.DateTime, Name = "StartedAt", Value = item.StartedAt },
            new SqlParameterDescriptor() { DbType = SqlDbType.Bit, Name = "IsContinuation", Value = item.IsContinuation },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "JobType", Value = item.JobType },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "TargetType", Value = item.TargetType },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "Target", Value = item.Target },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "JobStatus", Value = item.JobStatus },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbServer", Value = item.DbServer ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerInstance", Value = item.DbSqlServerInstance ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "DbPort", Value = item.DbPort.HasValue ? item.DbPort : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "DbSqlServerAuthenticationMode", Value = item.DbSqlServerAuthenticationMode.HasValue ? item.DbSqlServerAuthenticationMode : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "DbSqlServerNetworkProtocol", Value = item.DbSqlServerNetworkProtocol.HasValue ? item.DbSqlServerNetworkProtocol : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Bit, Name = "DbSqlServerBrowserIsActive", Value = item.DbSqlServerBrowserIsActive.HasValue ? item.DbSqlServerBrowserIsActive : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerAdminUser", Value = item.DbSqlServerAdminUser ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerAdminPassword", Value = item.DbSqlServerAdminPassword ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerStandardUser", Value = item.DbSqlServerStandardUser ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerStandardPassword", Value = item.DbSqlServerStandardPassword ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Bit, Name = "DbSqlServerIsIntegratedSecurityAvailable", Value = item.DbSqlServerIsIntegratedSecurityAvailable },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerSeedUser", Value = item.DbSqlServerSeedUser ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerSeedPassword", Value = item.DbSqlServerSeedPassword ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerWindowsAdmins", Value = item.DbSqlServerWindowsAdmins ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbSqlServerWindowsStandardUsers", Value = item.DbSqlServerWindowsStandardUsers ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DbBackupShare", Value = item.DbBackupShare ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Time, Name = "DbBackupTime", Value = item.DbBackupTime.HasValue ? item.DbBackupTime : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "DbBackupIntervallHours", Value = item.DbBackupIntervallHours.HasValue ? item.DbBackupIntervallHours : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "DbBackupRetentionDays", Value = item.DbBackupRetentionDays.HasValue ? item.DbBackupRetentionDays : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "ServiceHostType", Value = item.ServiceHostType.HasValue ? item.ServiceHostType : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "ServiceUriHostName", Value = item.ServiceUriHostName ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "ServiceUriScheme", Value = item.ServiceUriScheme ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "ServiceUriPort", Value = item.ServiceUriPort.HasValue ? item.ServiceUriPort : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "ServiceUriSslPort", Value = item.ServiceUriSslPort.HasValue ? item.ServiceUriSslPort : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "AppServiceUriSslPort", Value = item.AppServiceUriSslPort.HasValue ? item.AppServiceUriSslPort : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "SecuredDataServicesPort", Value = item.SecuredDataServicesPort },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "HighSecuredAppServicesPort", Value = item.HighSecuredAppServicesPort },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "RabbitMqServicePort", Value = item.RabbitMqServicePort },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "RabbitMqServerName", Value = item.RabbitMqServerName ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "ServiceUriHostHeader", Value = item.ServiceUriHostHeader ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "ServiceUriRootPath", Value = item.ServiceUriRootPath ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "WindowsServiceUserType", Value = item.WindowsServiceUserType.HasValue ? item.WindowsServiceUserType : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "WindowsServiceUserName", Value = item.WindowsServiceUserName ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "WindowsServicePassword", Value = item.WindowsServicePassword ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "PdataPath", Value = item.PdataPath ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Bit, Name = "PdataShareIsOnNas", Value = item.PdataShareIsOnNas.HasValue ? item.PdataShareIsOnNas : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "PdataShareUsers", Value = item.PdataShareUsers ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DeploymentPath", Value = item.DeploymentPath ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Bit, Name = "DeploymentShareIsOnNas", Value = item.DeploymentShareIsOnNas.HasValue ? item.DeploymentShareIsOnNas : (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "DeploymentShareUsers", Value = item.DeploymentShareUsers ?? (object)DBNull.Value },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "GlobalConfigurationMigrationStatus", Value = item.GlobalConfigurationMigrationStatus },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "PluginConfigurationMigrationStatus", Value = item.PluginConfigurationMigrationStatus },
            new SqlParameterDescriptor() { DbType = SqlDbType.Int, Name = "StationConfigurationMigrationStatus", Value = item.StationConfigurationMigrationStatus },
            new SqlParameterDescriptor() { DbType = SqlDbType.NVarChar, Name = "SecurePDataPath", Value = item.SecurePDataPath ?? (object)DBNull.Value } };
    }

    public void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> sqlParameters)
    {
        string strFields = string.Empty;
        // Capacity matches the descriptor count, since exactly one parameter is added per
        // descriptor.
        sqlParameters = new List<SqlParameter>(parameterDescriptors.Count);

        foreach (SqlParameterDescriptor descriptor in parameterDescriptors)
        {
            // Example: descriptors Id and Tenant give the text "Id=@Id,Tenant=@Tenant,", whose
            // last comma is dropped after the loop.
            strFields += descriptor.Name + "=@" + descriptor.Name + ",";
            // The parameter name carries no @ prefix; SqlClient accepts names with or without it,
            // so the parameter still binds to @Name in the statement text.
            sqlParameters.Add(new SqlParameter() { ParameterName = descriptor.Name, SqlDbType = descriptor.DbType, Value = descriptor.Value });
        }

        // Drops the trailing comma. An empty descriptor list leaves an empty string, and
        // Remove(-1) then throws ArgumentOutOfRangeException, so at least one descriptor is
        // required.
        strFields = strFields.Remove(strFields.Length - 1);
        // Continuing the example, the result is "UPDATE dbo.ProvisioningJob SET
        // Id=@Id,Tenant=@Tenant WHERE Id=@Id". Names are placed into the text exactly as given, so
        // each must be a valid column name.
        statement = $"UPDATE dbo.ProvisioningJob SET {strFields} WHERE Id=@Id";
    }

    /// <summary>
    /// Builds an INSERT that lists each descriptor's column and a matching placeholder in the same
    /// order, so columns and values line up by position. SqlParameter objects are built the same
    /// way as in the update builder.
    /// </summary>
    public void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out string statement, out List<SqlParameter> sqlParameters)
    {
            string strColumns = string.Empty;
            string strValues = string.Empty;
            sqlParameters = new List<SqlParameter>(parameterDescriptors.Count);

        // Example: descriptors Id and Tenant first give "Id," and "@Id,", then "Id,Tenant," and
        // "@Id,@Tenant,".
        foreach (SqlParameterDescriptor descriptor in parameterDescriptors)
        {
            strColumns += descriptor.Name + ",";
            strValues += "@" + descriptor.Name + ",";
            sqlParameters.Add(new SqlParameter() { ParameterName = descriptor.Name, SqlDbType = descriptor.DbType, Value = descriptor.Value });
        }

        // Both strings lose their trailing comma. As in the update builder, an empty list makes
        // Remove(-1) throw.
        strColumns = strColumns.Remove(strColumns.Length - 1);
        strValues = strValues.Remove(strValues.Length - 1);
        // For the example this yields "INSERT INTO dbo.ProvisioningJob (Id,Tenant) VALUES
        // (@Id,@Tenant)".
        statement = $"INSERT INTO dbo.ProvisioningJob ({strColumns}) VALUES ({strValues})";
    }
  }
}
