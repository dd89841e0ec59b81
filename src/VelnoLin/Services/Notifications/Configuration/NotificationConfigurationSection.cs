using System.Configuration;

namespace VelnoLin.Services.Notifications.Configuration
{
    /// <summary>
    /// The "notificationConfiguration" section of a program's configuration file: the id of this
    /// client and the server of the notification service, each as &lt;element value="..."/&gt;.
    /// </summary>
    public class NotificationConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("clientId")]
        public ValueElement ClientId => (ValueElement)this["clientId"];

        [ConfigurationProperty("serverName")]
        public ValueElement ServerName => (ValueElement)this["serverName"];
    }

    public class ValueElement : ConfigurationElement
    {
        [ConfigurationProperty("value")]
        public string Value
        {
            get => (string)this["value"];
            set => this["value"] = value;
        }
    }
}
