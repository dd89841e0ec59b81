/*
 * Collects the parts of a SQL Server connection through chained calls and turns them into a
 * DatabaseDescriptor whose system is SqlServer. The server address is held twice, as a whole data
 * source string and as host, instance and port, and the setters keep both in step: setting a whole
 * data source parses it into the parts, while setting one part rebuilds the string from all three.
 * Values can also be copied in from a connection string or an existing descriptor, and checking
 * happens only in Build.
 */
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class SqlServerDatabaseDescriptorBuilder
    {
        /// <summary>
        /// Full server string written to DatabaseDescriptor.Server; whichever of it or the three
        /// parts below was set last decides the address.
        /// </summary>
        private string _dataSource;
        private string _serverName;
        private string _serverInstance;
        private int? _serverPort;
        private string _databaseName;
        private string _userName;
        private string _password;
        private bool _useIntegratedSecurity;


        public SqlServerDatabaseDescriptorBuilder WithDataSource(
            string dataSource)
        {
            DoSetSqlDataSource(dataSource);
            return this;
        }


        /// <summary>
        /// Sets server host name (DNS name or IP).
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithServerHostName(
            string serverHostName)
        {
            _serverName = serverHostName;
            // Rebuilds from all three parts, so an instance or port set earlier, including one
            // parsed from a previous data source, is kept; if no other server setter ran first,
            // instance and port are passed as null.
            _dataSource = SqlServerDataSourceGenerator.GenerateDataSource(_serverName, _serverInstance, _serverPort);
            return this;
        }


        /// <summary>
        /// Sets server instance name.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithServerInstanceName(
            string serverInstanceName)
        {
            _serverInstance = serverInstanceName;
            _dataSource = SqlServerDataSourceGenerator.GenerateDataSource(_serverName, _serverInstance, _serverPort);
            return this;
        }

        /// <summary>
        /// Sets server port.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithServerPort(
            int? serverPort)
        {
            _serverPort = serverPort;

            _dataSource = SqlServerDataSourceGenerator.GenerateDataSource(_serverName, _serverInstance, _serverPort);

            return this;
        }


        /// <summary>
        /// Sets database name to MASTER.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithMasterDatabaseName()
        {
            // Overwrites any name set before; the later of this and WithDatabaseName wins.
            _databaseName = "Master";
            return this;
        }


        /// <summary>
        /// Sets database name.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithDatabaseName(
            string databaseName)
        {
            _databaseName = databaseName;
            return this;
        }


        /// <summary>
        /// Sets database user name for connection.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithUserName(
            string userName)
        {
            _userName = userName;
            return this;
        }


        /// <summary>
        /// Sets database user password for connection.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithPassword(
            string password)
        {
            _password = password;
            return this;
        }


        /// <summary>
        /// Uses integrated security (Windows Authentication).
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder WithUseIntegratedSecurity(
            bool useIntegratedSecurity)
        {
            _useIntegratedSecurity = useIntegratedSecurity;
            return this;
        }


        /// <summary>
        /// Returns a SqlServerDatabaseDescriptorBuilder based on the provided connection string.
        /// </summary>
        public SqlServerDatabaseDescriptorBuilder PopulateByConnectionString(
            string connectionString)
        {
            // The connection string is parsed before any field of this builder is written, so a
            // string that fails to parse leaves earlier settings intact.
            SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(connectionString);

            // Every field is replaced, so values from earlier calls are lost even when the string
            // omits that key.
            DoSetSqlDataSource(csBuilder.DataSource);
            _databaseName = csBuilder.InitialCatalog;
            _userName = csBuilder.UserID;
            _password = csBuilder.Password;
            _useIntegratedSecurity = csBuilder.IntegratedSecurity;

            return this;
        }


        public SqlServerDatabaseDescriptorBuilder PopulateByDatabaseDescriptor(
           DatabaseDescriptor databaseDescriptor)
        {
            // The descriptor must be non-null and target SqlServer; both checks come before any
            // field is copied.
            Assertion.NotNull(databaseDescriptor, nameof(databaseDescriptor));
            Assertion.IsTrue(databaseDescriptor.DatabaseSystem == DatabaseSystemName.SqlServer, "The passed database descriptor must target sql server.");

            // Server goes through the parser like any data source, so host, instance and port
            // match what was copied.
            DoSetSqlDataSource(databaseDescriptor.Server);
            _databaseName = databaseDescriptor.Database;
            _userName = databaseDescriptor.User;
            _password = databaseDescriptor.Password;
            _useIntegratedSecurity = databaseDescriptor.UseIntegratedSecurity;

            return this;
        }


        /// <summary>
        /// Returns the DatabaseDescriptor.
        /// </summary>
        public DatabaseDescriptor Build()
        {
            // A new descriptor is made on each call and the builder keeps its state, so Build can
            // be called again after further changes.
            DatabaseDescriptor databaseDescriptor = new DatabaseDescriptor() { DatabaseSystem = DatabaseSystemName.SqlServer };

            databaseDescriptor.Server = _dataSource;
            databaseDescriptor.Database = _databaseName;
            databaseDescriptor.User = _userName;
            databaseDescriptor.Password = _password;
            databaseDescriptor.UseIntegratedSecurity = _useIntegratedSecurity;

            // Setters do no checking, so an incomplete combination surfaces only here.
            databaseDescriptor.Assert();

            return databaseDescriptor;
        }





        private void DoSetSqlDataSource(string dataSource)
        {
            _dataSource = dataSource;

            // All three parts are overwritten from the parser's tuple, so an instance or port set
            // earlier does not survive a new data source.
            var parsedResult = SqlServerDataSourceParser.Parse(dataSource);

            _serverName = parsedResult.Item1;
            _serverInstance = parsedResult.Item2;
            _serverPort = parsedResult.Item3;
        }
    }

}
