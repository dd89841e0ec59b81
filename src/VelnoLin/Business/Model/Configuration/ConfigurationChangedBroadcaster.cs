/*
 * Subscribes once, at construction, to the configuration's save event and forwards each saved type
 * identifier to the notification sender as a ConfigurationChangedNotification; the instance itself
 * keeps no state.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Services.NotificationService.Contracts;

namespace VelnoLin.Business.Model.Configuration
{
    public class ConfigurationChangedBroadcaster
    {
        /// <summary>
        /// Informiert alle Clients, dass sich die Konfiguration geändert hat.
        /// </summary>
        public ConfigurationChangedBroadcaster(IFenterixCategorizedConfiguration categorizedConfiguration, INotificationSender notificationClient)
        {
            categorizedConfiguration.ConfigurationSaved += typeIdentifier => notificationClient.Inform(new ConfigurationChangedNotification(typeIdentifier));
        }
    }
}
