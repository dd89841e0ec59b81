using System;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Data.DatabaseAdministration.SqlDbBackup;

namespace Evvovik.Data.DatabaseAdministration.Extensions
{
    internal static class SqlServerDbBackupDescriptorExtensions
    {
        /// <summary>
        /// Builds a SQL login connection string against Master as "server\instance,port". With a
        /// null port the ",port" part is omitted, as in "srv\inst".
        /// </summary>
        internal static DatabaseDescriptor ToDatabaseDescriptor(this SqlServerDbBackupDescriptor descr)
        {
            // from: https://stackoverflow.com/questions/11374837/sql-server-connection-with-user-name-and-password#11374892
            var port = Convert.ToString(descr.DbPort);
            return new DatabaseDescriptor(DatabaseSystemName.SqlServer,
                                          $"Data Source={descr.DbServer}\\{descr.DbSqlServerInstance}{(string.IsNullOrEmpty(port) ? "" : "," + port)};Initial Catalog=Master;Integrated Security=false;User Id={descr.DbSqlServerAdminUser};Password={descr.DbSqlServerAdminPassword}");
        }
    }
}
