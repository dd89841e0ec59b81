/*
 * Builds a SQL Server connection string from a server, a database and either Windows integrated
 * security or a user and password. The two shorter constructors forward to the full one and fix
 * the security flag. GenerateConnectionString then picks one of two formats from that flag and
 * inserts the stored values as given.
 */
namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
    public class SqlServerConnectionStringGenerator
    {
        private readonly string _server;
        private readonly string _database;
        private readonly bool _useIntegratedSecurity;
        private readonly string _user;
        private readonly string _password;

        /// <summary>
        /// Integrated-security form: user and password are stored as empty strings and never reach
        /// the output.
        /// </summary>
        public SqlServerConnectionStringGenerator(string server, string database)
            : this(server, database, true, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Passing credentials always turns integrated security off.
        /// </summary>
        public SqlServerConnectionStringGenerator(string server, string database, string user, string password)
            : this(server, database, false, user, password)
        {
        }

        public SqlServerConnectionStringGenerator(string server, string database
            , bool useIntegratedSecurity, string user, string password)
        {
            _server = server;
            _database = database;
            _useIntegratedSecurity = useIntegratedSecurity;
            _user = user;
            _password = password;
        }

        public string GenerateConnectionString()
        {
            // Only the non-integrated format carries User Id and Password; for example, server
            // "db1" and database "Sales" with integrated security give "Data Source=db1;Initial
            // Catalog=Sales;Integrated Security=true".
            return !_useIntegratedSecurity
                ? string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}"
                , _server
                , _database
                , _user
                , _password)
                : string.Format("Data Source={0};Initial Catalog={1};Integrated Security=true"
                , _server
                , _database);
        }
    }
}
