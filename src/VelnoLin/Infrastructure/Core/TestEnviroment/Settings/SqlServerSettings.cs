using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Configuration;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
    /// <summary>
    /// Contains configuration settings for a SQL server.
    /// </summary>
    internal class SqlServerSettings
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards, so every lookup sees the
        /// same set of servers for the life of the AppDomain.
        /// </summary>
        private static Dictionary<DatabaseSettingsKey, SqlServerSettings> _repository;
        private DatabaseSettingsKey _settingsKey;
        private SqlServerInstanceSettings _instanceSettings;
        private string _defaultDatabaseName;
        private CredentialSettings _defaultAdminCredentialSettings;
        private CredentialSettings _defaultUserCredentialSettings;

        /// <summary>
        /// Prevents a default instance of the <see cref="SqlServerSettings"/> class from being created.
        /// </summary>
        private SqlServerSettings()
        {
        }

        /// <summary>
        /// Initializes the <see cref="SqlServerSettings"/> class.
        /// </summary>
        static SqlServerSettings()
        {
            _repository = new Dictionary<DatabaseSettingsKey, SqlServerSettings>();

            // Any exception thrown here, including a missing required value, surfaces as a
            // TypeInitializationException on first use of the class, and the type then stays
            // unusable for the rest of the run.
            foreach (var element in TestConfigurationManager.TestEnvironmentSection.DatabaseServers)
            {
                var key = DatabaseSettingsKey.Create(element);
                // Dictionary.Add throws on a repeated key, so two configured servers that produce
                // equal keys stop initialization instead of one silently replacing the other.
                _repository.Add(key, Create(key, element));
            }
        }

        /// <summary>
        /// Create's the database server settings instances.
        /// </summary>
        /// <param name="key">The map key.</param>
        /// <param name="element">The configuration element.</param>
        /// <returns>The created <see cref="SqlServerSettings"/> entry.</returns>
        private static SqlServerSettings Create(object key, object element)
        {
            Assertion.NotNull(key, () => key);
            Assertion.NotNull(element, () => element);

            var instance = new SqlServerSettings();
            instance.SettingsKey = (DatabaseSettingsKey)key;
            instance.InstanceSettings = SqlServerInstanceSettings.Create((SqlServerElement)element);

            // default database name and credentials.
            instance.DefaultDatabaseName = ((SqlServerElement)element).DefaultDatabaseName;
            // The database name, both logins and both passwords are each required; a null, empty
            // or whitespace-only value rejects the whole server entry and, through the static
            // constructor, all server settings.
            if (String.IsNullOrWhiteSpace(instance.DefaultDatabaseName))
            {
                throw new ConfigurationErrorsException("Configuration value 'defaultDatabaseName' is not set.");
            }

            string defaultAdminLogin = ((SqlServerElement)element).DefaultAdminLogin;
            if (String.IsNullOrWhiteSpace(defaultAdminLogin))
            {
                throw new ConfigurationErrorsException("Configuration value 'defaultAdminLogin' is not set.");
            }

            string defaultAdminPassword = ((SqlServerElement)element).DefaultAdminPassword;
            if (String.IsNullOrWhiteSpace(defaultAdminPassword))
            {
                throw new ConfigurationErrorsException("Configuration value 'defaultAdminPassword' is not set.");
            }

            // Credentials are only built after both login and password have passed their checks,
            // so a returned instance never holds a half-set credential.
            instance.DefaultAdminCredentialSettings = new CredentialSettings(defaultAdminLogin, defaultAdminPassword);

            string defaultUserLogin = ((SqlServerElement)element).DefaultUserLogin;
            if (String.IsNullOrWhiteSpace(defaultUserLogin))
            {
                throw new ConfigurationErrorsException("Configuration value 'defaultUserLogin' is not set.");
            }
            
            string defaultUserPassword = ((SqlServerElement)element).DefaultUserPassword;
            if (String.IsNullOrWhiteSpace(defaultUserPassword))
            {
                throw new ConfigurationErrorsException("Configuration value 'defaultUserPassword' is not set.");
            }

            instance.DefaultUserCredentialSettings = new CredentialSettings(defaultUserLogin, defaultUserPassword);

            return instance;
        }

        /// <summary>
        /// Gets the repository entry for a specific settins key.
        /// </summary>
        /// <param name="key">The database settings key.</param>
        /// <returns>The repository entry for the settings key.</returns>
        public static SqlServerSettings Get(DatabaseSettingsKey key)
        {
            // The key is validated before lookup so a malformed key fails on its own terms rather
            // than as a not-found miss.
            key.Assert();

            SqlServerSettings settings;
            if (_repository.TryGetValue(key, out settings))
            {
                return settings;
            }

            // A missing entry throws rather than returning null, so callers can use the result
            // without a null check.
            throw new IndexOutOfRangeException(String.Format("Unable to find SQL server settings. {0}", key.ToLogMessage()));
        }

        /// <summary>
        /// Gets the <see cref="DatabaseSettingsKey"/> instance.
        /// </summary>
        /// <value>The <see cref="DatabaseSettingsKey"/> instance.</value>
        public DatabaseSettingsKey SettingsKey
        {
            get
            {
                return this._settingsKey;
            }

            private set
            {
                this._settingsKey = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="SqlServerInstanceSettings"/> instance.
        /// </summary>
        /// <value>The <see cref="SqlServerInstanceSettings"/> instance.</value>
        public SqlServerInstanceSettings InstanceSettings
        {
            get
            {
                return this._instanceSettings;
            }

            private set
            {
                this._instanceSettings = value;
            }
        }

        /// <summary>
        /// Gets the name of the default database.
        /// </summary>
        public string DefaultDatabaseName
        {
            get
            {
                return this._defaultDatabaseName;
            }

            private set
            {
                this._defaultDatabaseName = value;
            }
        }

        /// <summary>
        /// Gets the default sql admin credentials.
        /// </summary>
        public CredentialSettings DefaultAdminCredentialSettings
        {
            get
            {
                return this._defaultAdminCredentialSettings;
            }

            private set
            {
                this._defaultAdminCredentialSettings = value;
            }
        }

        /// <summary>
        /// Gets the default user credentials.
        /// </summary>
        public CredentialSettings DefaultUserCredentialSettings
        {
            get
            {
                return this._defaultUserCredentialSettings;
            }

            private set
            {
                this._defaultUserCredentialSettings = value;
            }
        }
    }
}
