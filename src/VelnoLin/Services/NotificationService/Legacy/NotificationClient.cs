/*
 * Adapts a separate sender and receiver to the V1 notification client and sender interfaces.
 * Inform checks the enabled flag and forwards to the sender through an observed task. The
 * receiver's connection events are logged and raised again as this class's own events.
 * Registrations subscribe to every message on the receiver and filter by type inside a wrapper.
 */
using System;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Services.NotificationService.Legacy
{
	public class NotificationClient : VelnoLin.Api.NotificationService.V1.INotificationClient, VelnoLin.Api.NotificationService.V1.INotificationSender
	{
		private readonly INotificationSender _notificationSender;
		private readonly INotificationReceiver _notificationReceiver;
		private ILogger _logger;

		public NotificationClient(INotificationSender notificationSender, INotificationReceiver notificationReceiver, ILoggerService loggerService)
		{
			// A null loggerService leaves the logger null, which is why every log call here is
			// null-conditional.
			_logger = loggerService?.GetLogger(GetType());

			// This identifier belongs to the adapter and is separate from the sender's own
			// ClientGuid.
			ClientGuid = Guid.NewGuid();

			_notificationSender = notificationSender;

			_notificationReceiver = notificationReceiver;
			// The receiver must not be null, because subscribing dereferences it.
			_notificationReceiver.CommunicationEstablished += OnNotificationReceiverOnCommunicationEstablished;
			_notificationReceiver.CommunicationLost += OnNotificationReceiverOnCommunicationLost;
		}

		private void OnNotificationReceiverOnCommunicationLost()
		{
			_logger?.Warn("Communication lost handler triggered...");
			CommunicationLost?.Invoke();
		}

		private void OnNotificationReceiverOnCommunicationEstablished()
		{
			_logger?.Info("Communication established handler triggered...");
			CommunicationEstablished?.Invoke();
		}

		public Guid ClientGuid { get; }

		public void Inform(object notification)
		{
			if (NotificationConfig.IsEnabled == false) return;

			_logger?.Debug($"Inform triggered...");
			ObservedTask.RunObserved(() => _notificationSender.Inform(notification));
		}

		/// <summary>
		/// Because the registration is for object, the receiver matches every message and lists
		/// object, not T, among its registered types. The pattern match checks the wrapper's inner
		/// notification if it is non-null, otherwise the message itself. For example, a
		/// NotificationMessage wrapping a T reaches the callback as that T.
		/// </summary>
		public IDisposable RegisterFor<T>(Action<T> callback)
		{
			_logger?.Debug($"RegisterFor<{typeof(T).Name}> triggered with callback {callback?.Method.Name} in type {callback?.Target?.GetType().FullName}...");
			// What the notification managers publish comes in a NotificationMessage: its notification is heard too.
			return _notificationReceiver.RegisterFor<object>(notification => { if (((notification as VelnoLin.Services.Notifications.NotificationMessage)?.Notification ?? notification) is T received) callback(received); });
		}

		public event Action CommunicationEstablished;
		public event Action CommunicationLost;
	}
}
