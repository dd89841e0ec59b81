/*
 * Polls the notification service on a background thread for this client's Guid, rebuilds each
 * message from its embedded type name and hands it to every registration whose type it is an
 * instance of. Inform serializes the same way and pushes outward. The registration list is shared
 * by callers and the polling thread under a lock. Connection events fire only when the state
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace VelnoLin.Api.NotificationService.V1.Client
{
	[Obsolete("The old notification may not be used anymore. It has to stay for a while in InProcess API V1/V2")]
	public class NotificationClient : INotificationClient, INotificationSender
	{
		private readonly INotificationService _notificationService;
		private readonly JsonSerializerSettings _jsonSettings;
		private readonly TimeSpan _pollingInterval = TimeSpan.FromMilliseconds(1500);
		private readonly List<NotifyRegistration> _registrations = new List<NotifyRegistration>();

		[Obsolete("The old notification may not be used anymore. It has to stay for a while in InProcess API V1/V2")]
		public NotificationClient(INotificationService notificationService)
		{
			ClientGuid = Guid.NewGuid();

			// TypeNameHandling.All writes type names on both sides so the receiver can rebuild the
			// concrete type, and JsonBinder resolves those names.
			_jsonSettings = new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.All,
				Binder = new JsonBinder()
			};
			_notificationService = notificationService;

			// The thread starts inside the constructor, so handlers attached afterwards can miss
			// the first CommunicationEstablished.
			var pollingClient = new Thread(ThreadStarter)
			{
				IsBackground = true,
				Name = "NotificationClient_Polling"
			};
			pollingClient.Start();
		}

		private void ThreadStarter()
		{
			bool communicationEstablished = false;
			while (true)
			{
				try
				{
					PollingThreadProc();
					// Established fires on the first good poll after start or after a failure.
					// Lost fires only on a failure that follows success, so the two events always
					// alternate.
					if (!communicationEstablished)
					{
						OnCommunicationEstablished();
						communicationEstablished = true;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					if (communicationEstablished)
					{
						OnCommunicationLost();
						communicationEstablished = false;
					}
				}
				Thread.Sleep(_pollingInterval);
			}
		}

		public Guid ClientGuid { get; private set; }

		public event Action CommunicationEstablished;
		public event Action CommunicationLost;

		[Obsolete("The old notification may not be used anymore. It has to stay for a while in InProcess API V1/V2")]
		public IDisposable RegisterFor<T>(Action<T> callback)
		{
			// The cast holds because polling only invokes this for objects that are instances of
			// T.
			var registration = new NotifyRegistration(typeof(T), message => callback((T)message));

			lock (_registrations)
			{
				_registrations.Add(registration);
			}

			return registration;
		}

		[Obsolete("The old notification may not be used anymore. It has to stay for a while in InProcess API V1/V2")]
		public void Inform(object notification)
		{
			var notificationInfo = new NotificationInfo { InnerNotification = JsonConvert.SerializeObject(notification, _jsonSettings) };
			Trace.WriteLine($"NotificationClient.Inform: {notificationInfo.InnerNotification}");
			_notificationService.PushNotifications(notificationInfo);
		}

		private void PollingThreadProc()
		{
			// Messages that fail to deserialize are logged and dropped instead of aborting the
			// poll, and the rest keep their order.
			var notifications = _notificationService.GetNotifications(ClientGuid).Notifications.Select(notificationInfo =>
			{
				try
				{
					Trace.WriteLine($"received notification: {notificationInfo.InnerNotification}");
					return JsonConvert.DeserializeObject(notificationInfo.InnerNotification, _jsonSettings);
				}
				catch (Exception e)
				{
					Trace.WriteLine(e);
					return null;
				}
			}).Where(deserializedObject => deserializedObject != null).ToList();

			IReadOnlyCollection<NotifyRegistration> snapshotRegistrations;
			lock (_registrations)
			{
				// Disposed entries are purged here. Callbacks then run on a copy outside the lock,
				// so other threads are not blocked, and registrations added meanwhile count from
				// the next poll.
				_registrations.RemoveAll(notifyRegistration => notifyRegistration.IsDeregistered);
				snapshotRegistrations = _registrations.ToList();
			}

			foreach (var deserializedNotification in notifications)
			{
				var associatedRegistrations = snapshotRegistrations
					.Where(notifyRegistration => notifyRegistration.MessageType.IsInstanceOfType(deserializedNotification)).ToList();
				foreach (var notifyRegistration in associatedRegistrations)
				{
					// An exception from a callback skips the rest of this batch, and ThreadStarter
					// treats it as lost communication.
					notifyRegistration.Callback(deserializedNotification);
				}
			}
		}

		private void OnCommunicationEstablished()
		{
			var evt = CommunicationEstablished;
			evt?.Invoke();
		}

		private void OnCommunicationLost()
		{
			var evt = CommunicationLost;
			evt?.Invoke();
		}
	}
}
