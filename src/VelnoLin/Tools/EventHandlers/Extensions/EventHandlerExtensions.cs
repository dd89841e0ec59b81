namespace VelnoLin.Tools.EventHandlers.Extensions;

using System;

/// <summary>
///     Provides assistance for <see cref="EventHandler" /> and <see cref="EventHandler{TEventArgs}" />.
/// </summary>
public static class EventHandlerExtensions
{
	/// <summary>
	///     Raises the specified <paramref name="eventHandler" />.
	/// </summary>
	/// <param name="eventHandler">The event handler to raise.</param>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="eventArgs">The event arguments for this event.</param>
	public static void RaiseEvent(this EventHandler eventHandler, object sender, EventArgs eventArgs)
	{
		// A null handler means no subscribers, and then nothing is raised. The delegate is a
		// parameter copy, so another thread unsubscribing cannot make it null between the check
		// and the call.
		if (eventHandler != null)
		{
			eventHandler(sender, eventArgs);
		}
	}

	/// <summary>
	///     Raises the specified <paramref name="eventHandler" />.
	/// </summary>
	/// <param name="eventHandler">The event handler to raise.</param>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="eventArgs">The event arguments for this event.</param>
	public static void RaiseEvent<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
	{
		if (eventHandler != null)
		{
			eventHandler(sender, eventArgs);
		}
	}
}
