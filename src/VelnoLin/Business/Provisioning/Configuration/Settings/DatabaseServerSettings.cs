/*
 * Holds one database server's name, instance and port together with the databases and logins that
 * belong to it, identified by a key through IKeyedSettings. Nothing here checks or fills the
 * values.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    public class DatabaseServerSettings : IKeyedSettings
    {
        private string _key;
        private string _serverName;
        private string _instanceName;
        /// <summary>
        /// Nullable, so an unset port can be told apart from any number.
        /// </summary>
        private int? _port;
        /// <summary>
        /// Neither collection is initialised, so both stay null until assigned and callers must
        /// check before enumerating.
        /// </summary>
        private IEnumerable<DatabaseSettings> _databaseSettings;
        private IEnumerable<DatabaseLoginSettings> _databaseLoginSettings;

        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public string ServerName
        {
            get => _serverName;
            set => _serverName = value;
        }

        public string InstanceName
        {
            get => _instanceName;
            set => _instanceName = value;
        }

        public int? Port
        {
            get => _port;
            set => _port = value;
        }

        public IEnumerable<DatabaseSettings> DatabaseSettings
        {
            get => _databaseSettings;
            set => _databaseSettings = value;
        }

        public IEnumerable<DatabaseLoginSettings> DatabaseLoginSettings
        {
            get => _databaseLoginSettings;
            set => _databaseLoginSettings = value;
        }
    }
}
