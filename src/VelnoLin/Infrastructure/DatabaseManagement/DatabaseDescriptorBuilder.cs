/*
 * Assembles a DatabaseDescriptor step by step through chained setters, and keeps the combined
 * server string in step with its separate name, instance and port parts. Setting the whole server
 * string parses it into the three parts. Setting any one part rebuilds the server string from all
 * three current parts, so whichever of these setters runs last decides both forms. Build passes
 * the server string, database and credentials to the SQL Server connection string generator and
 * wraps the resulting string with the chosen database system.
 */
using System;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class DatabaseDescriptorBuilder
    {
        /// <summary>
        /// Values are held only until Build and are not validated here, so strings that are never
        /// set stay null and a port that is never set stays 0.
        /// </summary>
        private DatabaseSystemName DatabaseSystem { get; set; }
        private String Server { get; set; }
        private String ServerName { get; set; }
        private String ServerInstance { get; set; }
        private Int32 ServerPort { get; set; }
        private String Database { get; set; }
        private String User { get; set; }
        private String Password { get; set; }
        private Boolean UseIntegratedSecurity { get; set; }

        public DatabaseDescriptorBuilder()
        {
        }

        /// <summary>
        /// Copies every field from an existing descriptor so that chosen values can be changed
        /// before rebuilding. The server parts come from the descriptor's own GetServerDetails
        /// split, not from a fresh parse.
        /// </summary>
        public DatabaseDescriptorBuilder(DatabaseDescriptor databaseDescriptor)
        {
            DatabaseSystem = databaseDescriptor.DatabaseSystem;
            Server = databaseDescriptor.Server;

            Database = databaseDescriptor.Database;
            User = databaseDescriptor.User;
            Password = databaseDescriptor.Password;
            UseIntegratedSecurity = databaseDescriptor.UseIntegratedSecurity;

            String serverName;
            String serverInstance;
            Int32 serverPort;

            databaseDescriptor.GetServerDetails(out serverName, out serverInstance, out serverPort);

            ServerName = serverName;
            ServerInstance = serverInstance;
            ServerPort = serverPort;
        }

        public DatabaseDescriptorBuilder ForDatabaseSystem(DatabaseSystemName databaseSystemName)
        {
            DatabaseSystem = databaseSystemName;
            return this;
        }
        public DatabaseDescriptorBuilder WithServer(String server)
        {
            Server = server;

            // Parsing replaces all three parts, so a name, instance or port set earlier is
            // discarded.
            var parser = new SqlServerUriParser(Server);

            ServerName = parser.ServerName;
            ServerInstance = parser.ServerInstance;
            ServerPort = parser.ServerPort;

            return this;
        }

        public DatabaseDescriptorBuilder WithServerName(String serverName)
        {
            ServerName = serverName;

            // The generator uses the instance and port already held. To change several parts, call
            // each setter in turn, since every call regenerates Server from the current values.
            var generator = new SqlServerUriGenerator(ServerName, ServerInstance, ServerPort);

            Server = generator.GenerateServerUri();

            return this;
        }

        public DatabaseDescriptorBuilder WithServerInstance(String serverInstance)
        {
            ServerInstance = serverInstance;

            var generator = new SqlServerUriGenerator(ServerName, ServerInstance, ServerPort);

            Server = generator.GenerateServerUri();

            return this;
        }

        public DatabaseDescriptorBuilder WithServerPort(Int32 serverPort)
        {
            ServerPort = serverPort;

            var generator = new SqlServerUriGenerator(ServerName, ServerInstance, ServerPort);

            Server = generator.GenerateServerUri();

            return this;
        }

        public DatabaseDescriptorBuilder WithDatabase(String database)
        {
            Database = database;
            return this;
        }
        public DatabaseDescriptorBuilder WithUser(String user)
        {
            User = user;
            return this;
        }
        public DatabaseDescriptorBuilder WithPassword(String password)
        {
            Password = password;
            return this;
        }
        public DatabaseDescriptorBuilder WithUseIntegratedSecurity(Boolean useIntegratedSecurity)
        {
            UseIntegratedSecurity = useIntegratedSecurity;
            return this;
        }

        public DatabaseDescriptor Build()
        {
            // The connection string always comes from the SQL Server generator, whatever
            // DatabaseSystem holds. The system name only travels alongside it in the new
            // descriptor.
            var generator = new SqlServerConnectionStringGenerator(Server, Database, UseIntegratedSecurity, User, Password);

            var connectionString = generator.GenerateConnectionString();

            return new DatabaseDescriptor(DatabaseSystem, connectionString);
        }
    }
}
