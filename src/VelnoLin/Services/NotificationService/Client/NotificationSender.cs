/*
 * Pushes notifications to the server hub. Inform serializes the object with its concrete type name
 * embedded and invokes the hub's PushNotification on a background task, so the caller doesn't wait
 * for the round trip. If that call faults, a continuation logs the fault, reconnects and invokes
 * once more with a fresh serialization.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Services.NotificationService.Client
{
	public class NotificationSender : SignalrProxy, INotificationSender
	{
        private readonly JsonSerializerSettings _jsonSettings;
        public NotificationSender(string notificationClientBaseAddress, ILoggerService loggerService) : base(notificationClientBaseAddress, loggerService)
		{
			ClientGuid = Guid.NewGuid();

            _jsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = new JsonBinder()
            };
			if (NotificationConfig.IsClientSideTracingEnabled)
				try
				{
					HubConnection.TraceLevel = Microsoft.AspNet.SignalR.Client.TraceLevels.All;
					HubConnection.TraceWriter = new System.IO.StreamWriter("VelnoLin.Services.NotificationService.Client.NotificationSender.txt");
					_logger?.Warn("Your notifications will be traced. Don't use this in productive environment!");
				}
				catch (Exception ex)
				{
					_logger?.Error("Error while initializing tracing", ex);
				}
		}

		public Guid ClientGuid { get; }

		public void Inform(object notification)
		{
			try
			{
				if (NotificationConfig.IsEnabled == false) return;

				_logger.Debug($"[NEW] Sending notification of type {notification.GetType()}");
									   
				// Serializing against typeof(object) makes Auto handling write the concrete type
				// name at the root, which the receivers' binder needs to rebuild the type.
				Task.Run(() => Hub.Invoke("PushNotification", JsonConvert.SerializeObject(notification, typeof(object), _jsonSettings)))
					.ContinueWith(task =>
					{
						_logger.Error(task.Exception);
						Reconnect();
						Hub.Invoke("PushNotification", JsonConvert.SerializeObject(notification, typeof(object), _jsonSettings));
					}, TaskContinuationOptions.OnlyOnFaulted)
					.ObserveExceptions();
				// Logged as soon as the call is scheduled, before the hub call completes.
				_logger.Debug("Sent...");
			}
			catch (Exception e)
			{
				_logger.Error("Failed to push notification to server", e);
			}
		}
	}
}
