namespace VelnoLin.Business.OrderManagement
{
  using VelnoLin.Business.OrderManagement.Contracts;
  using VelnoLin.Data.OrderManagement.Contracts;
  using VelnoLin.Services.NotificationService.Contracts;
  using VelnoLin.Tools.Extensions.Events.Contracts;

  /// <summary>
  /// Adapter that forwards received order notifications as order state changed events.
  /// </summary>
  public class OrderStateChangedNotificationToEventAdapter
  {
    #region Constructor...

    /// <summary>
    /// Create the orderStateChanged notification adapter.
    /// </summary>
    public OrderStateChangedNotificationToEventAdapter(IFenterixEventAggregator eventAggregator, INotificationReceiver notificationClient)
    {
      // Subscribes once at construction; every later OrderNotification is republished as an
      // OrderStateChangedEvent. The event is looked up on each notification, and action, order and
      // patient ids are copied across unchanged, in that order.
      notificationClient.RegisterFor<OrderNotification>(orderNotification => eventAggregator.GetEvent<OrderStateChangedEvent>().Publish(new OrderEventData(orderNotification.OrderNotificationAction, orderNotification.OrderGuid, orderNotification.PatientGuid)));
    }

    #endregion Constructor...
  }
}
