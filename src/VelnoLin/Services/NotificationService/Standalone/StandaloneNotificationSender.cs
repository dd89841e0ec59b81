/*
 * Delivers notifications in process by serializing them and handing the JSON directly to a
 * StandaloneNotificationReceiver. It uses the same type-name and reference settings as the server
 * sender, so the receiver gets a payload shaped like one sent over the hub.
 */
using System;
using Newtonsoft.Json;
using VelnoLin.Services.NotificationService.Client;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.NotificationService.Types;

namespace VelnoLin.Services.NotificationService.Standalone
{
    public class StandaloneNotificationSender : INotificationSender
    {
        private readonly StandaloneNotificationReceiver _standaloneNotificationReceiver;
        private readonly JsonSerializerSettings _jsonSettings;

        public StandaloneNotificationSender(StandaloneNotificationReceiver standaloneNotificationReceiver)
        {
            // Senders sharing one receiver reach the same registrations.
            _standaloneNotificationReceiver = standaloneNotificationReceiver;
            _jsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                // As the server's sender: a DTO that holds its parent (a descriptor's localizations) goes once, by reference.
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                Binder = new JsonBinder()
            };

			ClientGuid = Guid.NewGuid();
        }

        public Guid ClientGuid { get; }

        public void Inform(object notification)
        {
            if (NotificationConfig.IsEnabled == false) return;

            // Serialization and deserialization run on the caller's thread, so a failure in either
            // propagates to the caller rather than being logged.
            _standaloneNotificationReceiver.NotifyClient(JsonConvert.SerializeObject(notification, typeof(object), _jsonSettings));
        }
    }
}
