/*
 * Raises plain or generic events, doing nothing when no handler is attached.
 */
using System;

public static class EventHandlerExtenions
{
    public static void RaiseEvent(this EventHandler eventHandler, object sender, EventArgs eventArgs)
    {
        if (eventHandler != null)
        {
            eventHandler(sender, eventArgs);
        }
    }

    public static void RaiseEvent<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs eventArgs) where TEventArgs : EventArgs
    {
        if (eventHandler != null)
        {
            eventHandler(sender, eventArgs);
        }
    }
}
