using System;
using System.Collections.ObjectModel;

namespace VelnoLin.Services.NotificationService.Contracts
{
    /// <summary>
    /// Receives the notifications of the notification service and calls back the registrations
    /// whose type they are of.
    /// </summary>
    public interface INotificationReceiver
    {
        event Action CommunicationEstablished;

        event Action CommunicationLost;

        /// <summary>
        /// The types that registrations wait for.
        /// </summary>
        ReadOnlyCollection<Type> RegisteredMessageTypes { get; }

        /// <summary>
        /// Calls back for each notification of type T until the returned handle is disposed.
        /// </summary>
        IDisposable RegisterFor<T>(Action<T> callback);
    }
}
