using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Describes how to reach a database: the database system, the server (for SQLite the data
    /// source, usually a file path), the database, and the credentials or integrated security.
    /// The connection string is built from these fields by BuildConnectionString.
    /// </summary>
    public class DatabaseDescriptor
    {
        public DatabaseDescriptor()
        {
        }

        /// <summary>
        /// Splits an ADO.NET connection string of the given database system into the descriptor's
        /// fields. Keys that have no field here are dropped.
        /// </summary>
        public DatabaseDescriptor(DatabaseSystemName databaseSystem, string connectionString)
        {
            DatabaseSystem = databaseSystem;
            switch (databaseSystem)
            {
                case DatabaseSystemName.SqlServer:
                    var sqlBuilder = new SqlConnectionStringBuilder(connectionString);
                    Server = sqlBuilder.DataSource;
                    Database = sqlBuilder.InitialCatalog;
                    User = sqlBuilder.UserID;
                    Password = sqlBuilder.Password;
                    UseIntegratedSecurity = sqlBuilder.IntegratedSecurity;
                    break;
                case DatabaseSystemName.SQLite:
                    Server = new SQLiteConnectionStringBuilder(connectionString).DataSource;
                    break;
                default:
                    var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                    Server = builder.TryGetValue("Data Source", out var dataSource) ? dataSource as string : null;
                    break;
            }
        }

        /// <summary>
        /// Copies every field, so a changed copy (e.g. another password) leaves the original as it was.
        /// </summary>
        public DatabaseDescriptor(DatabaseDescriptor databaseDescriptor)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));
            DatabaseSystem = databaseDescriptor.DatabaseSystem;
            Server = databaseDescriptor.Server;
            Database = databaseDescriptor.Database;
            User = databaseDescriptor.User;
            Password = databaseDescriptor.Password;
            UseIntegratedSecurity = databaseDescriptor.UseIntegratedSecurity;
        }

        public DatabaseSystemName DatabaseSystem { get; set; }

        public string Server { get; set; }

        public string Database { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public bool UseIntegratedSecurity { get; set; }

        /// <summary>
        /// The connection values of this descriptor.
        /// </summary>
        public ConnectionString ConnectionString => new ConnectionString(this);

        /// <summary>
        /// Splits Server ("name\instance[,port]") into its parts; a server without an instance gives
        /// empty parts and port 0.
        /// </summary>
        public void GetServerDetails(out string serverName, out string serverInstance, out int serverPort)
        {
            var parser = new SqlServerUriParser(Server);
            serverName = parser.ServerName;
            serverInstance = parser.ServerInstance;
            serverPort = parser.ServerPort;
        }

        /// <summary>
        /// The password is masked, so the text can go to logs and responses.
        /// </summary>
        public override string ToString()
        {
            return $"Database system: '{DatabaseSystem}'. Server: '{Server}'. Database: '{Database}'. User: '{User}'. Password: '***'. Integrated security: '{UseIntegratedSecurity}'.";
        }
    }
}
