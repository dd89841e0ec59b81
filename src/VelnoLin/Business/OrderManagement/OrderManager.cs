/*
 * Creates, loads, saves, imports, refreshes and deletes order models, each of which wraps an
 * OrderDto together with a patient snapshot. Every new order goes through
 * CreateOrderModelInternal, which builds a fresh Scheduled DTO with a new Guid from the
 * descriptor's internal media descriptor, while stored DTOs are wrapped by BuildOrderFromDatabase.
 * Most data-service calls run inside one private lock per instance. State changes pass
 * IsValidStateChange first, which for completed orders asks the media data service whether any
 * media references the order. The import creators mark orders Completed in memory without saving,
 * whereas CreateSavedChildOrder copies parent fields and saves at once.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;
using OrderExecutionMode = VelnoLin.Tools.Order.OrderExecutionMode;
using System;
using System.Collections.Generic;
using System.Linq;
namespace VelnoLin.Business.OrderManagement;

public sealed class OrderManager : IOrderManager
{
    #region Fields

    /// <summary>
    /// Per-instance monitor around order data-service access, so concurrent calls on the same
    /// manager do not interleave their reads and writes; separate manager instances do not share
    /// it.
    /// </summary>
    private readonly object _lock;
    private readonly IMediaBaseDescriptorFactoryInternal _mediaBaseDescriptorFactoryInternal;

    private readonly IUserManager _userManager;
    private readonly IOrderDataService _orderDataService;
    private readonly IMediaBaseDataService _mediaBaseDataService;
    private ILogger _logger;

    #endregion

    #region ctors

    public OrderManager(
        IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
        IUserManager userManager,
        IOrderDataService orderDataService,
        IMediaBaseDataService mediaBaseDataService,
        ILoggerService loggerService)
    {
        _lock = new object();
        _mediaBaseDescriptorFactoryInternal = mediaBaseDescriptorFactoryInternal;
        _userManager = userManager;
        _orderDataService = orderDataService;
        _mediaBaseDataService = mediaBaseDataService;
        // The logger is obtained for the runtime type, so log entries are attributed to
        // OrderManager.
        _logger = loggerService.GetLogger(GetType());
    }

    #endregion
    /// <inheritdoc />

    public IOrderModel CreateOrderModel(
        IPatientModel patientModel,
        IMediaBaseDescriptorModel descriptorModel,
        OrderExecutionMode orderExecutionMode = default)
    {
        // Only the patient is checked here; the descriptor is checked in CreateOrderModelInternal.
        Assertion.NotNull(patientModel, () => patientModel);
        var patientSnapshot = ToSnapshot(patientModel);
        return CreateOrderModelInternal(patientSnapshot, descriptorModel, orderExecutionMode);
    }

    /// <summary>
    /// This overload does no null check on the snapshot and hands it to the new model as given.
    /// </summary>
    public IOrderModel CreateOrderModel(
    PatientSnapshot patientSnapshot,
    IMediaBaseDescriptorModel descriptorModel,
    OrderExecutionMode orderExecutionMode = default)
        => CreateOrderModelInternal(patientSnapshot, descriptorModel, orderExecutionMode);


    /// <inheritdoc />
    public IOrderModel CreateOrderForImportExtended(
        DateTime creationTimeStamp,
        IMediaBaseDescriptorModel descriptor,
        IPatientModel patient,
        string lastName,
        bool patientIsPregnant,
        int weekOfPregnancy)
    {
        Assertion.NotNull(patient, () => patient);
        Assertion.NotNull(descriptor, () => descriptor);
        // A non-null lastName replaces the patient's last name in the snapshot; null keeps the
        // patient's own.
        var patientSnapshot = ToSnapshot(patient, lastName);
        patientSnapshot.IsPatientPregnant = patientIsPregnant;
        patientSnapshot.WeekOfPregnancy = weekOfPregnancy;
        // A null execution mode is turned into the default mode by CreateNewOrder.
        var orderModel = CreateOrderModelInternal(patientSnapshot, descriptor, null);
        // Replaces the DateTime.Now stamp set by CreateNewOrder with the imported creation time.
        orderModel.Order.CreationTimeStamp = creationTimeStamp;
        // The Completed state is set only on the model; nothing is persisted here, so the caller
        // must save or import the order.
        orderModel.State = OrderState.Completed;
        return orderModel;
    }

    /// <inheritdoc />
    public IOrderModel CreateSavedChildOrder(
        IOrderModel orderModel,
        IMediaBaseDescriptorModel descriptorModel,
        IEnumerable<string> affectedAnatomicRegions)
    {
        Assertion.NotNull(orderModel, () => orderModel);

        // If the model is not the concrete OrderModel, om is null and the assertion below fails.
        var om = orderModel as OrderModel;
        Assertion.IsTrue(om?.Order != null, "The handed over orderModel must contain valid order data.");

        // Use descriptor if provided, otherwise fallback to parent's descriptor
        var descriptor = descriptorModel ?? orderModel.OrderMediaType;

        // The child reuses the parent's patient snapshot and execution mode, and gets its own new
        // Guid and Scheduled state.
        var newOrderModel = CreateOrderModelInternal(patientSnapshot: orderModel.Patient, descriptorModel: descriptor, orderExecutionMode: orderModel.ExecutionMode);

        var regions = affectedAnatomicRegions ?? Enumerable.Empty<string>();

        // An existing list is used as is; any other sequence is materialized once so Any and
        // Aggregate below do not enumerate it twice.
        IList<string> regionsList = regions as IList<string> ?? (regions?.ToList() ?? new List<string>());

        // Keep all affected regions on the child
        newOrderModel.ClassicRegions.AddRange(regionsList);

        // Persist the same regions as CSV
        if (regionsList.Any())
        {
            // For example, regions "11" and "12" give "11, 12". SaveOrder later recomputes
            // AnatomicRegions from ClassicRegions with ToFdiCsv, so the stored value is that
            // result.
            newOrderModel.Order.AnatomicRegions =
                regionsList.Aggregate((current, next) => current + ", " + next);
        }
        else
        {
            // fallback: keep parent's region CSV
            newOrderModel.Order.AnatomicRegions = om.Order.AnatomicRegions ?? string.Empty;
            // With no regions given, the child inherits the parent's classic regions as well as
            // its CSV.
            newOrderModel.ClassicRegions.AddRange(orderModel.ClassicRegions);
        }
        newOrderModel.Order.ExternalAccessionNumber = om.Order.ExternalAccessionNumber;
        newOrderModel.Order.ExternalOrderId = om.Order.ExternalOrderId;
        newOrderModel.Order.IndicatingDoctor = om.Order.IndicatingDoctor;
        newOrderModel.Order.RadiologyTech = om.Order.RadiologyTech;
        newOrderModel.Order.Reason = om.Order.Reason;
        newOrderModel.Order.RequestingStation = om.Order.RequestingStation;
        newOrderModel.Order.ScanMode = om.Order.ScanMode;

        // GetChildren finds children by this Parent value matching the parent's Guid.
        newOrderModel.Parent = orderModel.Guid;

        // Unlike the other creators, this one persists the new order before returning it.
        SaveOrder(newOrderModel);
        return newOrderModel;
    }

    /// <inheritdoc />
    public IOrderModel CreateOrderForImport(
        IPatientModel patientModel,
        IMediaBaseDescriptorModel descriptorModel,
        bool patientIsPregnant)
    {
        Assertion.NotNull(patientModel, () => patientModel);
        var patientSnapshot = ToSnapshot(patientModel);
        patientSnapshot.IsPatientPregnant = patientIsPregnant;
        var orderModel = CreateOrderModelInternal(patientSnapshot, descriptorModel, null);
        // As with the extended import, the Completed state stays in memory until the order is
        // saved or imported.
        orderModel.State = OrderState.Completed;
        return orderModel;
    }

    /// <inheritdoc />
    public IOrderModel GetOrderModel(int orderId)
    {
        // Zero or negative ids fail the assertion before any data access.
        Assertion.IsTrue(orderId > 0, "The order id must be greater than 0.");

        lock (_lock)
        {
            var orderDto = _orderDataService.GetByKey(orderId);

            if (orderDto != null)
                return BuildOrderFromDatabase(orderDto);

            _logger.Warn($"Could not get OrderModel. The requested order entity with Id = '{orderId}' is unknown.");
        }

        // The exception is thrown after the lock is released; the warning was already logged
        // inside it.
        throw new FenterixElementNotFoundException($"The requested order entity with Id = '{orderId}' is unknown.");
    }

    /// <inheritdoc />
    public IOrderModel GetOrderModel(Guid orderGuid)
    {
        ArgumentAssert.NotEmptyGuid(orderGuid, nameof(orderGuid));

        lock (_lock)
        {
            var orderDto = _orderDataService.GetByGuid(orderGuid);

            if (orderDto != null)
                return BuildOrderFromDatabase(orderDto);

            _logger.Warn($"Could not get OrderModel. The requested order entity with Guid = '{orderGuid}' is unknown.");
        }

        throw new FenterixElementNotFoundException($"The requested order entity with Guid = '{orderGuid}' is unknown.");
    }

    /// <inheritdoc />
    public IList<IOrderModel> GetOpenOrders(bool includeOutdated)
    {
        lock (_lock)
        {
            // The list is materialized inside the lock so the DTOs are read before another call
            // can change the store.
            var orderDbList = _orderDataService.GetScheduledOrderList(includeOutdated, 0, 0).ToList();
            return BuildOrdersFromDatabase(orderDbList);
        }
    }

    public IList<IOrderModel> GetChildren(IOrderModel orderModel)
    {
        Assertion.NotNull(orderModel, () => orderModel);
        lock (_lock)
        {
            var query = new AndQueryList();
            // Matches orders whose Parent equals this order's Guid.
            query.AddQueryEntry(nameof(IOrderModel.Parent), orderModel.Guid);

            var ordersDb = _orderDataService.SearchOrders(query, 0, 0);
            return BuildOrdersFromDatabase(ordersDb);
        }
    }

    public IList<long> GetAlreadyExistingExternalOrderIds(IEnumerable<long> orderIds)
    {
        lock (_lock)
        {
            // Passes the ids straight to the data service, only serialized by the lock.
            return _orderDataService.GetAlreadyExistingExternalOrderIds(orderIds);
        }
    }

    /// <inheritdoc />
    public void SetOrderState(IOrderModel orderModel, OrderState orderState)
    {
        Assertion.NotNull(orderModel, () => orderModel);
        var orderId = default(Guid);
        lock (_lock)
        {
            // A rejected change only logs a warning and returns; neither the store nor the model
            // is changed and no exception is raised.
            if (!IsValidStateChange(orderModel, orderState))
            {
                _logger.Warn($"Cannot change the state of the order {orderModel.Guid} to {orderState} because it is already completed and exceptions do not apply.");
                return;
            }
            orderId = orderModel.Guid;
            // The store is updated before the model, so if this call throws, the model keeps its
            // previous state.
            _orderDataService.SetOrderState(orderId, orderState);
            orderModel.State = orderState;
        }
    }

    private bool IsValidStateChange(IOrderModel orderModel, OrderState orderState)
    {
        switch (orderModel.State)
        {
            // A completed order may always be reopened to Scheduled; any other change from Completed
            // is allowed only while no media references the order, and orders in any other state
            // may change freely.
            case OrderState.Completed when orderState == OrderState.Scheduled: return true;
            case OrderState.Completed: break;
            default: return true;
        }

        // Reached only for a Completed order moving to any state other than Scheduled; for
        // example, a completed order with one media item cannot move to another state, while one
        // with no media can.
        return OrderHasNoMedia(orderModel);
    }

    public bool OrderHasNoMedia(IOrderModel orderModel)
    {
        var queryList = new OrQueryList();
        // The model must also implement IAccessOrderModelKey, otherwise this cast throws; media
        // are searched by the order's key, not its Guid.
        var idModelKey = (IAccessOrderModelKey)orderModel;
        queryList.AddQueryEntry("OrderId", idModelKey.Key, QueryOperator.Eq);
        // This method takes no lock itself; when called from SetOrderState it runs inside that
        // method's lock.
        return _mediaBaseDataService.SearchMediaBaseDtos(queryList, 0, 0).Count == 0;
    }

    /// <inheritdoc />
    public void SaveOrder(IOrderModel orderModel)
    {
        Assertion.NotNull(orderModel, () => orderModel);
        Assertion.IsTrue(orderModel is OrderModel, $"The handed over orderModel must be of the implementation type {typeof(OrderModel).FullName}.");

        var orderModelInternal = (OrderModel)orderModel;

        lock (_lock)
        {
            var orderDto = orderModelInternal.Order;
            // AnatomicRegions is rebuilt from ClassicRegions before every save, overwriting any
            // CSV set earlier on the DTO.
            orderDto.AnatomicRegions = orderModel.ClassicRegions.ToFdiCsv();
            // The DTO returned by the store replaces the model's DTO, so values assigned on saving
            // become visible on the model.
            orderModelInternal.Order = _orderDataService.Save(orderDto);
        }
    }

    /// <inheritdoc />
    public void TryDeleteOrder(IOrderModel orderModel)
    {
        Assertion.NotNull(orderModel, () => orderModel);

        // Deletion is by Guid and any outcome of TryDelete is not reported to the caller.
        lock (_lock) { _orderDataService.TryDelete(orderModel.Guid); }
    }

    /// <inheritdoc />
    public void ImportOrder(IOrderModel orderModel)
    {
        Assertion.NotNull(orderModel, () => orderModel);
        var orderModelInternal = orderModel as OrderModel;
        Assertion.IsTrue(orderModelInternal != null, $"The handed over orderModel must be of the implementation type {typeof(OrderModel).FullName}.");

        lock (_lock)
        {
            var orderDto = orderModelInternal.Order;

            orderDto.AnatomicRegions = orderModel.ClassicRegions.ToFdiCsv();
            // Same region handling as SaveOrder, but the DTO is written through Import instead of
            // Save.
            orderModelInternal.Order = _orderDataService.Import(orderDto);
        }
    }

    /// <inheritdoc />
    public bool TryRefreshOrderInternal(IOrderModel orderModel)
    {
        Assertion.NotNull(orderModel, () => orderModel);

        var orderModelInternal = orderModel as OrderModel;
        Assertion.IsTrue(orderModelInternal != null, $"The handed over orderModel must be of the implementation type {typeof(OrderModel).FullName}.");

        var ok = false;

        lock (_lock)
        {
            // Reloads by Guid; when the order no longer exists the model keeps its old DTO and
            // false is returned.
            var orderDto = _orderDataService.GetByGuid(orderModelInternal.Guid);
            if (orderDto != null)
            {
                orderModelInternal.Order = orderDto;
                ok = true;
            }
            else
                ok = false;
        }

        return ok;
    }

    /// <inheritdoc />
    public IOrderModel? TryGetOrderModelFromMediaGuid(Guid mediaGuid)
    {
        try
        {
            var orderId = _mediaBaseDataService.TryGetOrderIdByGuid(mediaGuid);
            // A media item without an order yields null; an order id that is unknown makes
            // GetOrderModel throw, which the catch below handles.
            return orderId == null ? null : GetOrderModel(orderId.Value);
        }
        catch (Exception ex)
        {
            // Any exception is logged with its stack trace and swallowed, so the caller receives
            // null.
            _logger.Error($"Could not get OrderModel from MediaGuid {mediaGuid}. Exception: {ex.StackTrace}");
        }

        return null;

    }
    private static PatientSnapshot ToSnapshot(object patientModel, string? preferredLastName = null)
    {
        if (patientModel is null) return default!;
        // The object must implement IPatientModel, otherwise this cast throws.
        var pm = (IPatientModel)patientModel;
        return new PatientSnapshot(
            pm.Key,
            pm.Guid,
            pm.FirstName,
            preferredLastName ?? pm.LastName,
            pm.BirthDate,
            pm.Gender);
    }
    /// <summary>
    /// Creates an OrderDto for a new order.
    /// </summary>
    /// <param name="descriptorModel">MediaBaseDescriptorModel to be used for the order.</param>
    /// <returns>The OrderDto retrieved from the given MediaBaseDescriptorModel.</returns>
    private static OrderDto CreateNewOrder(object descriptorModel, OrderExecutionMode? executionMode)
    {
        var orderDto = new OrderDto();
        orderDto.Guid = Guid.NewGuid();
        // The timestamp is local time, not UTC.
        orderDto.CreationTimeStamp = DateTime.Now;
        orderDto.State = OrderState.Scheduled;
        // The descriptor object must be a MediaBaseDescriptorDto, otherwise this cast throws.
        orderDto.OrderMediaType = (MediaBaseDescriptorDto)descriptorModel;
        // A null mode, as passed by the import paths, becomes the default mode.
        orderDto.ExecutionMode = executionMode.HasValue ? executionMode : default(OrderExecutionMode);
        return orderDto;
    }

    private OrderModel CreateOrderModelInternal(PatientSnapshot patientSnapshot, IMediaBaseDescriptorModel descriptorModel, OrderExecutionMode? orderExecutionMode)
    {
        Assertion.NotNull(descriptorModel, () => descriptorModel);

        // Descriptors that do not implement the internal interface fail here, before any order is
        // created.
        var descriptorModelInternal = descriptorModel as IMediaBaseDescriptorModelInternal;
        Assertion.IsTrue(descriptorModelInternal != null, $"The handed over descriptorModel must be of the interface type {typeof(IMediaBaseDescriptorModelInternal).FullName}.");

        return new OrderModel(_mediaBaseDescriptorFactoryInternal, _userManager)
        {
            Order = CreateNewOrder(descriptorModelInternal.MediaBaseDescriptor, orderExecutionMode),
            Patient = patientSnapshot
        };
    }

    /// <summary>
    /// A null sequence gives an empty list and null entries are skipped.
    /// </summary>
    private IList<IOrderModel> BuildOrdersFromDatabase(IEnumerable<OrderDto> orders)
        => orders?.Where(o => o != null).Select(BuildOrderFromDatabase).OfType<IOrderModel>().ToList() ?? new List<IOrderModel>();

    /// <summary>
    /// Wraps the stored DTO as it is, without copying or checking it.
    /// </summary>
    private OrderModel BuildOrderFromDatabase(OrderDto order)
    {
        var orderModel = new OrderModel(_mediaBaseDescriptorFactoryInternal, _userManager)
        {
            Order = order
        };

        return orderModel;
    }
}
