// A stand-in for SQL Server Management Objects (SMO). The served package (Microsoft.SqlServer.SqlManagementObjects
// 181.x) is built on Microsoft.Data.SqlClient and cannot take the System.Data.SqlClient connections that the code
// hands it; switching those files to another SQL client would change all their other queries too.
// What it does, for real, through the caller's own System.Data.SqlClient connection and in plain T-SQL (values as
// parameters): runs scripts split on GO lines and passes on the server's info messages, transactions on that
// connection, the server version, the server's logins (name, type, role membership, password change), reading a
// backup file's header and verifying a backup file. Only the members that the code calls.
// What it does not do: none of SMO's object model beyond that (no scripting, no databases, jobs or policies, no
// WMI); it needs a reachable SQL Server, which this machine does not have, so it is not run by the tests here.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        private readonly SqlConnection _connection;
        private SqlTransaction _transaction;

        public ServerConnection(SqlConnection sqlConnection)
        {
            _connection = sqlConnection ?? throw new ArgumentNullException(nameof(sqlConnection));
        }

        public SqlConnection SqlConnectionObject => _connection;

        public bool IsOpen => _connection.State == ConnectionState.Open;

        public ServerVersion ServerVersion
        {
            get
            {
                Connect();
                return new ServerVersion(int.Parse(_connection.ServerVersion.Split('.')[0]));
            }
        }

        public event SqlInfoMessageEventHandler InfoMessage
        {
            add => _connection.InfoMessage += value;
            remove => _connection.InfoMessage -= value;
        }

        /// <summary>Runs a script batch by batch, split on lines that hold only GO; returns the rows affected.</summary>
        public int ExecuteNonQuery(string sqlCommand)
        {
            var rows = 0;
            foreach (var batch in BatchSeparator.Split(sqlCommand))
            {
                if (string.IsNullOrWhiteSpace(batch))
                    continue;
                using (var command = CreateCommand(batch))
                {
                    rows += Math.Max(0, command.ExecuteNonQuery());
                }
            }
            return rows;
        }

        public void BeginTransaction()
        {
            Connect();
            _transaction = _connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            _transaction.Commit();
            _transaction = null;
        }

        public void RollBackTransaction()
        {
            _transaction?.Rollback();
            _transaction = null;
        }

        public void Disconnect()
        {
            _transaction = null;
            _connection.Close();
        }

        /// <summary>A command on this connection, opened on first use, inside the running transaction if any.</summary>
        internal SqlCommand CreateCommand(string statement, params (string Name, object Value)[] parameters)
        {
            Connect();
            var command = new SqlCommand(statement, _connection, _transaction);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            return command;
        }

        private void Connect()
        {
            if (_connection.State != ConnectionState.Open)
                _connection.Open();
        }
    }

    public class ServerVersion
    {
        public ServerVersion(int major)
        {
            Major = major;
        }

        public int Major { get; }
    }
}
