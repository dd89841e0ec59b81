/*
 * Runs a SQL script file against a chosen server and database using credentials from a master
 * descriptor, and checks whether the master descriptor's login holds a given server role. Both
 * methods first assert that the descriptor targets SQL Server and is a master descriptor. The
 * script method builds a new descriptor from the master one with the data source and database name
 * swapped in, then writes any messages the script returns to a log file.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Data.SqlClient;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        public static async Task ExecuteSqlScript(string logFileFullName, string sqlScriptFileFullName, string dataSource, string databaseName, DatabaseDescriptor masterDatabaseDescriptor, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "ExecuteSqlScript expects a master database descriptor.");

            Assertion.NotNullOrWhiteSpace(logFileFullName, () => logFileFullName);
            Assertion.NotNullOrWhiteSpace(sqlScriptFileFullName, () => sqlScriptFileFullName);
            Assertion.NotNullOrWhiteSpace(dataSource, () => dataSource);
            Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);

            // A user and password are required only when integrated security is off; with it on,
            // neither is checked.
            if (masterDatabaseDescriptor.UseIntegratedSecurity == false)
            {
                Assertion.NotNullOrWhiteSpace(masterDatabaseDescriptor.User, () => masterDatabaseDescriptor.User);
                Assertion.NotNullOrWhiteSpace(masterDatabaseDescriptor.Password, () => masterDatabaseDescriptor.Password);
            }

            // Copies the master descriptor's settings so its credentials carry over, then
            // overrides only the server and the database.
            var sqlServerDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                .PopulateByDatabaseDescriptor(masterDatabaseDescriptor)
                .WithDataSource(dataSource)
                .WithDatabaseName(databaseName)
                .Build();

            cancellationToken.ThrowIfCancellationRequested();

            var sqlMessages = (await ExecuteSQLScriptFileAsync(sqlServerDatabaseDescriptor.BuildConnectionString(), sqlScriptFileFullName, cancellationToken)).ToArray();
            // The log file is written only when the script produced messages, so an empty result
            // writes no log.
            if (sqlMessages.Any())
            {
                await WriteLogSwallowingAsync(logFileFullName, sqlMessages, cancellationToken).ConfigureAwait(false);
            }
        }

        public static async Task<bool> DoesDescriptorUserHaveSqlServerRoleAsync(DatabaseDescriptor masterDatabaseDescriptor, SqlServerRoleDescriptor expectedServerRoleDescriptor, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "DoesDescriptorUserHaveSqlServerRoleAsync expects a master database descriptor.");

            const int defaultTrueValue = 1;
            var expectedServerRoleName = expectedServerRoleDescriptor.ToSqlServerRoleName();
            var sqlParameter = new SqlParameter
            {
                ParameterName = "Role",
                DbType = DbType.String,
                Size = 255,
                Value = expectedServerRoleName,
            };

            var database = new Database<SqlConnection, SqlCommand>();
            // IS_SRVROLEMEMBER returns 1 for a member, 0 for a non-member, and NULL for an invalid
            // role or login; reading it as int? makes NULL compare unequal to 1, so both 0 and
            // NULL yield false.
            var k = await database.RetrieveValueAsync<SqlParameter, int?>(masterDatabaseDescriptor.BuildConnectionString(), "SELECT IS_SRVROLEMEMBER(@Role);", cancellationToken, sqlParameter).ConfigureAwait(false);
            var hasSqlServerRole = k == defaultTrueValue;
            return hasSqlServerRole;
        }
    }
}
