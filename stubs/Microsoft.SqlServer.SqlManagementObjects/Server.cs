// Part of the SMO stand-in (see ServerConnection.cs): a server's logins.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        private LoginCollection _logins;

        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; }

        public LoginCollection Logins => _logins ?? (_logins = new LoginCollection(this));
    }

    public class LoginCollection
    {
        private readonly List<Login> _logins = new List<Login>();

        internal LoginCollection(Server server)
        {
            using (var command = server.ConnectionContext.CreateCommand(
                       "SELECT name, type FROM sys.server_principals WHERE type IN ('S', 'U', 'G', 'C', 'K')"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    _logins.Add(new Login(server, reader.GetString(0), ToLoginType(reader.GetString(1))));
            }
        }

        public int Count => _logins.Count;

        public Login this[string name] => _logins.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string name) => this[name] != null;

        private static LoginType ToLoginType(string principalType)
        {
            switch (principalType.Trim())
            {
                case "U": return LoginType.WindowsUser;
                case "G": return LoginType.WindowsGroup;
                case "C": return LoginType.Certificate;
                case "K": return LoginType.AsymmetricKey;
                default: return LoginType.SqlLogin;
            }
        }
    }

    public class Login
    {
        private readonly Server _server;

        internal Login(Server server, string name, LoginType loginType)
        {
            _server = server;
            Name = name;
            LoginType = loginType;
        }

        public string Name { get; }

        public LoginType LoginType { get; }

        public bool IsMember(string role)
        {
            using (var command = _server.ConnectionContext.CreateCommand("SELECT IS_SRVROLEMEMBER(@role, @login)", ("@role", role), ("@login", Name)))
            {
                return Equals(command.ExecuteScalar(), 1);
            }
        }

        public void ChangePassword(string newPassword)
        {
            const string alterLogin =
                "DECLARE @statement nvarchar(max) = N'ALTER LOGIN ' + QUOTENAME(@login) + " +
                "N' WITH PASSWORD = N''' + REPLACE(@password, N'''', N'''''') + N''''; EXEC (@statement);";
            using (var command = _server.ConnectionContext.CreateCommand(alterLogin, ("@login", Name), ("@password", newPassword)))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    public enum LoginType
    {
        WindowsUser,
        WindowsGroup,
        SqlLogin,
        Certificate,
        AsymmetricKey
    }

    public static class SqlSmoObject
    {
        /// <summary>The string as a T-SQL Unicode literal: N'...' with its quotes doubled.</summary>
        public static string MakeSqlString(string value) => "N'" + value.Replace("'", "''") + "'";
    }

    public class UnsupportedFeatureException : Exception
    {
        public UnsupportedFeatureException(string message) : base(message)
        {
        }
    }
}
