/*
 * Serves order records through a single-instance WCF service built on the generic data-service
 * base, adding order search, deletion, import and a state machine for order states. Reads go
 * through the base class's Search and GetByGuid. Writes run inside the repository's transaction
 * context and, once a change is accepted, send an OrderNotification through the notification
 * sender. OnSaving guards saves: an update must keep the stored state and an insert must be
 * Planned. The outdated window used by GetOrders is read from configuration once, in the
 * constructor, and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services;
using VelnoLin.Data.Services.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;

using ILogger = VelnoLin.Tools.Extensions.Logging.Contracts.ILogger;

namespace VelnoLin.Data.OrderManagement
{
    /// <summary>
    /// With InstanceContextMode.Single, WCF routes every call to one instance, so the fields below
    /// are shared by all requests and hold no per-call data.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class OrderDataService : DataServiceBase<OrderDto>, IOrderDataService
    {
        private readonly INotificationSender _notificationSender;
        /// <summary>
        /// Age beyond which GetOrders treats an order as outdated unless the request includes
        /// outdated orders.
        /// </summary>
        private readonly TimeSpan _outdatedTimespan;
        private readonly ILogger _logger;

        public OrderDataService(IDataRepository dataRepository,
            INotificationSender notificationSender,
            ILoggerService loggerService)
            : base(dataRepository)
        {
            _notificationSender = notificationSender;
            // Configuration is read only here, so a changed DaysTillOutdated value takes effect
            // only when a new instance is created.
            var daysTillOutdated = GetDaysTillOutdatedFromConfigSafe();
            _outdatedTimespan = new TimeSpan(daysTillOutdated, 0, 0, 0);
            _logger = loggerService.GetLogger(GetType());
        }

        public IEnumerable<OrderDto> GetAllByKeys(IEnumerable<int> keys)
        {
            // An OR list with one Key entry per key, so keys 3, 5 and 9 match orders whose Key is
            // 3 or 5 or 9.
            var query = new OrQueryList();
            keys.ForEach(key => query.AddQueryEntry("Key", key));
            return SearchOrders(query, 0, 0);
        }

        public IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false)
        {
            Assertion.NotNull(query, () => query);
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), "Invalid page size");

            // A null result from the base search is replaced by an empty list, so callers never
            // need a null check.
            var result = Search(query, pageSize, pageIndex, includeDeleted);

            return result ?? new List<OrderDto>();
        }

        public IList<OrderDto> GetOrders(OrderRequestInfo orderRequestInfo, int pageSize, int pageIndex)
        {
            Assertion.NotNull(orderRequestInfo, () => orderRequestInfo);

            var searchQuery = new AndQueryList();
            // Every entry in this AndQueryList must match, so each optional filter added below
            // narrows the state filter further.
            searchQuery.AddQueryEntry("State", orderRequestInfo.OrderStates, QueryOperator.IsInList);
            // A PatientId of zero or below adds no patient filter.
            if (orderRequestInfo.PatientId > 0)
            {
                searchQuery.AddQueryEntry("PatientId", orderRequestInfo.PatientId);
            }
            if (!string.IsNullOrEmpty(orderRequestInfo.RequestingStation))
            {
                searchQuery.AddQueryEntry("RequestingStation", orderRequestInfo.RequestingStation);
            }
            if (!orderRequestInfo.IncludeOutdated)
            {
                // Truncating to midnight keeps the whole boundary day: with 7 days, any order
                // created on the day seven days before today passes.
                var outdatedDate = DateTime.Now.Subtract(_outdatedTimespan).Date;
                searchQuery.AddQueryEntry("CreationTimeStamp", outdatedDate, QueryOperator.GreaterOrEqualThan);
            }
            if (!orderRequestInfo.IncludeChildren)
            {
                // Matching a null Parent keeps only top-level orders.
                searchQuery.AddQueryEntry("Parent", null);
            }
            searchQuery.AddOrderByEntry("CreationTimeStamp", QueryOrderType.Descending);
            var orders = Search(searchQuery, pageSize, pageIndex);
            return orders.ToList();
        }

        public bool TryDelete(Guid orderGuid)
        {
            var isDeleted = false;
            try
            {
                // The lookup, delete and notification run in one transaction context; any
                // exception is logged and reported as false, the same result as a refused delete.
                DataRepository.InvokeInTransactionContext(() => isDeleted = DeleteOrderFunction(orderGuid));
            }
            catch (Exception exception)
            {
                _logger.Error("Order could not be deleted", exception);
                return false;
            }

            return isDeleted;
        }

        private bool DeleteOrderFunction(Guid guid)
        {
            var order = GetByGuid(guid);
            // A missing order gives a null state, which is not Planned, so unknown guids and
            // orders past Planned both return false.
            if (order?.State != OrderState.Planned)
            {
                return false;
            }

            Delete(order.Key);

            // The deleted notification is sent only after Delete returns without throwing.
            _notificationSender.Inform(new OrderNotification(OrderNotificationAction.OrderDeleted, guid, order.PatientGuid));
            return true;
        }        

        public void SetOrderState(Guid orderId, OrderState targetState)
        {
            DataRepository.InvokeInTransactionContext(() => SetOrderStateFunction(orderId, targetState));
        }

        private void SetOrderStateFunction(Guid orderId, OrderState targetState)
        {
            // Throws a not-found exception instead of returning null, so the switch below always
            // has an order to read.
            var order = GetOrderSafe(orderId);

            switch (CanChangeOrderState(order.State, targetState))
            {
                case CanChangeOrderStateResult.NoOpNoError:
                    // An ignored transition only logs a warning: nothing is saved and no
                    // notification is sent.
                    _logger.Warn($"Suppressed exception because of invalid state change from {order.State} to {targetState} ");
                    return;
                case CanChangeOrderStateResult.NoOpWithError:
                    // A forbidden transition throws inside the transaction context, so the caller
                    // of SetOrderState sees the exception.
                    throw new FenterixInvalidOperationException($"State change from {order.State} to {targetState} not possible");
                case CanChangeOrderStateResult.Ok:
                    order.State = targetState;
                    DoSave(order);
                    // The state-changed notification follows DoSave, so it is sent only when the
                    // save does not throw.
                    _notificationSender.Inform(new OrderNotification(OrderNotificationAction.OrderStateChanged, orderId, order.PatientGuid));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Transition table. For example, Completed to Validated is Ok, Validated to Planned is
        /// silently ignored, and Planned to Completed is an error. Note that Planned to Planned is
        /// ignored, while InProgress to InProgress is an error.
        /// </summary>
        private static CanChangeOrderStateResult CanChangeOrderState(OrderState originState, OrderState targetState)
        {
            switch (originState)
            {
                case OrderState.Planned:
                    switch (targetState)
                    {
                        case OrderState.Planned:
                            return CanChangeOrderStateResult.NoOpNoError;
                        case OrderState.InProgress:
                            return CanChangeOrderStateResult.Ok;
                        default:
                            return CanChangeOrderStateResult.NoOpWithError;
                    }
                case OrderState.InProgress:
                    switch (targetState)
                    {
                        case OrderState.Planned:
                        case OrderState.Completed:
                            return CanChangeOrderStateResult.Ok;
                        default:
                            return CanChangeOrderStateResult.NoOpWithError;
                    }
                case OrderState.Completed:
                    switch (targetState)
                    {
                        case OrderState.InProgress:
                        case OrderState.Validated:
                            return CanChangeOrderStateResult.Ok;
                        default:
                            return CanChangeOrderStateResult.NoOpWithError;
                    }
                case OrderState.Validated:
                    switch (targetState)
                    {
                        case OrderState.InProgress:
                            return CanChangeOrderStateResult.Ok;
                        case OrderState.Planned:
                            return CanChangeOrderStateResult.NoOpNoError;
                        default:
                            return CanChangeOrderStateResult.NoOpWithError;
                    }
                default:
                    return CanChangeOrderStateResult.NoOpWithError;
            }
        }

        private static int GetDaysTillOutdatedFromConfigSafe()
        {
            // A missing section or one that is not a NameValueCollection gives null here and falls
            // through to the default.
            NameValueCollection config = ConfigurationManager.GetSection("DataServiceConfiguration") as NameValueCollection;

            if (config != null)
            {
                // A missing key becomes an empty string, which fails TryParse, so "14" yields 14
                // while a missing or non-numeric value yields 7.
                var daysTillOutdatedConfig = config.Get("DaysTillOutdated") ?? string.Empty;
                var hasConversion = int.TryParse(daysTillOutdatedConfig, out var daysTillOutdated);
                if (hasConversion)
                {
                    return daysTillOutdated;
                }
            }

            // Fallback, seven days.
            return 7;
        }

        public IList<long> GetAlreadyExistingExternalOrderIds(IEnumerable<long> orderIds)
        {
            // Duplicates are removed first; if nothing remains, the method returns an empty list
            // without querying the repository.
            var externalOrderIds = orderIds.Distinct().ToArray();
            if (!externalOrderIds.Any())
            {
                return new List<long>();
            }

            var parameters = new Dictionary<string, object>
            {
                {"externalOrderIds", externalOrderIds}
            };
            // Runs the named query with the distinct id array as its parameter and returns the ids
            // it yields, which callers treat as already present.
            var existingOrders = DataRepository.SearchListWithNamedQueryString<long>("GetExternalOrderIds", parameters).ToList();
            return existingOrders;
        }

        public OrderDto Import(OrderDto orderDto)
        {
            OrderDto savedOrder = null;

            // Only the save runs in the transaction context; the created notification below is
            // sent after it returns and uses the guid of the input dto.
            DataRepository.InvokeInTransactionContext(() => savedOrder = DataRepository.Save(orderDto));

            _notificationSender.Inform(new OrderNotification(OrderNotificationAction.OrderCreated, orderDto.Guid, orderDto.PatientGuid));

            return savedOrder;
        }

        /// <summary>
        /// Save hook for the base service: it throws to reject a save and notifies when it accepts
        /// one.
        /// </summary>
        protected override void OnSaving(SaveContext<OrderDto> saveContext)
        {
            if (!saveContext.IsNew)
            {
                // Loads the stored order; a missing order throws not-found, and a state that
                // differs from the stored one rejects the update.
                var existingOrder = GetOrderSafe(saveContext.Dto.Guid);
                if (existingOrder.State != saveContext.Dto.State)
                {
                    throw new FenterixInvalidOperationException($"Cannot update order because of state mismatch.");
                }

                // Update notifications are sent here, before the base class performs the actual
                // write.
                _notificationSender.Inform(new OrderNotification(OrderNotificationAction.OrderUpdated, saveContext.Dto.Guid, saveContext.Dto.PatientGuid));
                return;
            }

            // New orders may only be inserted in the Planned state.
            if (saveContext.Dto.State != OrderState.Planned)
            {
                throw new FenterixInvalidOperationException($"Cannot insert order because the state is invalid.");
            }

            _notificationSender.Inform(new OrderNotification(OrderNotificationAction.OrderCreated, saveContext.Dto.Guid, saveContext.Dto.PatientGuid));
        }

        /// <summary>
        /// Shared lookup for the state change and save paths that turns a missing order into a
        /// not-found exception.
        /// </summary>
        private OrderDto GetOrderSafe(Guid guid)
        {
            var order = GetByGuid(guid);
            if (order != null)
            {
                return order;
            }

            throw new FenterixElementNotFoundException($"Could not find order with ID {guid}");
        }
    }
}
