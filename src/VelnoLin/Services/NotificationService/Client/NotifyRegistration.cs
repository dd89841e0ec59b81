/*
 * One callback registered for one message type. Dispose swaps in a no-op callback and sets
 * IsDeregistered, so a dispatch already holding it calls nothing, and receivers remove it from
 * their lists at their next notification.
 */
using System;

namespace VelnoLin.Services.NotificationService.Client
{
	public class NotifyRegistration : IDisposable
	{
		internal NotifyRegistration(Type messageType, Action<object> callback)
		{
			MessageType = messageType;
			Callback = callback;
		}

		internal Type MessageType { get; }
		internal Action<object> Callback { get; private set; }
		internal bool IsDeregistered { get; private set; }

		internal string RegistreeTypeString => Callback?.GetType().Name ?? "<N/A>";

		public void Dispose()
		{
			Callback = o => { };
			IsDeregistered = true;
		}
	}
}
