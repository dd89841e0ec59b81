/*
 * Receives notifications pushed over a SignalR hub connection, turns each JSON payload back into
 * an object and hands it to every callback registered for a type it is an instance of. Callers
 * register through RegisterFor and get back a NotifyRegistration. Disposing it only marks it, and
 * the next incoming notification removes it from the shared list. Connection state changes on the
 * hub are passed on as the CommunicationEstablished and CommunicationLost events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Services.NotificationService.Client
{
	public class NotificationReceiver : SignalrProxy, INotificationReceiver
	{
		/// <summary>
		/// With Auto type-name handling and the JsonBinder, the type name embedded in the payload
		/// decides which concrete type DeserializeObject builds.
		/// </summary>
		private readonly JsonSerializerSettings _jsonSettings;
		/// <summary>
		/// Shared by registration and dispatch. Every read and write locks on the list itself.
		/// </summary>
		private readonly List<NotifyRegistration> _registrations = new List<NotifyRegistration>();

		public NotificationReceiver(string notificationClientBaseAddress, ILoggerService loggerService) : base(notificationClientBaseAddress, loggerService)
		{
			_jsonSettings = new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Auto,
				Binder = new JsonBinder()
			};

			// Tracing writes all SignalR client traces to a file in the working directory. If
			// setting it up throws, the error is logged and construction goes on.
			if (NotificationConfig.IsClientSideTracingEnabled)
				try
				{
					HubConnection.TraceLevel = Microsoft.AspNet.SignalR.Client.TraceLevels.All;
					HubConnection.TraceWriter = new System.IO.StreamWriter("VelnoLin.Services.NotificationService.Client.NotificationReceiver.txt");
					_logger?.Warn("Your notifications will be traced. Don't use this in productive environment!");
				}
				catch (Exception ex)
				{
					_logger?.Error("Error while initializing tracing", ex);
				}

			// Reconnected raises CommunicationEstablished directly, and StateChanged raises it
			// again on any transition into Connected.
			HubConnection.Reconnected += OnCommunicationEstablished;
			HubConnection.StateChanged += HandleHubConnectionStateChanged;

			// The name must match the client method the hub calls, and the payload arrives as a
			// JSON string.
			Hub.On<string>(nameof(NotifyClient), NotifyClient);
		}

		private void HandleHubConnectionStateChanged(Microsoft.AspNet.SignalR.Client.StateChange change)
		{
			_logger.Debug($"Received state change from <{change.OldState}> to <{change.NewState}>");

			// Other states, such as Connecting and Reconnecting, raise nothing.
			switch (change.NewState)
			{
				case Microsoft.AspNet.SignalR.Client.ConnectionState.Connected:
					OnCommunicationEstablished();
					break;
				case Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected:
					OnCommunicationLost();
					break;
			}
		}

		public event Action CommunicationEstablished;

		public event Action CommunicationLost;

		/// <summary>
		/// Wraps the typed callback in one that casts. The cast holds because dispatch calls it
		/// only for messages that are instances of T.
		/// </summary>
		public IDisposable RegisterFor<T>(Action<T> callback)
		{
			_logger.Debug($"Received registration for type <{typeof(T).Name}> from <{callback.Method.Name}>");
			var registration = new NotifyRegistration(typeof(T), message => callback((T)message));

			lock (_registrations)
			{
				_registrations.Add(registration);
			}
			return registration;
		}
	
		public IDisposable RegisterFor(Type type, Action<object> callback)
		{
			_logger.Debug($"Received registration for type <{type.Name}> from <{callback.Method.Name}>");
			var registration = new NotifyRegistration(type, callback);
			lock (_registrations)
			{
				_registrations.Add(registration);
			}
			return registration;
		}

		/// <summary>
		/// Disposed registrations still count here until the next notification removes them.
		/// </summary>
		public ReadOnlyCollection<Type> RegisteredMessageTypes
		{
			get
			{
				ReadOnlyCollection<Type> result;
				lock (_registrations)
				{
					result = new ReadOnlyCollection<Type>(_registrations.Select(registration => registration.MessageType).Distinct().ToList());
				}
				return result;
			}
		}

		private void NotifyClient(string notification)
		{
			// When notifications are disabled, the payload is dropped before it is deserialized.
			if (NotificationConfig.IsEnabled == false) return;

			var deserializedNotification = JsonConvert.DeserializeObject(notification, _jsonSettings);
			_logger.Debug($"Received notification of type {deserializedNotification.GetType()}");

			IReadOnlyCollection<NotifyRegistration> relevantRegistrations;
			lock (_registrations)
			{
				// Removal happens here, not in Dispose. The copy lets callbacks register or
				// dispose while dispatch iterates without holding the lock.
				_registrations.RemoveAll(notifyRegistration => notifyRegistration.IsDeregistered);
				relevantRegistrations = _registrations.ToList();
			}

			// Matching uses IsInstanceOfType, so a registration for a base class or interface also
			// gets derived messages. For example, one registered for object gets everything.
			var notificationPredicates = relevantRegistrations
				.Where(notifyRegistration => notifyRegistration.MessageType.IsInstanceOfType(deserializedNotification))
				.ToList();

			// debugging information for lazy developers
			string notificationRegistrationInformation = notificationPredicates
				.Select(registration => $"{registration?.Callback?.Target?.GetType().FullName} : {registration?.Callback?.Method?.Name}")
				.Aggregate(string.Empty, (current, next) => current + Environment.NewLine + next);
			_logger.Debug($"Pushing notification of type {deserializedNotification.GetType().Name} to {notificationRegistrationInformation}");

			// Each matching callback goes to ObservedTask.RunObserved with the same deserialized
			// instance, so callbacks share that one object.
			notificationPredicates.ForEach(registration =>
			{
				ObservedTask.RunObserved(() => registration.Callback(deserializedNotification));
			});
		}

		private void OnCommunicationEstablished()
		{
			CommunicationEstablished?.Invoke();
		}

		private void OnCommunicationLost()
		{
			CommunicationLost?.Invoke();
		}
	}
}
