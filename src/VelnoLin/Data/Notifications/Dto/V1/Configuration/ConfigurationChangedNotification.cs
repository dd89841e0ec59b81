using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;

namespace VelnoLin.Data.Notifications.Dto.V1.Configuration
{
    public class ConfigurationChangedNotification
    {
        public ConfigurationChangedNotification(string typeIdentifier, ConfigurationStorageType configurationStorageType, string sendingClientName)
        {
            TypeIdentifier = typeIdentifier;
            ConfigurationStorageType = configurationStorageType;
            SendingClientName = sendingClientName;
        }

        public string TypeIdentifier { get; }

        public ConfigurationStorageType ConfigurationStorageType { get; }

        public string SendingClientName { get; }
    }
}
