/*
 * Re-creates database users on a SQL Server database described by a DatabaseDescriptor, sending
 * each T-SQL statement as a separate Execute call over the descriptor's connection string. User
 * names are embedded directly in the SQL text, so two helpers escape them for string-literal and
 * bracketed-identifier positions.
 */
using System;
using VelnoLin.Fundamentals.Cryptography;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class SqlServerLegacyDatabaseManagement : ILegacyDatabaseManagement
    {
        private readonly Database<SqlConnection, SqlCommand> _database;

        public SqlServerLegacyDatabaseManagement()
        {
            _database = new Database<SqlConnection, SqlCommand>();
        }

        public void RepairUsers(DatabaseDescriptor databaseDescriptor, string adminUser, string standardUser)
        {
            // Both named users are dropped if present, then only the standard user is created. It
            // is mapped to the login of the same name and given db_datareader and db_datawriter
            // membership plus execute rights on spsi_ping. The drops come first so that CREATE
            // USER does not fail on an existing user.
            databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.NotNullOrWhiteSpace(adminUser, () => adminUser);
            Assertion.NotNullOrWhiteSpace(standardUser, () => standardUser);
            var connectionString = databaseDescriptor.BuildConnectionString();
            string sql = string.Format("IF EXISTS (SELECT * FROM sys.database_principals WHERE name = '{0}') DROP USER [{1}]", EscapeLiteral(adminUser), EscapeIdentifier(adminUser));
            _database.Execute(connectionString,sql);
            sql = string.Format("IF EXISTS (SELECT * FROM sys.database_principals WHERE name = '{0}') DROP USER [{1}]", EscapeLiteral(standardUser), EscapeIdentifier(standardUser));
            _database.Execute(connectionString, sql);

            sql = string.Format("CREATE USER [{0}] FOR LOGIN [{0}] WITH DEFAULT_SCHEMA=[dbo]", EscapeIdentifier(standardUser));
            _database.Execute(connectionString, sql);

            sql = string.Format("sp_addrolemember @rolename='db_datareader', @membername='{0}'", EscapeLiteral(standardUser));
            _database.Execute(connectionString, sql);
            sql = string.Format("sp_addrolemember @rolename='db_datawriter', @membername='{0}'", EscapeLiteral(standardUser));
            _database.Execute(connectionString, sql);

            sql = string.Format("GRANT EXECUTE ON spsi_ping TO [{0}]", EscapeIdentifier(standardUser));
            _database.Execute(connectionString, sql);
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles each single quote for use inside '...'; for example, a'b becomes a''b.
            return value.Replace("'", "''");
        }

        private static string EscapeIdentifier(string value)
        {
            // Doubles each closing bracket for use inside [...]; for example, a]b becomes a]]b,
            // and an opening bracket needs no change.
            return value.Replace("]", "]]");
        }
    }
}
