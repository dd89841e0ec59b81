using System;
using System.Collections.Generic;

namespace VelnoLin.Api.NotificationService.V1;

/// <summary>
/// Service that provides access to notifications available for a certain client.
/// </summary>
public interface INotificationSource
{
    /// <summary>
    /// All notifications available for this client.
    /// </summary>
    IEnumerable<object> CollectNotificationsForClient(Guid clientId);
}
