/*
 * Dispatches notifications within one process with no hub connection. StandaloneNotificationSender
 * calls NotifyClient with the JSON it produced, and this class deserializes it and hands the
 * object to every registration whose type it is an instance of. Registrations live in a list
 * locked on itself, disposed ones are removed at the next notification, and dispatch iterates a
 * copy. The connection events are declared for the interface but never raised here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using VelnoLin.Services.NotificationService.Client;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Services.NotificationService.Standalone
{
    public class StandaloneNotificationReceiver : INotificationReceiver
    {
		private readonly JsonSerializerSettings _jsonSettings;
		private readonly List<NotifyRegistration> _registrations = new List<NotifyRegistration>();


		public StandaloneNotificationReceiver()
        {
			_jsonSettings = new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Auto,
				Binder = new JsonBinder()
			};
        }

		public event Action CommunicationEstablished;
		public event Action CommunicationLost;

		public IDisposable RegisterFor<T>(Action<T> callback)
		{
			// The cast holds because NotifyClient only calls this with instances of T.
			var registration = new NotifyRegistration(typeof(T), message => callback((T)message));

			lock (_registrations)
			{
				_registrations.Add(registration);
			}
			return registration;
		}

		public IDisposable RegisterFor(Type type, Action<object> callback)
		{
			var registration = new NotifyRegistration(type, callback);
			lock (_registrations)
			{
				_registrations.Add(registration);
			}
			return registration;
		}

		public ReadOnlyCollection<Type> RegisteredMessageTypes
		{
			get
			{
				ReadOnlyCollection<Type> result;
				lock (_registrations)
				{
					// Includes disposed registrations until the next NotifyClient removes them.
					result = new ReadOnlyCollection<Type>(_registrations.Select(registration => registration.MessageType).Distinct().ToList());
				}
				return result;
			}
		}



		/// <summary>
		/// Internal, so only code in this assembly, such as the standalone sender, can push
		/// notifications in.
		/// </summary>
		internal void NotifyClient(string notification)
		{
			if (NotificationConfig.IsEnabled == false) return;

			// Because of the JSON round trip, callbacks get a new object, not the instance the
			// sender passed in.
			var deserializedNotification = JsonConvert.DeserializeObject(notification, _jsonSettings);

			IReadOnlyCollection<NotifyRegistration> relevantRegistrations;
			lock (_registrations)
			{
				_registrations.RemoveAll(notifyRegistration => notifyRegistration.IsDeregistered);
				relevantRegistrations = _registrations.ToList();
			}

			relevantRegistrations
				.Where(notifyRegistration => notifyRegistration.MessageType.IsInstanceOfType(deserializedNotification))
				.ToList()
				.ForEach(notifyRegistration =>
			{
				// All matching callbacks share this one deserialized instance.
				ObservedTask.RunObserved(() => notifyRegistration.Callback(deserializedNotification));
			});
		}
	}
}
