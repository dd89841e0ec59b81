/*
 * Server hub that clients call with a serialized notification. It broadcasts the JSON string
 * unchanged to every connected client, including the caller, then passes it to the notification
 * service logic.
 */
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using VelnoLin.Services.NotificationService.Common;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Api.NotificationService.V1;

namespace VelnoLin.Services.NotificationService.Server
{
    public class NotificationServiceHub : Hub
    {
		private readonly NotificationServiceLogic _notificationServiceLogic;

		public NotificationServiceHub(NotificationServiceLogic notificationServiceLogic)
		{
			_notificationServiceLogic = notificationServiceLogic;
		}

		public void PushNotification(string jsonSerializedNotification)
		{
			if (NotificationConfig.IsEnabled == false) return;

            // The broadcast comes first, so clients are notified even if the logic call throws.
            Clients.All.NotifyClient(jsonSerializedNotification);
			_notificationServiceLogic.PushNotifications(new NotificationInfo(){InnerNotification = jsonSerializedNotification});
        }
	}
}
