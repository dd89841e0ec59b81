/*
 * Turns one configured SQL Server element into validated connection settings through the single
 * factory Create, since the constructor is private. Server and instance must be non-blank, the
 * port falls back to 0 when missing or not an integer, and a seed credential is built only when a
 * login is configured. Each validation failure throws ConfigurationErrorsException naming the
 * attribute, and properties cannot change once Create returns.
 */
using System.Configuration;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Configuration;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
    internal class SqlServerInstanceSettings
    {
        #region Constructor

        private SqlServerInstanceSettings()
        {
        }

        internal static SqlServerInstanceSettings Create(SqlServerElement element)
        {
            Assertion.NotNull(element, () => element);

            SqlServerInstanceSettings adoNetConnection = new SqlServerInstanceSettings();

            string server = element.Server;

            if (string.IsNullOrWhiteSpace(server))
            {
                throw new ConfigurationErrorsException("Configuration value 'server' is not set.");
            }

            adoNetConnection.Server = server;

            string instance = element.Instance;

            if (string.IsNullOrWhiteSpace(instance))
            {
                throw new ConfigurationErrorsException("Configuration value 'instance' is not set.");
            }

            adoNetConnection.Instance = instance;

            // int.TryParse fails on null, empty or non-numeric text, so "1433" gives 1433 while ""
            // or "abc" leaves 0.
            if (!int.TryParse(element.Port, out var port))
            {
                port = 0;
            }

            adoNetConnection.Port = port;

            adoNetConnection.IntegratedSecurityIsApplicable = element.IntegratedSecurityApplicable;

            string userName = element.SeedLogin;
            string password = element.SeedPassword;

            // A login without a password is rejected in either security mode; a password without a
            // login passes and is dropped, because no credential is created below.
            if (!string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(password))
            {
                throw new ConfigurationErrorsException("Configuration value 'seedLogin' is set but 'seedPassword' is not set.");
            }

            // With integrated security off a login becomes mandatory, and together with the check
            // above a password too.
            if (!adoNetConnection.IntegratedSecurityIsApplicable)
            {
                if (string.IsNullOrWhiteSpace(userName))
                {
                    throw new ConfigurationErrorsException("'integratedSecurityApplicable' is not 1 but 'seedLogin' is not configured.");
                }
            }

            // Null here means no login was configured, which the checks above allow only when
            // integrated security is applicable.
            adoNetConnection.SeedCredentialSettings = string.IsNullOrWhiteSpace(userName) ? null : new CredentialSettings(userName, password);

            return adoNetConnection;
        }

        #endregion

        #region Settings

        public string Server { get; private set; }

        public string Instance { get; private set; }

        /// <summary>
        /// Holds 0 when the configured port was absent or unparsable.
        /// </summary>
        public int Port { get; private set; }

        public bool IntegratedSecurityIsApplicable { get; private set; }

        public CredentialSettings SeedCredentialSettings { get; private set; }

        #endregion
    }
}
