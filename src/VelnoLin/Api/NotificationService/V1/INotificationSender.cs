namespace VelnoLin.Api.NotificationService.V1;

/// <summary>
/// Used to communicate with a service on another device/process using the IPC mechanism.
/// </summary>
public interface INotificationSender
{
    /// <summary>
    /// Inform a remote service of an event. All clients will receive this notification until it is no longer available on the remote
    /// host (cleared notifications, or rebooted host).
    /// </summary>
    /// <param name="notification">The notification to send.</param>
    void Inform(object notification);
}
