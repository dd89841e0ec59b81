using System;
using System.ServiceModel;

namespace VelnoLin.Api.NotificationService.V1;

/// <summary>
/// WCF service that serves notification DTOs.
/// </summary>
[ServiceContract]
public interface INotificationService
{
    /// <summary>
    /// Get notifications for a client.
    /// </summary>
    /// <param name="clientId">The client identifier for which to get notifications.</param>
    [OperationContract]
    NotificationContainer GetNotifications(Guid clientId);

    /// <summary>
    /// Push notifications to the remote service. This service must be deployed on the remote host.
    /// </summary>
    [OperationContract]
    void PushNotifications(NotificationInfo notificationInfo);
}
