using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.OrderManagement.Contracts
{
    /// <summary>
    ///     Order Data Service Interface
    /// </summary>
    [ServiceContract(Namespace = "http://vendor.example/imaging/fenterix/services")]
    public interface IOrderDataService : IDataServiceBase<OrderDto>
    {
        #region Methods

        /// <summary>
        /// Returns only the orders found for the given keys, so the result can be shorter than the
        /// input.
        /// </summary>
        [OperationContract]
        IEnumerable<OrderDto> GetAllByKeys(IEnumerable<int> keys);

        [OperationContract]
        IList<OrderDto> GetOrders(OrderRequestInfo orderRequestInfo, int pageSize, int pageIndex);

        /// <summary>
        /// Deleted orders are left out unless includeDeleted is true.
        /// </summary>
        [OperationContract]
        IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, Boolean includeDeleted = false);

        /// <summary>
        /// Set suppressNotification to true to change the state without raising a StateChanged
        /// notification to clients.
        /// </summary>
        [OperationContract]
        void SetOrderState(Guid orderGuid, OrderState targetState, bool suppressNotification = false);

        /// <summary>
        /// Lets an importer skip external orders already stored; only ids that already exist come
        /// back, so an empty list means all are new.
        /// </summary>
        [OperationContract]
        IList<long> GetAlreadyExistingExternalOrderIds(IEnumerable<long> orderIds);

        /// <summary>
        /// Importa el order dto
        /// </summary>
        /// <param name="orderDto">Dto de la Order</param>
        /// <returns><see cref="OrderDto"/></returns>
        [OperationContract]
        OrderDto Import(OrderDto orderDto);

        /// <summary>
        /// The name says an attempt; callers should not assume the order is gone afterwards.
        /// </summary>
        [OperationContract]
        void TryDelete(Guid guid);
        
        /// <summary>
        ///     Get the declared orders filtered by filter parameter.
        ///     The returned result is ordered by LastModified specified in descending order.
        /// </summary>
        /// <param name="includeOutdated">
        ///     Specify whether to consider the outdated orders or not.
        ///     The outdated orders are the orders have the same GroupGuid and not have being set as
        ///     the newest orders of the group.
        /// </param>
        /// <param name="pageSize">
        ///     The number of items per page.
        ///     If passing 0, all items will be requested.
        /// </param>
        /// <param name="pageIndex">The current page asked.</param>
        [OperationContract]
        IList<OrderDto> GetScheduledOrderList(Boolean includeOutdated, int pageSize, int pageIndex);
        #endregion
    }
}
