/*
 * Relays three kinds of incoming notifications (order changes, order state changes and reminder
 * updates) to in-process events on the event aggregator. The constructor registers the three
 * notification types with the notification manager. StartAsync then has the base class start one
 * mediation per event and notification pair, each with a factory that builds a client-context
 * category subscription bound to the matching handler. Each handler converts the notification
 * values into the event's own types and publishes the event. StopAsync stops the same three
 * mediations.
 */
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Order;
using VelnoLin.Data.Notifications.Dto.V1.Reminder;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using OrderState = VelnoLin.Data.Notifications.Dto.V1.Order.OrderState;

namespace VelnoLin.Business.OrderManagement
{
    public class OrderEventBridge : EventBridgeBase, IOrderEventBridge
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        
        private readonly ILogger _logger;

        public OrderEventBridge(
            INotificationReceivingManager receivingManager,
            INotificationManager notificationManager,
            IFenterixEventAggregator eventAggregator,
            ILoggerService loggerService)
            : base(receivingManager)
        {
            _eventAggregator = eventAggregator;
            // The logger is looked up by the runtime type, so a derived bridge logs under its own
            // type rather than this one.
            _logger = loggerService.GetLogger(GetType());
            // The three notification types are registered here, at construction, so they are
            // registered before StartAsync opens any subscription that delivers them.
            notificationManager.RegisterNotificationType(typeof(OrderNotification));
            notificationManager.RegisterNotificationType(typeof(OrderStateChangedNotification));
            notificationManager.RegisterNotificationType(typeof(ReminderUpdatedNotification));
        }
        
        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            // Each mediation receives its request factory as a method group. The Guid? the factory
            // is called with becomes the patient selection of the subscription request.
            await StartMediationAsync<OrderEvent, OrderEventData, OrderNotification, string>(this.CreateOrderNotificationSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await StartMediationAsync<OrderStateChangedEvent, OrderStateChangedEventData, OrderStateChangedNotification, string>(this.CreateOrderStateChangedNotificationSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await StartMediationAsync<ReminderUpdatedEvent, ReminderUpdatedArgs, ReminderUpdatedNotification, string>(this.CreateReminderUpdatedNotificationSubscriptionRequest, cancellationToken).ConfigureAwait(false);
        }

        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            // The four type arguments of each stop call repeat those of the matching start call in
            // StartAsync. They must stay in step when a mediation is added or changed.
            await StopMediationAsync<OrderEvent, OrderEventData, OrderNotification, string>(cancellationToken).ConfigureAwait(false);
            await StopMediationAsync<OrderStateChangedEvent, OrderStateChangedEventData, OrderStateChangedNotification, string>(cancellationToken).ConfigureAwait(false);
            await StopMediationAsync<ReminderUpdatedEvent, ReminderUpdatedArgs, ReminderUpdatedNotification, string>(cancellationToken).ConfigureAwait(false);
        }

        private void OnOrderNotificationReceived(object sender, NotificationEventArgs<OrderNotification, string> notificationEventArgs)
        {
            // The action is logged before ConvertOrderAction runs, so an action value that the
            // conversion rejects still appears in the debug log.
            _logger.Debug($"OnOrderNotificationReceived: {notificationEventArgs.NotificationDto.OrderGuid}, {notificationEventArgs.NotificationDto.PatientGuid}, {notificationEventArgs.NotificationDto.OrderNotificationAction}");
            // The trigger is the patient-related subscription when the notification came with a
            // subscribed patient Guid, and the universal one when it did not.
            _eventAggregator.GetEvent<OrderEvent>().Publish(new OrderEventData(ConvertOrderAction(notificationEventArgs.NotificationDto), notificationEventArgs.NotificationDto.OrderGuid, notificationEventArgs.NotificationDto.PatientGuid,
                notificationEventArgs.SubscribedPatientGuid.HasValue ? VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.PatientRelatedNotificationSubscription : VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        private void OnOrderStateChangedNotificationReceived(object sender, NotificationEventArgs<OrderStateChangedNotification, string> notificationEventArgs)
        {
            _logger.Debug($"OnOrderStateChangedNotificationReceived: {notificationEventArgs.NotificationDto.OrderGuid}, {notificationEventArgs.NotificationDto.PatientGuid}, {notificationEventArgs.NotificationDto.NewOrderState}");
            // The old and new states both go through the nullable overload, so an absent state is
            // published as null rather than as None.
            _eventAggregator.GetEvent<OrderStateChangedEvent>().Publish(new OrderStateChangedEventData(
                notificationEventArgs.NotificationDto.OrderGuid,
                notificationEventArgs.NotificationDto.PatientGuid,
                ConvertOrderState(notificationEventArgs.NotificationDto.OldOrderState),
                ConvertOrderState(notificationEventArgs.NotificationDto.NewOrderState),
             notificationEventArgs.SubscribedPatientGuid.HasValue ? VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.PatientRelatedNotificationSubscription : VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        private OrderEventAction ConvertOrderAction(OrderNotification notification)
        {
            // Create, Update and Delete map to Created, Modified and Deleted. Any other value
            // throws ArgumentOutOfRangeException inside the handler, so no OrderEvent is published
            // for that notification.
            switch (notification.OrderNotificationAction)
            {
                case OrderNotificationAction.Create:
                    return OrderEventAction.Created;
                case OrderNotificationAction.Update:
                    return OrderEventAction.Modified;
                case OrderNotificationAction.Delete:
                    return OrderEventAction.Deleted;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private VelnoLin.Tools.Order.OrderState? ConvertOrderState(VelnoLin.Data.Notifications.Dto.V1.Order.OrderState? orderState)
        {
            // A null state stays null. Only a present value is translated flag by flag.
            if (orderState.HasValue)
                return ConvertOrderState(orderState.Value);
            return null;
        }
        
        private VelnoLin.Tools.Order.OrderState ConvertOrderState(VelnoLin.Data.Notifications.Dto.V1.Order.OrderState orderState)
        {
            // The translation starts from None and ORs in each of the four known flags, each
            // tested on its own. For example, Cancelled|Completed becomes Cancelled|Completed in
            // the tool enum, and an input holding none of the four flags yields None. Any other
            // bits in the input are dropped.
            var state = VelnoLin.Tools.Order.OrderState.None;

            if ((orderState & OrderState.Cancelled) == OrderState.Cancelled)
                state |= VelnoLin.Tools.Order.OrderState.Cancelled;

            if ((orderState & OrderState.Deactivated) == OrderState.Deactivated)
                state |= VelnoLin.Tools.Order.OrderState.Deactivated;

            if ((orderState & OrderState.Modified) == OrderState.Modified)
                state |= VelnoLin.Tools.Order.OrderState.Modified;

            if ((orderState & OrderState.Completed) == OrderState.Completed)
                state |= VelnoLin.Tools.Order.OrderState.Completed;

            return state;
        }
        
        /// <summary>
        /// Only the ClientGuid is forwarded. Unlike the order handlers, this one writes no log
        /// entry and passes no subscription trigger.
        /// </summary>
        private void OnReminderUpdatedNotificationReceived(object sender, NotificationEventArgs<ReminderUpdatedNotification, string> notificationEventArgs)
        {
            _eventAggregator.GetEvent<ReminderUpdatedEvent>().Publish(new ReminderUpdatedArgs(notificationEventArgs.NotificationDto.ClientGuid));
        }

        #region NotificationSubscriptionRequestFactories

        /// <summary>
        /// All three factories build a category subscription in NotificationContext.Client and pass
        /// patientSelectionGuid through unchanged. The handler given here is the one that receives
        /// the notifications of that subscription.
        /// </summary>
        private NotificationSubscriptionRequest<OrderNotification, string> CreateOrderNotificationSubscriptionRequest(Guid? patientSelectionGuid) => new CategoryNotificationSubscriptionRequest<OrderNotification>(NotificationContext.Client, OnOrderNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// This request routes state-change notifications to
        /// OnOrderStateChangedNotificationReceived, which sets the trigger from whether a
        /// subscribed patient Guid came with the notification.
        /// </summary>
        private NotificationSubscriptionRequest<OrderStateChangedNotification, string> CreateOrderStateChangedNotificationSubscriptionRequest(Guid? patientSelectionGuid) => new CategoryNotificationSubscriptionRequest<OrderStateChangedNotification>(NotificationContext.Client, OnOrderStateChangedNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Reminder notifications go to OnReminderUpdatedNotificationReceived. A patient selection
        /// given here only shapes the subscription, because the published ReminderUpdatedArgs
        /// carries no patient or trigger.
        /// </summary>
        private NotificationSubscriptionRequest<ReminderUpdatedNotification, string> CreateReminderUpdatedNotificationSubscriptionRequest(Guid? patientSelectionGuid) => new CategoryNotificationSubscriptionRequest<ReminderUpdatedNotification>(NotificationContext.Client, OnReminderUpdatedNotificationReceived, patientSelectionGuid);

        #endregion
    }
}
