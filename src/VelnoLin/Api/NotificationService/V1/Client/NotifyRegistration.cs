/*
 * Holds one subscription's message type and callback. Disposing swaps in a no-op callback at once
 * and flags the entry, so the polling client drops it from its list on its next poll.
 */
using System;

namespace VelnoLin.Api.NotificationService.V1.Client
{
	public class NotifyRegistration : IDisposable
	{
		[Obsolete("The old notification may not be used anymore. It has to stay for a while in InProcess API V1/V2")]
		internal NotifyRegistration(Type messageType, Action<object> callback)
		{
			MessageType = messageType;
			Callback = callback;
		}

		internal Type MessageType { get; private set; }
		internal Action<object> Callback { get; private set; }
		internal bool IsDeregistered { get; private set; }

		[Obsolete("The old notification may not be used anymore. It has to stay for a while in InProcess API V1/V2")]
		public void Dispose()
		{
			Callback = o => { };
			IsDeregistered = true;
		}
	}
}
