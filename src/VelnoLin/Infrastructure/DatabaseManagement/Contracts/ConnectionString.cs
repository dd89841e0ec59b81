namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    using System;

    /// <summary>
    /// The connection values of a <see cref="DatabaseDescriptor"/>; it converts to the descriptor's connection string.
    /// </summary>
    public class ConnectionString
    {
        /// <summary>
        /// The user name that stands for the Windows account of the process when the descriptor uses integrated security.
        /// </summary>
        public const string SqlServerIntegratedSecurityUserName = "(Integrated Security)";

        private readonly DatabaseDescriptor _databaseDescriptor;

        public ConnectionString(DatabaseDescriptor databaseDescriptor)
        {
            _databaseDescriptor = databaseDescriptor ?? throw new ArgumentNullException(nameof(databaseDescriptor));
        }

        public string Server => _databaseDescriptor.Server;

        public string UserName => _databaseDescriptor.UseIntegratedSecurity ? null : _databaseDescriptor.User;

        public string Password => _databaseDescriptor.UseIntegratedSecurity ? null : _databaseDescriptor.Password;

        /// <summary>
        /// The account that connects: <see cref="SqlServerIntegratedSecurityUserName"/> with integrated security, otherwise the user.
        /// </summary>
        public string ExtractWindowsIntegratedUsername() => _databaseDescriptor.UseIntegratedSecurity ? SqlServerIntegratedSecurityUserName : _databaseDescriptor.User;

        /// <summary>
        /// The connection to another database of the same server with other credentials (integrated security without a user).
        /// </summary>
        public ConnectionString CloneForDifferentSecurity(string databaseName, string userName, string password) =>
            new ConnectionString(new DatabaseDescriptor(_databaseDescriptor)
            {
                Database = databaseName, User = userName, Password = password, UseIntegratedSecurity = string.IsNullOrEmpty(userName)
            });

        public static implicit operator string(ConnectionString connectionString) => connectionString._databaseDescriptor.BuildConnectionString();

        public override string ToString() => _databaseDescriptor.ToString();
    }
}
