/*
 * Sends notifications from inside the server process directly to all connected clients through the
 * hub context, with no client connection. One overload serializes an object with its type name
 * embedded; the other forwards an already serialized string unchanged.
 */
using System;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.NotificationService.Server
{
	public class NotificationServiceSender : INotificationSender
	{
        private readonly JsonSerializerSettings _jsonSettings;
        /// <summary>
        /// Resolved once from GlobalHost's connection manager when the instance is created, then
        /// reused for every send.
        /// </summary>
        private readonly IHubContext _hubContext = GlobalHost.ConnectionManager.GetHubContext<NotificationServiceHub>();
		private readonly ILogger _logger;

		public NotificationServiceSender(ILoggerService loggerService)
		{
			ClientGuid = Guid.NewGuid();

            _jsonSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                // As the notification service logic does: a DTO that holds its parent (a descriptor's localizations) goes out once, by reference.
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                Binder = new JsonBinder()
            };
			// Unlike the legacy client, a null loggerService throws here.
			_logger = loggerService.GetLogger(GetType());
		}

		public Guid ClientGuid { get; }

		public void Inform(object notification)
		{
			if (NotificationConfig.IsEnabled == false) return;

			_logger.Debug($"[NEW] {nameof(NotificationServiceSender)}.{nameof(Inform)}(object): Sending notification of type {notification.GetType()} to all clients...");
			// Serialized against typeof(object) so the root carries the type name that the
			// receivers' binder resolves.
			var serializedObject = JsonConvert.SerializeObject(notification, typeof(object), _jsonSettings);
			_hubContext.Clients.All.NotifyClient(serializedObject);
			_logger.Debug("Sent...");
		}

		/// <summary>
		/// The string is forwarded with no check or re-serialization, so the caller must pass a
		/// payload that receivers can deserialize.
		/// </summary>
		public void Inform(string innerNotification)
		{
			if (NotificationConfig.IsEnabled == false) return;

			_logger.Debug($"[NEW] {nameof(NotificationServiceSender)}.{nameof(Inform)}(string): Sending notification <{innerNotification}> to all clients...");
			_hubContext.Clients.All.NotifyClient(innerNotification);
		}
	}
}
