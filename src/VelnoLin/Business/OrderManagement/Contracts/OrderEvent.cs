#region

using VelnoLin.Tools.Extensions.Events;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Event, that is fired when an order is created, deleted or modified
  /// </summary>
  public class OrderEvent : SelectiveEvent<OrderEventData>
  {
  }

  /// <summary>
  /// Event, that is fired, when an order changes its state
  /// </summary>
  public class OrderStateChangedEvent : SelectiveEvent<OrderStateChangedEventData>
  {
  }

  /// <summary>
  /// Event, that is fired when the reminder list has been updated
  /// </summary>
  public class ReminderUpdatedEvent : FenterixEvent<ReminderUpdatedArgs>
  {
  }

  /// <summary>
  /// Payload of ReminderUpdatedEvent; it carries only the client guid, so subscribers have to
  /// reload the reminder list themselves.
  /// </summary>
  public class ReminderUpdatedArgs
  {
    /// <summary>
    /// The guid is fixed at construction because ClientGuid has no setter.
    /// </summary>
    public ReminderUpdatedArgs(System.Guid clientGuid) => this.ClientGuid = clientGuid;
    public System.Guid ClientGuid { get; }
  }
}
