using System;

namespace VelnoLin.Api.NotificationService.V1;

/// <summary>
/// Communicates with the notification service to register for notifications on one client.
/// To use this; create one client per GUID.
/// </summary>
public interface INotificationClient : INotificationSender
{
    /// <summary>
    /// The identifier used to get notifications for this client and to register listeners.
    /// </summary>
    Guid ClientGuid { get; }

    /// <summary>
    /// Event fired when polling successfully starts, either at startup or after <see cref="CommunicationLost"/>.
    /// </summary>
    event Action CommunicationEstablished;

    /// <summary>
    /// Event fired when two consecutive communication steps have failed with connectivity issues.
    /// </summary>
    event Action CommunicationLost;

    /// <summary>
    /// Notify when a notification of the given type is received.
    /// </summary>
    IDisposable RegisterFor<T>(Action<T> callback);
}
