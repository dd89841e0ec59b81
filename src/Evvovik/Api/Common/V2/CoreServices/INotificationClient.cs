using System;

namespace Evvovik.Api.Common.V2.CoreServices
{
  /// <summary>
  /// A disposable client. Subscriptions from RegisterFor return handles that end the subscription
  /// when disposed.
  /// </summary>
  public interface INotificationClient : IDisposable
  {
    event Action CommunicationEstablished;
    event Action CommunicationLost;
    Guid ClientGuid { get; }
    /// <summary>
    /// The callback receives notifications whose type is T.
    /// </summary>
    IDisposable RegisterFor<T>(Action<T> callback);
    void Inform(object notification);
  }
}
