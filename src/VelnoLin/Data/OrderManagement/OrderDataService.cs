/*
 * Serves orders through a WCF endpoint as one shared instance that takes concurrent calls.
 * Searches are built as query lists. State changes are checked against a transition table.
 * Deletes, state changes and imports run inside repository transactions and publish notifications
 * through async void helpers, which log publishing failures instead of rethrowing them. When the
 * scheduled-order list meets orders that the helper service reports as broken, it hides them, and
 * a background task, serialized by a lock, walks each one to Completed. The outdated cutoff is
 * read from configuration once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Order;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Tasks;
using OrderState = VelnoLin.Tools.Order.OrderState;
using NotificationOrderState = VelnoLin.Data.Notifications.Dto.V1.Order.OrderState;
using OrderNotification = VelnoLin.Data.Notifications.Dto.V1.Order.OrderNotification;
using OrderNotificationAction = VelnoLin.Data.Notifications.Dto.V1.Order.OrderNotificationAction;

namespace VelnoLin.Data.OrderManagement
{
    /// <inheritdoc cref="VelnoLin.Data.OrderManagement.Contracts.IOrderDataService" />
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class OrderDataService : DataServiceBase<OrderDto>, IOrderDataService
    {
        /// <summary>
        /// Publishes create, update, delete and state-changed order notifications.
        /// </summary>
        private readonly INotificationSendingManager _notificationSendingManager;
        /// <summary>
        /// Reports which of a set of order keys are broken, for GetScheduledOrderList and
        /// TryFixBrokenOrders.
        /// </summary>
        private readonly IOrderHelperDataService _orderHelperDataService;
        /// <summary>
        /// Age limit in whole days used by GetOrders to drop old orders. It is fixed at
        /// construction, so a change to the configuration takes effect only when a new instance is
        /// created.
        /// </summary>
        private readonly TimeSpan _outdatedTimespan;
        private readonly ILogger _logger;
        /// <summary>
        /// Shared by every caller, because the service is a single instance with multiple
        /// concurrency. It keeps at most one broken-order repair running at a time.
        /// </summary>
        private readonly Object _fixBrokenOrdersLocker = new Object();

        public OrderDataService(
            IDataRepository dataRepository,
            INotificationManager notificationManager,
            INotificationSendingManager notificationSendingManager,
            IOrderHelperDataService orderHelperDataService,
            ILoggerService loggerService)
            : base(dataRepository)
        {
            this._notificationSendingManager = notificationSendingManager;
            this._orderHelperDataService = orderHelperDataService;

            this._logger = loggerService.GetLogger(GetType());

            // A missing section or an unparsable value falls back to 7. A negative value parses
            // and gives a negative span, which moves the GetOrders cutoff into the future.
            int daysTillOutdated = GetDaysTillOutdatedFromConfigSafe();
            this._logger.Info(String.Format("Days till outdated setting found: {0}", daysTillOutdated));
            this._outdatedTimespan = new TimeSpan(daysTillOutdated, 0, 0, 0);

            // Registers the order notification type with the notification manager when the service
            // is constructed.
            notificationManager.RegisterNotificationType(typeof(OrderNotification));
        }

        /// <see cref="IOrderDataService"/>
        public IEnumerable<OrderDto> GetAllByKeys(IEnumerable<Int32> keys)
        {
            // An OR list, so an order matches if its Key equals any of the given keys. Duplicate
            // keys just add redundant entries.
            var query = new OrQueryList();

            keys.ForEach(key => query.AddQueryEntry("Key", key));

            return SearchOrders(query, 0, 0);
        }

        /// <see cref="IOrderDataService"/>
        public IList<OrderDto> SearchOrders(QueryList query, Int32 pageSize, Int32 pageIndex, Boolean includeDeleted = false)
        {
            // Only negative page values are rejected; zero passes for both the page size and the
            // page index.
            Assertion.NotNull(query, () => query);
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, "pageIndex", "Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, "pageSize", "Invalid page size");

            var orderDtos = Search(query, pageSize, pageIndex, includeDeleted);

            // Callers never receive null from this method, because a null search result becomes an
            // empty list.
            return orderDtos ?? new List<OrderDto>();
        }

        /// <see cref="IOrderDataService"/>
        public IList<OrderDto> GetOrders(OrderRequestInfo orderRequestInfo, Int32 pageSize, Int32 pageIndex)
        {
            Assertion.NotNull(orderRequestInfo, () => orderRequestInfo);
            var query = new AndQueryList();

            // The state filter is added even when OrderStates is empty or null. What such a list
            // matches is left to the query layer.
            query.AddQueryEntry("State", orderRequestInfo.OrderStates, QueryOperator.In);
            if (orderRequestInfo.PatientId > 0)
            {
                query.AddQueryEntry("PatientId", orderRequestInfo.PatientId);
            }
            if (!String.IsNullOrEmpty(orderRequestInfo.RequestingStation))
            {
                query.AddQueryEntry("RequestingStation", orderRequestInfo.RequestingStation);
            }
            if (!orderRequestInfo.IncludeOutdated)
            {
                // The cutoff is truncated to midnight. For example, with 7 days at 15:00 on day
                // 10, the reference is 00:00 on day 3, so everything created on day 3 is still
                // returned.
                var reference = DateTime.Now.Subtract(this._outdatedTimespan).Date;
                query.AddQueryEntry("CreationTimeStamp", reference, QueryOperator.Ge);
            }

            if (!orderRequestInfo.IncludeChildren)
            {
                // Matching Parent against null keeps only top-level orders and leaves out child
                // orders.
                query.AddQueryEntry("Parent", null);
            }

            // Newest orders first, so page 0 holds the most recent creations.
            query.AddOrderByEntry("CreationTimeStamp", QueryOrderType.Descending);

            return Search(query, pageSize, pageIndex).ToList();
        }

        /// <see cref="IOrderDataService"/>
        public IList<OrderDto> GetScheduledOrderList(Boolean includeOutdated, Int32 pageSize, Int32 pageIndex)
        {
            var orderStates = new List<OrderState> {OrderState.Scheduled};
            var orderRequestInfo = new OrderRequestInfo
            {
                OrderStates = orderStates,
                PatientId = 0,
                IncludeChildren = true,
                IncludeOutdated = includeOutdated
            };

            // Outdated orders are included only when the caller asks for them, and child orders
            // are always included.
            var scheduledOrders = GetOrders(orderRequestInfo, pageSize, pageIndex).ToList();
            if (!scheduledOrders.Any())
            {
                return scheduledOrders;
            }

            var scheduledOrderKeys = scheduledOrders.Select(orderDto => orderDto.Key).ToList();
            // Only the keys on the current page are checked, so broken orders on other pages are
            // found only when those pages are requested.
            var brokenOrderKeys = this._orderHelperDataService.GetContainedBrokenOrderIds(scheduledOrderKeys);

            if (brokenOrderKeys.Any())
            {
                // The repair runs in the background and does not hold up this call.
                // ObserveExceptions handles the task's faults, and TryFixBrokenOrders also logs
                // its own errors.
                Task.Run(new Action(TryFixBrokenOrders)).ObserveExceptions();
                // Broken orders are removed after paging, so the list returned can hold fewer than
                // pageSize entries, even when more orders exist.
                scheduledOrders = scheduledOrders.Where(orderDto => !brokenOrderKeys.Contains(orderDto.Key)).ToList();
            }

            return scheduledOrders;
        }

        /// <see cref="IOrderDataService"/>
        public void TryDelete(Guid orderGuid)
        {
            try
            {
                // The lookup, the delete and the notification call share one transaction context.
                // A missing order is a silent no-op.
                this.DataRepository.InvokeInTransactionContext(() =>
                {
                    var order = this.GetByGuid(orderGuid);
                    if (order != null)
                    {
                        // Orders in every state except InProgress can be deleted.
                        if (order.State != OrderState.InProgress)
                        {
                            this.Delete(order.Key);
                            // Sent from inside the transaction. Because the helper is async void,
                            // the send starts before the transaction has finished.
                            this.SendOrderNotification(OrderNotificationAction.Delete, orderGuid, order.PatientGuid);
                        }
                        else
                        {
                            this._logger.Warn($"Trying to delete InProgress order '{orderGuid}' - skipped");
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed, so the caller cannot tell a deleted order
                // from one that failed or was skipped.
                this._logger.Error($"Order '{orderGuid}' could not be deleted", ex);
            }
        }

        /// <see cref="IOrderDataService"/>
        public void SetOrderState(Guid orderGuid, OrderState targetState, Boolean suppressNotification = false)
        {
            _logger.Debug($"SetOrderState: {orderGuid}, {targetState}");
            // The lookup, the transition check and the save run in one transaction. An exception
            // from SetOrderStateFunction escapes to the caller.
            DataRepository.InvokeInTransactionContext(() => SetOrderStateFunction(orderGuid, targetState, suppressNotification));
        }

        private void SetOrderStateFunction(Guid orderGuid, OrderState targetState, Boolean suppressNotification)
        {
            // Throws FenterixElementNotFoundException if the guid is unknown.
            var receivedOrder = GetOrderSafe(orderGuid);
            var oldState = receivedOrder.State;
            var patientGuid = receivedOrder.PatientGuid;

            var result = CanChangeOrderState(receivedOrder.State, targetState);
            switch (result)
            {
                case CanChangeOrderStateResult.Ok:
                {
                    _logger.Debug($"SetOrderState: {orderGuid}, {patientGuid}, {oldState} => {targetState}");
                    // An Ok result with an unchanged state returns here, so it neither saves nor
                    // notifies.
                    if (oldState == targetState) return;
                    receivedOrder.State = targetState;
                    // Only the State field is changed on the loaded order before it is saved.
                    base.DoSave(receivedOrder);
                    break;
                }

                case CanChangeOrderStateResult.ThrowOnFail:
                {
                    throw new FenterixInvalidOperationException(String.Format("State change from {0} to {1} not possible", receivedOrder.State, targetState));
                }

                case CanChangeOrderStateResult.SuppressOnFail:
                {
                    _logger.Warn($"Suppressed exception because of invalid state change from {receivedOrder.State} to {targetState} ");
                    return;
                }

                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }

            // The Suppress and Throw cases have already left the method, so this point is reached
            // only after a save.
            if (suppressNotification) return;

            // Both states are converted to the notification enum before publishing; see
            // ConvertOrderState.
            SendOrderStateChangedNotification(orderGuid, patientGuid, oldState, targetState);
        }
        /// <summary>
        /// Transition table. Ok saves and notifies, ThrowOnFail throws, and SuppressOnFail is only logged and
        /// returns without saving. Every self-transition is SuppressOnFail. Any origin not listed here,
        /// and any target not listed for an origin, is ThrowOnFail.
        /// </summary>
        private static CanChangeOrderStateResult CanChangeOrderState(OrderState originState, OrderState targetState)
        {
            if (originState == OrderState.Scheduled)
            {
                // A Scheduled order asked to become Approved is also ignored without an error, not
                // rejected.
                if (targetState == OrderState.Scheduled || targetState == OrderState.Approved)
                {
                    return CanChangeOrderStateResult.SuppressOnFail;
                }
                if (targetState == OrderState.Accepted)
                {
                    return CanChangeOrderStateResult.Ok;
                }
                return CanChangeOrderStateResult.ThrowOnFail;
            }

            if (originState == OrderState.Accepted)
            {
                if (targetState == OrderState.Accepted)
                {
                    return CanChangeOrderStateResult.SuppressOnFail;
                }
                if (targetState == OrderState.Scheduled || targetState == OrderState.InProgress)
                {
                    return CanChangeOrderStateResult.Ok;
                }
                return CanChangeOrderStateResult.ThrowOnFail;
            }

            if (originState == OrderState.InProgress)
            {
                if (targetState == OrderState.InProgress)
                {
                    return CanChangeOrderStateResult.SuppressOnFail;
                }
                if (targetState == OrderState.Accepted || targetState == OrderState.Completed)
                {
                    return CanChangeOrderStateResult.Ok;
                }
                return CanChangeOrderStateResult.ThrowOnFail;
            }

            if (originState == OrderState.Completed)
            {
                // A Completed order can be reopened to Approved or Accepted. A request to go back
                // to Scheduled is ignored without an error.
                if (targetState == OrderState.Completed || targetState == OrderState.Scheduled)
                {
                    return CanChangeOrderStateResult.SuppressOnFail;
                }
                if (targetState == OrderState.Approved || targetState == OrderState.Accepted)
                {
                    return CanChangeOrderStateResult.Ok;
                }
                return CanChangeOrderStateResult.ThrowOnFail;
            }

            if (originState == OrderState.Approved)
            {
                if (targetState == OrderState.Approved)
                {
                    return CanChangeOrderStateResult.SuppressOnFail;
                }
                if (targetState == OrderState.Accepted)
                {
                    return CanChangeOrderStateResult.Ok;
                }
                return CanChangeOrderStateResult.ThrowOnFail;
            }

            return CanChangeOrderStateResult.ThrowOnFail;
        }


        /// <see cref="IOrderDataService"/>
        public IList<Int64> GetAlreadyExistingExternalOrderIds(IEnumerable<Int64> orderIds)
        {
            // Duplicates are removed first, so the named query receives each id only once.
            var externalOrderIds = orderIds.Distinct().ToArray();
            // An empty input returns early and never runs the query with an empty parameter array.
            if (!externalOrderIds.Any())
            {
                return new List<Int64>();
            }

            var namedQueryParameterList = new Dictionary<String, Object>
            {
                {"externalOrderIds", externalOrderIds}
            };

            // Runs the repository's named query GetExternalOrderIds and returns the ids it reports
            // as already present.
            var correspondingOrderIdList =
                base.DataRepository.SearchListWithNamedQueryString<Int64>("GetExternalOrderIds",
                    namedQueryParameterList);

            return correspondingOrderIdList.ToList();
        }

        /// <see cref="IOrderDataService"/>
        public OrderDto Import(OrderDto orderDto)
        {
            OrderDto savedOrder = null;
            // Saves through the repository directly, not through DoSave.
            this.DataRepository.InvokeInTransactionContext(() => savedOrder = this.DataRepository.Save(orderDto));

            // Sent after the transaction has returned. It uses the guids of the incoming DTO, not
            // those of the saved result.
            this.SendOrderNotification(OrderNotificationAction.Create, orderDto.Guid, orderDto.PatientGuid);

            return savedOrder;
        }

        /// <inheritdoc cref="DataServiceBase{T}.OnSaving" />
        protected override void OnSaving(SaveContext<OrderDto> saveContext)
        {
            // Creates and updates take separate branches, and each sends its own kind of
            // notification. Both notifications are sent before the save runs.
            if (!saveContext.IsNew)
            {
                var existingOrder = this.GetOrderSafe(saveContext.Dto.Guid);

                // An update that goes through this hook must keep the stored state. A differing
                // state throws before the update notification is sent.
                if (existingOrder.State != saveContext.Dto.State)
                {
                    throw new FenterixInvalidOperationException("Cannot update order because of state mismatch.");
                }

                this.SendOrderNotification(OrderNotificationAction.Update, saveContext.Dto.Guid, saveContext.Dto.PatientGuid);
            }
            //new order creation
            else
            {
                // Every new order must start in Scheduled; any other initial state throws.
                if (saveContext.Dto.State != OrderState.Scheduled)
                {
                    throw new FenterixInvalidOperationException("Cannot insert order because the state is invalid.");
                }

                this.SendOrderNotification(OrderNotificationAction.Create, saveContext.Dto.Guid, saveContext.Dto.PatientGuid);
            }
        }
        /// <summary>
        /// Gets the order by guid - throws if non is existing for the given guid
        /// </summary>
        /// <param name="orderGuid"></param>
        /// <returns></returns>
        private OrderDto GetOrderSafe(Guid orderGuid)
        {
            var order = this.GetByGuid(orderGuid);
            if (order == null)
            {
                throw new FenterixElementNotFoundException("Could not find order with ID " + orderGuid);
            }

            return order;
        }

        /// <summary>
        /// Async void: the caller continues as soon as publishing is awaited. Publishing errors are
        /// logged here and never reach the caller.
        /// </summary>
        private async void SendOrderNotification(OrderNotificationAction notificationAction, Guid orderGuid,
            Guid patientGuid)
        {
            try
            {
                var notification = new OrderNotification(notificationAction, orderGuid, patientGuid);
                // ConfigureAwait(false) lets the rest of the method run on any thread, without
                // returning to the calling context.
                await _notificationSendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(notification, patientGuid)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this._logger.Error($"Order notification '{notificationAction}' for order '{orderGuid}' could not be published", ex);
            }
        }

        /// <summary>
        /// Works like SendOrderNotification, but carries the old and new states, mapped by
        /// ConvertOrderState.
        /// </summary>
        private async void SendOrderStateChangedNotification(Guid orderGuid, Guid patientGuid, OrderState oldState, OrderState newState)
        {
            try
            {
                var notification = new OrderStateChangedNotification(orderGuid, patientGuid, ConvertOrderState(oldState), ConvertOrderState(newState));

                await _notificationSendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(notification, patientGuid)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this._logger.Error($"Order state changed notification for order '{orderGuid}' could not be published", ex);
            }
        }
        /// <summary>
        /// Gets the values from config - in case of any issues it will return 7
        /// </summary>
        /// <returns></returns>
        private static int GetDaysTillOutdatedFromConfigSafe()
        {
            // Reads a NameValueCollection section. A section of any other type also becomes null
            // through the as cast.
            var configSection = ConfigurationManager.GetSection("DataServiceConfiguration") as System.Collections.Specialized.NameValueCollection;
            if (configSection == null)
            {
                return 7;
            }

            // A missing key is replaced by an empty string, which fails TryParse and so falls back
            // to the default.
            var value = configSection.Get("DaysTillOutdated") ?? string.Empty;

            int result;
            if (int.TryParse(value, out result))
            {
                return result;
            }

            return 7;
        }


        private void TryFixBrokenOrders()
        {
            try
            {
                // Returns at once without waiting when another repair already holds the lock, so
                // concurrent triggers add up to a single run.
                if (!Monitor.TryEnter(_fixBrokenOrdersLocker))
                    return;

                try
                {
                    var orderRequestInfo = new OrderRequestInfo
                    {
                        OrderStates = new List<OrderState> {OrderState.Scheduled},
                        PatientId = 0,
                        IncludeChildren = true,
                        IncludeOutdated = true
                    };

                    // Covers every scheduled order, including outdated ones and children, unlike
                    // the single page that triggered the repair.
                    var scheduledOrders = GetOrders(orderRequestInfo, 0, 0).ToArray();
                    if (!scheduledOrders.Any())
                        return;

                    // The keys are checked again here because the set of broken orders may have
                    // changed since the repair was triggered.
                    var brokenOrderKeys = this._orderHelperDataService.GetContainedBrokenOrderIds(scheduledOrders.Select(o => o.Key).ToArray());
                    if (!brokenOrderKeys.Any())
                        return;

                    var brokenScheduledOrders = scheduledOrders.Where(orderDto => brokenOrderKeys.Contains(orderDto.Key)).ToArray();

                    this._logger.Warn($"Broken orders found (count={brokenScheduledOrders.Length}). Set all orders to completed state.");
                    // Each order is processed in turn. An exception stops the loop; orders already
                    // moved stay moved, and the rest are left for a later trigger.
                    brokenScheduledOrders.ForEach(SetOrderStateToCompleted);
                    this._logger.Info("All broken orders are set to completed state.");
                }
                finally
                {
                    // Released only when TryEnter succeeded, because a failed TryEnter returns
                    // before this try block is entered.
                    Monitor.Exit(_fixBrokenOrdersLocker);
                }
            }
            catch (Exception ex)
            {
                this._logger.Error("Could not set all broken orders to completed state.", ex);
            }
        }

        private void SetOrderStateToCompleted(OrderDto orderDto)
        {
            // The branches below rely on the enum's numeric order. A value at or below Accepted
            // that is neither Scheduled nor Accepted is left unchanged, and so is any state above
            // InProgress in this chain.
            var orderState = orderDto.State;
            // A broken order is walked to Completed one allowed step at a time, because
            // CanChangeOrderState rejects a direct jump (Scheduled to Completed is ThrowOnFail). Each
            // step runs in its own transaction and sends no notification, so a failure part way
            // leaves the order in an intermediate state.
            if (orderState <= OrderState.Accepted)
            {
                if (orderState == OrderState.Scheduled)
                {
                    this.SetOrderState(orderDto.Guid, OrderState.Accepted, true);
                    this.SetOrderState(orderDto.Guid, OrderState.InProgress, true);
                    this.SetOrderState(orderDto.Guid, OrderState.Completed, true);
                }
                else if (orderState == OrderState.Accepted)
                {
                    this.SetOrderState(orderDto.Guid, OrderState.InProgress, true);
                    this.SetOrderState(orderDto.Guid, OrderState.Completed, true);
                }
            }
            else if (orderState == OrderState.InProgress)
            {
                this.SetOrderState(orderDto.Guid, OrderState.Completed, true);
            }
        }

        /// <summary>
        /// Maps each flag separately, so a combined value keeps all its mapped flags. The Accepted
        /// flag is reported as Paused; for example, Accepted becomes Paused, and Scheduled plus
        /// Approved becomes Scheduled plus Approved.
        /// </summary>
        private NotificationOrderState ConvertOrderState(OrderState orderState)
        {
            // Starts with no flags set, so a value with none of the five flags maps to zero.
            NotificationOrderState state = 0;
            if ((orderState & OrderState.Accepted) == OrderState.Accepted)
            {
                state |= NotificationOrderState.Paused;
            }

            if ((orderState & OrderState.Completed) == OrderState.Completed)
            {
                state |= NotificationOrderState.Completed;
            }

            if ((orderState & OrderState.InProgress) == OrderState.InProgress)
            {
                state |= NotificationOrderState.InProgress;
            }

            if ((orderState & OrderState.Scheduled) == OrderState.Scheduled)
            {
                state |= NotificationOrderState.Scheduled;
            }

            if ((orderState & OrderState.Approved) == OrderState.Approved)
            {
                state |= NotificationOrderState.Approved;
            }

            return state;
        }
    }
}
