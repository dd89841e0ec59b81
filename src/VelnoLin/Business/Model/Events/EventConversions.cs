/*
 * Translates connection state change events from the notifications service into the business
 * model's event argument. Every result is tagged with the notifications connection type and keeps
 * only the error's message text, or null when there is no error. The event conversion relies on
 * the state overload below to map each service state to a model state.
 */
namespace VelnoLin.Business.Model.Events
{
    using System;

    /// <summary>
    /// Conversions of notification events to model events.
    /// </summary>
    public abstract class EventConversions
    {
        /// <summary>
        /// Converts the specified <see cref="ConnectionStateChangedEventArgs"/>.
        /// </summary>
        /// <param name="connectionStateChangedEventArgs">The <see cref="ConnectionStateChangedEventArgs" /> to convert.</param>
        /// <returns>The converted specifications</returns>
        public static Contracts.Events.ConnectionStateChangedEventArgument Convert(Services.Notifications.Contract.ConnectionStateChangedEventArgs connectionStateChangedEventArgs)
            => new Contracts.Events.ConnectionStateChangedEventArgument(Contracts.Events.ConnectionType.Notifications, Convert(connectionStateChangedEventArgs.ConnectionState), connectionStateChangedEventArgs.Error?.Message);

        /// <summary>
        /// Converts <see cref="Services.Notifications.Contract.ConnectionState"/> to the specified <see cref="Contracts.Events.ConnectionState"/>
        /// </summary>
        /// <param name="connectionState">The <see cref="Services.Notifications.Contract.ConnectionState" /> to convert.</param>
        /// <returns>The converted specifications</returns>
        public static Contracts.Events.ConnectionState Convert(Services.Notifications.Contract.ConnectionState connectionState)
        {
            // Each service state maps to the model state of the same name, except as noted below.
            switch (connectionState)
            {
                case VelnoLin.Services.Notifications.Contract.ConnectionState.Closed:
                    return VelnoLin.Business.Model.Contracts.Events.ConnectionState.Closed;

                case VelnoLin.Services.Notifications.Contract.ConnectionState.Connected:
                    return VelnoLin.Business.Model.Contracts.Events.ConnectionState.Connected;

                case VelnoLin.Services.Notifications.Contract.ConnectionState.Connecting:
                    return VelnoLin.Business.Model.Contracts.Events.ConnectionState.Connecting;

                // NotReady is reported as Connecting, so model consumers see a service that is not
                // yet ready the same as one that is connecting.
                case VelnoLin.Services.Notifications.Contract.ConnectionState.NotReady:
                    return VelnoLin.Business.Model.Contracts.Events.ConnectionState.Connecting;

                case VelnoLin.Services.Notifications.Contract.ConnectionState.Reconnecting:
                    return VelnoLin.Business.Model.Contracts.Events.ConnectionState.Reconnecting;

                // Any value outside the five listed cases, such as an integer cast to the enum,
                // returns the zero value of the model enum rather than throwing.
                default:
                    return default(VelnoLin.Business.Model.Contracts.Events.ConnectionState);
            }
        }
    }
}
