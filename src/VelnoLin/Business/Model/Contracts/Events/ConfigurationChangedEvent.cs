using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is sent when a configuration changed.
    /// </summary>
    public class ConfigurationChangedEvent : FenterixEvent<ConfigurationChangedArgs>
    {
    }

    /// <summary>
    /// Provides information about changed configurations.
    /// </summary>
    public class ConfigurationChangedArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationChangedArgs"/> class.
        /// </summary>
        public ConfigurationChangedArgs(string configurationType, ConfigurationStorageLocation configurationStorageType, string sendingClientName)
        {
            // Values are stored as given; null names are not rejected.
            ConfigurationType = configurationType;
            ConfigurationStorageType = configurationStorageType;
            // Lets receivers recognize notifications sent by their own client.
            SendingClientName = sendingClientName;
        }

        /// <summary>
        /// Gets the configuration type.
        /// </summary>
        public string ConfigurationType { get; private set; }

        /// <summary>
        /// Gets the storage location of the configuration.
        /// </summary>
        public ConfigurationStorageLocation ConfigurationStorageType { get; private set; }

        /// <summary>
        /// Gets the name of the sending client.
        /// </summary>
        public string SendingClientName { get; private set; }
    }
}
