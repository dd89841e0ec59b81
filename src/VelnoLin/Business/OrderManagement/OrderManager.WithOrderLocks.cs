/*
 * Builds, loads, saves, imports, deletes and changes the state of orders, each held as an
 * `OrderModel` that wraps an `OrderDto`. The create methods build fresh unsaved models from a
 * patient snapshot and a media descriptor. Of these, only `CreateSavedChildOrder` persists its
 * result, through `SaveOrder`. Every method that touches the order data service runs inside the
 * single instance lock `_lock`. The write paths also take a write-level lock on the order's guid
 * through `_locker` and hand the locker's results back to it in a `finally` block, so the lock
 * state is restored even when the data call throws. Loaded orders are wrapped around the returned
 * `OrderDto` as is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.ValidationAttributes;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.OrderManagement
{
    /// <summary>
    ///     This class is the implementation of the <see cref="IOrderManager"/>.
    /// </summary>
    public sealed class OrderManager : IOrderManager
    {
        #region private constants

        /// <summary>
        /// Joins a child order's region strings in `CreateSavedChildOrder`; for example, regions
        /// "11" and "12" become "11, 12".
        /// </summary>
        private const string ANATOMIC_REGIONS_SEPARATOR = ", ";

        #endregion

        #region private fields

        /// <summary>
        /// Passed into every `OrderModel` this class constructs, together with `_userManager`.
        /// </summary>
        private readonly IMediaBaseDescriptorFactoryInternal _mediaBaseDescriptorFactoryInternal;
        private readonly IUserManager _userManager;
        private readonly IOrderDataService _orderDataService;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        /// <summary>
        /// Coordinates locks on individual order guids; `_lock` only serializes calls within this
        /// one instance.
        /// </summary>
        private readonly ILocker _locker;
        /// <summary>
        /// Assigned once, in the constructor, and used for warnings on unknown orders and errors in
        /// `TryGetOrderModelFromMediaGuid`.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Guards each data-service call in this class. C# `lock` is reentrant, so a nested call
        /// from inside a locked section would not block on it.
        /// </summary>
        private readonly object _lock = new object();

        #endregion

        #region constructor

        /// <summary>
        ///     The constructor for the particular implementation of an <see cref="IOrderManager" />.
        /// </summary>
        /// <param name="mediaBaseDescriptorFactoryInternal">The internal media base descriptor factory.</param>
        /// <param name="userManager">The user manager.</param>
        /// <param name="orderDataService">The order data service.</param>
        /// <param name="mediaBaseDataService">The media base data service.</param>
        /// <param name="locker">The order data locker for operation safety.</param>
        /// <param name="loggerService">The logger service.</param>
        public OrderManager(IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, IUserManager userManager, IOrderDataService orderDataService, IMediaBaseDataService mediaBaseDataService, ILocker locker, ILoggerService loggerService)
        {
            _mediaBaseDescriptorFactoryInternal = mediaBaseDescriptorFactoryInternal;
            _userManager = userManager;
            _orderDataService = orderDataService;
            _mediaBaseDataService = mediaBaseDataService;
            _locker = locker;

            // The logger is keyed by the runtime type, which is always `OrderManager` because the
            // class is sealed.
            _logger = loggerService.GetLogger(GetType());
        }

        #endregion

        #region interface implementations
        #region create

        /// <summary>
        /// Asserts the patient is present, turns it into a snapshot and returns an unsaved model.
        /// The execution mode defaults to Direct.
        /// </summary>
        public IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel descriptorModel, OrderExecutionMode orderExecutionMode = OrderExecutionMode.Direct)
        {
            // Without this check `ToSnapshot` would accept null and yield a default snapshot, so
            // the assertion is what rejects a missing patient here.
            Assertion.NotNull(patientModel, () => patientModel);

            PatientSnapshot patientSnapshot = ToSnapshot(patientModel);

            return CreateOrderModelInternal(patientSnapshot, descriptorModel, orderExecutionMode);
        }

        /// <summary>
        /// Takes the snapshot unchanged; only the descriptor is checked, in
        /// `CreateOrderModelInternal`. The result is not persisted.
        /// </summary>
        public IOrderModel CreateOrderModel(
            PatientSnapshot patientSnapshot,
            IMediaBaseDescriptorModel descriptorModel,
            OrderExecutionMode orderExecutionMode = OrderExecutionMode.Direct)
        {
            return CreateOrderModelInternal(patientSnapshot, descriptorModel, orderExecutionMode);
        }

        /// <summary>
        ///     Create order for import with latest attributes
        /// </summary>
        /// <param name="creationTimeStamp"></param>
        /// <param name="descriptor"></param>
        /// <param name="patient"></param>
        /// <param name="lastName"></param>
        /// <param name="patientIsPregnant"></param>
        /// <param name="weekOfPregnancy"></param>
        /// <returns></returns>
        public IOrderModel CreateOrderForImportExtended(
            DateTime creationTimeStamp,
            IMediaBaseDescriptorModel descriptor,
            IPatientModel patient,
            string lastName,
            bool patientIsPregnant,
            int weekOfPregnancy)
        {
            // Both arguments are checked up front, although `CreateOrderModelInternal` would also
            // reject a null descriptor.
            Assertion.NotNull(patient, () => patient);
            Assertion.NotNull(descriptor, () => descriptor);

            // A non-null `lastName` replaces the patient's own last name in the snapshot; null
            // keeps the patient's.
            PatientSnapshot patientSnapshot = ToSnapshot(patient, lastName);
            patientSnapshot.IsPatientPregnant = patientIsPregnant;
            patientSnapshot.WeekOfPregnancy = weekOfPregnancy;

            // Passing null for the mode makes `CreateNewOrder` fall back to Direct.
            OrderModel orderModel = CreateOrderModelInternal(
                patientSnapshot,
                descriptor,
                null);
            // Imported orders skip the Open state and take the supplied timestamp in place of the
            // current time. The model is returned unsaved.
            orderModel.State = OrderState.Completed;
            orderModel.Order.CreationTimeStamp = creationTimeStamp;

            return orderModel;
        }

        public IOrderModel CreateSavedChildOrder(IOrderModel orderModel, IMediaBaseDescriptorModel descriptorModel, IEnumerable<string> affectedAnatomicRegions)
        {
            // To receive order data indirectly from caller and to have the chance to add another descriptor, the OrderModel as
            // currently available must be performed into a writable version.
            Assertion.NotNull(orderModel, () => orderModel);

            // Only the concrete `OrderModel` exposes its `OrderDto`. Any other `IOrderModel`
            // implementation yields null here and fails the assertion below.
            var orderDto = (orderModel as OrderModel)?.Order;
            Assertion.IsTrue(orderDto != null, $"The handed over {nameof(orderModel)} must contain valid order data.");

            PatientSnapshot patient = orderModel.Patient;
            // A null descriptor makes the child reuse the parent's media type.
            IMediaBaseDescriptorModel descriptor = descriptorModel ?? orderModel.OrderMediaType;

            OrderModel childOrderModel = CreateOrderModelInternal(
                patient,
                descriptor,
                orderModel.ExecutionMode ?? OrderExecutionMode.Direct);

            // Reuses the sequence if it is already a list, otherwise copies it. A null argument
            // becomes an empty list, so the child then inherits the parent's regions.
            IList<string> classicToothPositions = affectedAnatomicRegions as IList<string>
                                                  ?? affectedAnatomicRegions?.ToList()
                                                  ?? new List<string>();

            childOrderModel.ClassicRegions.AddRange(classicToothPositions);

            // Given regions replace the parent's. For example, "11", "12" and "13" produce "11,
            // 12, 13". With none, the child copies the parent's region string, or empty when that
            // is null, and the parent's `ClassicRegions`.
            if (classicToothPositions.Any())
            {
                // The string set here and at the else branch is only in-memory. `SaveOrder` below
                // recomputes `AnatomicRegions` from `ClassicRegions` with `ToFdiCsv` before
                // storing.
                childOrderModel.Order.AnatomicRegions = classicToothPositions.Aggregate(
                    (current, next) => current + ANATOMIC_REGIONS_SEPARATOR + next);
            }
            else
            {
                childOrderModel.Order.AnatomicRegions = orderDto.AnatomicRegions ?? string.Empty;
                childOrderModel.ClassicRegions.AddRange(orderModel.ClassicRegions);
            }

            // Copies the external identifiers and request details from the parent. The child keeps
            // its own new guid, Open state and creation time.
            childOrderModel.Order.ExternalAccessionNumber = orderDto.ExternalAccessionNumber;
            childOrderModel.Order.ExternalOrderId = orderDto.ExternalOrderId;
            childOrderModel.Order.IndicatingDoctor = orderDto.IndicatingDoctor;
            childOrderModel.Order.RadiologyTech = orderDto.RadiologyTech;
            childOrderModel.Order.Reason = orderDto.Reason;
            childOrderModel.Order.RequestingStation = orderDto.RequestingStation;
            childOrderModel.Order.ScanMode = orderDto.ScanMode;

            // `GetChildren` finds children by this parent guid.
            childOrderModel.Parent = orderModel.Guid;

            // Saved under a write lock on the child's guid. The returned model then holds the
            // `OrderDto` the data service returned.
            SaveOrder(childOrderModel);

            return childOrderModel;
        }

        /// <summary>
        /// Like the extended import, but it keeps the patient's last name, sets no pregnancy week
        /// and keeps the current time as the creation timestamp. The result is not persisted.
        /// </summary>
        public IOrderModel CreateOrderForImport(IPatientModel patientModel, IMediaBaseDescriptorModel descriptorModel, bool patientIsPregnant)
        {
            Assertion.NotNull(patientModel, () => patientModel);

            PatientSnapshot patientSnapshot = ToSnapshot(patientModel);
            patientSnapshot.IsPatientPregnant = patientIsPregnant;

            OrderModel orderModel = CreateOrderModelInternal(
                patientSnapshot,
                descriptorModel,
                null);
            orderModel.State = OrderState.Completed;

            return orderModel;
        }

        #endregion

        #region get

        /// <inheritdoc />
        /// <summary>
        ///     Reads an <see cref="T:VelnoLin.Business.OrderManagement.Contracts.IOrderModel" /> via its id from the orders database collection. Throws
        ///     and <see cref="T:VelnoLin.Tools.Exceptions.FenterixElementNotFoundException" /> exception if no
        ///     <see cref="T:VelnoLin.Data.Dto.OrderDto" /> entity with the id was found.
        /// </summary>
        /// <param name="orderId">
        ///     The id of the requested <see cref="T:VelnoLin.Data.Dto.OrderDto" /> entity as
        ///     <see cref="T:VelnoLin.Business.OrderManagement.Contracts.IOrderModel" />.
        /// </param>
        public IOrderModel GetOrderModel(int orderId)
        {
            // Zero and negative ids fail before storage is queried.
            Assertion.IsTrue(orderId > 0, "The order id must be greater than 0.");

            lock (_lock)
            {
                OrderDto orderDto = _orderDataService.GetByKey(orderId);

                if (orderDto == null)
                {
                    _logger.Warn($"Could not get OrderModel. The requested order entity with Id = '{orderId}' is unknown.");
                    // Callers receive FenterixElementNotFoundException for an unknown id, and the warning is logged as
                    // well.
                    throw new FenterixElementNotFoundException($"The requested order entity with Id = '{orderId}' is unknown.");
                }

                // The loaded `OrderDto` is wrapped directly, without a patient snapshot being set.
                return BuildOrderFromDatabase(orderDto);
            }
        }

        /// <inheritdoc />
        /// <summary>
        ///     Reads an <see cref="T:VelnoLin.Business.OrderManagement.Contracts.IOrderModel" /> via its Guid from the orders database collection. Throws
        ///     and <see cref="T:VelnoLin.Tools.Exceptions.FenterixElementNotFoundException" /> exception if no <see cref="T:VelnoLin.Data.Dto.OrderDto" /> entity with
        ///     the  guid was found.
        /// </summary>
        /// <param name="orderGuid">
        ///     The guid of the requested <see cref="T:VelnoLin.Data.Dto.OrderDto" /> entity as
        ///     <see cref="T:VelnoLin.Business.OrderManagement.Contracts.IOrderModel" />.
        /// </param>
        public IOrderModel GetOrderModel(Guid orderGuid)
        {
            // An empty guid is rejected before storage is queried.
            ArgumentAssert.NotEmptyGuid(orderGuid, nameof(orderGuid));

            lock (_lock)
            {
                OrderDto orderDto = _orderDataService.GetByGuid(orderGuid);

                if (orderDto == null)
                {
                    _logger.Warn($"Could not get OrderModel. The requested order entity with Guid = '{orderGuid}' is unknown.");
                    throw new FenterixElementNotFoundException($"The requested order entity with Guid = '{orderGuid}' is unknown.");
                }

                return BuildOrderFromDatabase(orderDto);
            }
        }

        /// <inheritdoc />
        public IList<IOrderModel> GetOpenOrders(bool includeOutdated)
        {
            lock (_lock)
            {
                // The filter asks for Open orders only, children included, with `PatientId` 0.
                // Outdated orders are added only on request.
                var orderState = new List<OrderState> { OrderState.Open };
                var filter = new OrderRequestInfo
                             {
                                 OrderStates = orderState,
                                 PatientId = 0,
                                 IncludeChildren = true,
                                 IncludeOutdated = includeOutdated,
                             };

                List<OrderDto> orders = _orderDataService.GetOrders(filter, 0).ToList();
                List<int> orderIds = orders.Select(orderDto => orderDto.Key)
                                          .ToList();

                // With no open orders there is nothing to match against media, so an empty list
                // comes back without a media query.
                if (!orderIds.Any())
                {
                    return BuildOrdersFromDatabase(orders);
                }

                // Looks up stored media that refer to any of the open orders' keys.
                List<MediaBaseDto> existingMedia = _mediaBaseDataService.SearchMediaByOrderIds(orderIds)
                                                                       .ToList();

                if (!existingMedia.Any())
                {
                    return BuildOrdersFromDatabase(orders);
                }

                // An open order that already has media attached is left out of the result. For
                // example, with open orders 5 and 7 and one media item whose `OrderId` is 7, only
                // order 5 is returned. Media without an `OrderId` are ignored.
                IEnumerable<int> brokenOrders = existingMedia.Where(mediaBaseDto => mediaBaseDto.OrderId.HasValue)
                                                             .Select(mediaBaseDto => mediaBaseDto.OrderId.Value);

                orders = orders.Where(orderDto => !brokenOrders.Contains(orderDto.Key))
                               .ToList();


                return BuildOrdersFromDatabase(orders);
            }
        }

        public IList<IOrderModel> GetChildren(IOrderModel orderModel)
        {
            Assertion.NotNull(orderModel, () => orderModel);

            lock (_lock)
            {
                // Matches orders whose `Parent` equals this order's guid, so only direct children
                // are returned, not grandchildren.
                var queryList = new AndQueryList();
                queryList.AddQueryEntry(nameof(OrderDto.Parent), orderModel.Guid);

                IList<OrderDto> orders = _orderDataService.SearchOrders(queryList);

                // Null entries are dropped, and a null result becomes an empty list.
                return BuildOrdersFromDatabase(orders);
            }
        }

        public IList<long> GetAlreadyExistingExternalOrderIds(IEnumerable<long> orderIds)
        {
            // Delegates to the data service inside the instance lock; no per-order lock is taken.
            lock (_lock)
            {
                return _orderDataService.GetAlreadyExistingExternalOrderIds(orderIds);
            }
        }

        #endregion

        #region save

        public void SetOrderState(IOrderModel orderModel, OrderState orderState)
        {
            Assertion.NotNull(orderModel, () => orderModel);

            lock (_lock)
            {
                Guid orderGuid = orderModel.Guid;
                // A single write-level lock on the order's guid.
                var locksToAcquire = new Dictionary<Guid, LockLevel>
                                     {
                                         [orderGuid] = LockLevel.Write,
                                     };

                IList<ILockInfo> preExistingLocks;
                // The returned guids and `preExistingLocks` are what the `finally` block hands
                // back to the locker to reduce or release, whatever this call changed.
                IList<Guid> acquiredAndEscalatedLocks = _locker.ConditionallyAcquireOrEscalateLocks(locksToAcquire, out preExistingLocks);

                try
                {
                    _orderDataService.SetOrderState(orderGuid, orderState);
                    // The in-memory state changes only after the stored state has been set. If the
                    // data call throws, the model keeps its old state.
                    orderModel.State = orderState;
                }
                finally
                {
                    _locker.ReduceOrReleaseLocks(acquiredAndEscalatedLocks, preExistingLocks);
                }
            }
        }

        public void SaveOrder(IOrderModel orderModel)
        {
            Assertion.NotNull(orderModel, () => orderModel);

            // Like `CreateSavedChildOrder`, this needs the concrete `OrderModel` to reach the
            // `OrderDto`.
            var orderModelInternal = orderModel as OrderModel;
            Assertion.IsTrue(orderModelInternal != null, $"The handed over {nameof(orderModel)} must be of the implementation type {typeof(OrderModel).FullName}.");

            lock (_lock)
            {
                var locksToAcquire = new Dictionary<Guid, LockLevel>
                                     {
                                         [orderModel.Guid] = LockLevel.Write,
                                     };

                IList<ILockInfo> preExistingLocks;
                IList<Guid> acquiredAndEscalatedLocks = _locker.ConditionallyAcquireOrEscalateLocks(locksToAcquire, out preExistingLocks);

                try
                {
                    OrderDto toSave = orderModelInternal.Order;
                    // The stored region string always comes from `ClassicRegions`, overwriting
                    // whatever `AnatomicRegions` held.
                    toSave.AnatomicRegions = orderModel.ClassicRegions.ToFdiCsv();

                    // The model's `OrderDto` is replaced by the one the save returns, so callers
                    // see the stored result through the same model.
                    orderModelInternal.Order = _orderDataService.Save(toSave);
                }
                finally
                {
                    _locker.ReduceOrReleaseLocks(acquiredAndEscalatedLocks, preExistingLocks);
                }
            }
        }

        public bool TryDeleteOrder(IOrderModel orderModel)
        {
            // Starts false so that, if `TryDelete` throws, the `finally` block takes the restoring
            // branch and the exception then propagates.
            bool success = false;

            Assertion.NotNull(orderModel, () => orderModel);

            lock (_lock)
            {
                var locksToAcquire = new Dictionary<Guid, LockLevel>
                                     {
                                         [orderModel.Guid] = LockLevel.Write,
                                     };

                IList<ILockInfo> preExistingLocks;
                IList<Guid> acquiredAndEscalatedLocks = _locker.ConditionallyAcquireOrEscalateLocks(locksToAcquire, out preExistingLocks);

                try
                {
                    // The dictionary's only entry is the order's guid.
                    success = _orderDataService.TryDelete(locksToAcquire.First().Key);
                }
                finally
                {
                    // After a successful delete the guid's lock is set to None and released
                    // through the single-argument overload, instead of restoring earlier locks for
                    // an order that no longer exists. On failure the previous lock state is
                    // restored as in the other write paths.
                    if (success)
                    {
                        locksToAcquire[orderModel.Guid] = LockLevel.None;
                        _locker.ReduceOrReleaseLocks(locksToAcquire);
                    }
                    else
                    {
                        _locker.ReduceOrReleaseLocks(acquiredAndEscalatedLocks, preExistingLocks);
                    }
                }
            }

            return success;
        }

        #endregion

        /// <summary>
        /// Mirrors `SaveOrder`: same cast, same guid lock and same region recomputation, but it
        /// stores through `Import` instead of `Save`.
        /// </summary>
        public void ImportOrder(IOrderModel orderModel)
        {
            Assertion.NotNull(orderModel, () => orderModel);

            var internalOrderModel = orderModel as OrderModel;
            Assertion.IsTrue(internalOrderModel != null, $"The handed over {nameof(orderModel)} must be of the implementation type {typeof(OrderModel).FullName}.");

            lock (_lock)
            {
                var locksToAcquire = new Dictionary<Guid, LockLevel>
                {
                    [orderModel.Guid] = LockLevel.Write,
                };

                IList<ILockInfo> preExistingLocks;
                IList<Guid> acquiredAndEscalatedLocks = _locker.ConditionallyAcquireOrEscalateLocks(locksToAcquire, out preExistingLocks);

                try
                {
                    OrderDto toSave = internalOrderModel.Order;
                    toSave.AnatomicRegions = orderModel.ClassicRegions.ToFdiCsv();

                    // The model's `OrderDto` is replaced by the one the import returns.
                    internalOrderModel.Order = _orderDataService.Import(toSave);
                }
                finally
                {
                    _locker.ReduceOrReleaseLocks(acquiredAndEscalatedLocks, preExistingLocks);
                }
            }
        }

        #endregion

        #region implementation of VelnoLin specific interfaces

        /// <summary>
        /// Reloads the stored `OrderDto` into the given model by guid. It takes only the instance
        /// lock, not a guid lock from `_locker`.
        /// </summary>
        public bool TryRefreshOrderInternal(IOrderModel orderModel)
        {
            Assertion.NotNull(orderModel, () => orderModel);

            var orderModelInternal = orderModel as OrderModel;
            Assertion.IsTrue(orderModelInternal != null, $"The handed over {nameof(orderModel)} must be of the implementation type {typeof(OrderModel).FullName}.");

            lock (_lock)
            {
                OrderDto orderDto = _orderDataService.GetByGuid(orderModelInternal.Guid);

                if (orderDto == null)
                {
                    // An order missing from storage leaves the model untouched and reports false.
                    return false;
                }

                // Replaces the model's `OrderDto` with the fresh one; no field-by-field merge
                // takes place.
                orderModelInternal.Order = orderDto;
                return true;
            }
        }

        #endregion

        #region VelnoLin specific public method

        public IOrderModel TryGetOrderModelFromMediaGuid(Guid mediaGuid)
        {
            try
            {
                // Any exception, including FenterixElementNotFoundException for an unknown or non-positive order id, is
                // caught here. It is logged with its stack trace only, and the method returns
                // null.
                MediaBaseDto mbase = _mediaBaseDataService.GetByGuid(mediaGuid);

                // Returns null when no media has this guid or the media has no `OrderId`.
                // Otherwise `GetOrderModel` loads the order and, for an unknown id, logs its own
                // warning before throwing into the catch below.
                return mbase?.OrderId != null 
                    ? GetOrderModel(mbase.OrderId.Value) 
                    : null;
            }
            catch (Exception e)
            {
                _logger.Error($"Could not get OrderModel from MediaGuid {mediaGuid}. Exception: {e.StackTrace}");
            }

            return null;
        }
        #endregion

        #region private methods
        /// <summary>
        /// A null patient yields the default snapshot. Any non-null `preferredLastName` replaces
        /// the patient's last name.
        /// </summary>
        private static PatientSnapshot ToSnapshot(IPatientModel patientModel, string preferredLastName = null)
        {
            return patientModel != null
                 ? new PatientSnapshot(
                    patientModel.Key,
                    patientModel.Guid,
                    patientModel.FirstName,
                    preferredLastName ?? patientModel.LastName,
                    patientModel.BirthDate,
                    patientModel.Sex)
                 : default(PatientSnapshot);
        }

        /// <summary>
        /// Each call gives a new guid, the local current time and the Open state. A null mode
        /// becomes Direct. The key is left unset, so the order has none until it is saved.
        /// </summary>
        private static OrderDto CreateNewOrder(MediaBaseDescriptorDto descriptorModel, OrderExecutionMode? executionMode)
        {
            var creatorOrder = new OrderDto
                               {
                                   Guid = Guid.NewGuid(),
                                   CreationTimeStamp = DateTime.Now,
                                   State = OrderState.Open,
                                   OrderMediaType = descriptorModel,
                                   ExecutionMode = executionMode.HasValue ? executionMode : OrderExecutionMode.Direct,
                               };

            return creatorOrder;
        }

        private OrderModel CreateOrderModelInternal(
            PatientSnapshot patientSnapshot,
            IMediaBaseDescriptorModel descriptorModel,
            OrderExecutionMode? orderExecutionMode)
        {
            // The descriptor must implement the internal interface, because only that exposes the
            // `MediaBaseDescriptor` stored in the new order.
            Assertion.NotNull(descriptorModel, () => descriptorModel);

            var descriptorModelInternal = descriptorModel as IMediaBaseDescriptorModelInternal;
            Assertion.IsTrue(descriptorModelInternal != null, $"The handed over {nameof(descriptorModel)} must be of the interface type {typeof(IMediaBaseDescriptorModelInternal).FullName}.");

            // The model is built only in memory: nothing is saved and no lock is taken.
            var orderModel = new OrderModel(_mediaBaseDescriptorFactoryInternal, _userManager)
                             {
                                 Order = CreateNewOrder(descriptorModelInternal.MediaBaseDescriptor, orderExecutionMode),
                                 Patient = patientSnapshot,
                             };

            return orderModel;
        }

        private IList<IOrderModel> BuildOrdersFromDatabase(IEnumerable<OrderDto> orders)
        {
            // Null input gives an empty list, and null orders are skipped. `OfType` only changes
            // the element type from `OrderModel` to `IOrderModel`.
            return orders?.Where(order => order != null)
                         .Select(BuildOrderFromDatabase)
                         .OfType<IOrderModel>()
                         .ToList()
                   ?? new List<IOrderModel>();
        }

        /// <summary>
        /// Wraps the stored `OrderDto` as is. Unlike newly created models, no `Patient` snapshot is
        /// set here.
        /// </summary>
        private OrderModel BuildOrderFromDatabase(OrderDto order)
        {
            var orderModel = new OrderModel(_mediaBaseDescriptorFactoryInternal, _userManager)
                             {
                                 Order = order,
                             };

            return orderModel;
        }

        #endregion
    }
}
