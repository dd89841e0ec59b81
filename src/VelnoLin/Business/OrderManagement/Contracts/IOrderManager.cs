#region

using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Common interface to perform actions on <see cref="IOrderModel"/> and child-interfaces.
  /// </summary>
  public interface IOrderManager
  {
    /// <summary>
    /// Creates a order model
    /// </summary>
    /// <param name="patientModel">The patient belonging to this order</param>
    /// <param name="descriptorModel">The desired descriptor</param>
    /// <param name="orderExecutionMode">The <see cref="OrderExecutionMode"/> of this order</param>
    IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel descriptorModel, VelnoLin.Tools.Order.OrderExecutionMode orderExecutionMode = default);

    /// <summary>
    /// Creates a order model
    /// </summary>
    /// <param name="patientSnapshot">The patient belonging to this order</param>
    /// <param name="descriptorModel">The desired descriptor</param>
    /// <param name="orderExecutionMode">The <see cref="OrderExecutionMode"/> of this order</param>
    IOrderModel CreateOrderModel(PatientSnapshot patientSnapshot, IMediaBaseDescriptorModel descriptorModel, VelnoLin.Tools.Order.OrderExecutionMode orderExecutionMode = default);

    /// <summary>
    /// Creates a child order model.
    /// </summary>
    /// <param name="orderModel">Parent object of the new order.</param>
    /// <param name="descriptorModel">The descriptor to be used for the new order.</param>
    /// <param name="affectedAnatomicRegions">The anatomic regions (e.g. Teeth) to be protected in xM by this order.</param>
    IOrderModel CreateSavedChildOrder(IOrderModel orderModel, IMediaBaseDescriptorModel descriptorModel, IEnumerable<string> affectedAnatomicRegions);

    /// <summary>
    /// Creates a order model from a import job.
    /// </summary>
    /// <param name="patientModel"></param>
    /// <param name="descriptorModel"></param>
    /// <param name="patientIsPregnant"></param>
    /// <returns></returns>
    IOrderModel CreateOrderForImport(IPatientModel patientModel, IMediaBaseDescriptorModel descriptorModel, bool patientIsPregnant);

    /// <summary>
    /// Returns a previously persisted <see cref="IOrderModel"/> .
    /// </summary>
    /// <param name="orderId"></param>
    /// <returns></returns>
    IOrderModel GetOrderModel(int orderId);

    /// <summary>
    /// Returns a previously persisted <see cref="IOrderModel"/> .
    /// </summary>
    /// <param name="orderGuid"></param>
    /// <returns></returns>
    IOrderModel GetOrderModel(Guid orderGuid);

    /// <summary>
    /// Returns all existing orders that are currently in archive.
    /// </summary>
    /// <param name="includeOutdated"></param>
    /// <returns></returns>
    IList<IOrderModel> GetOpenOrders(bool includeOutdated);

    /// <summary>
    /// Returns all child orders of a given parent order.
    /// Throws an exception if not a parent.
    /// Always returns an empty list in case of child order.
    /// </summary>
    /// <param name="orderModel">Parent order.</param>
    IList<IOrderModel> GetChildren(IOrderModel orderModel);

    /// <summary>
    /// checks which of all given orderIds exist already, returns a list of them
    /// </summary>
    /// <param name="orderIds"></param>
    /// <returns></returns>
    IList<long> GetAlreadyExistingExternalOrderIds(IEnumerable<long> orderIds);

    /// <summary>
    /// Update the state of an existing order model.
    /// </summary>
    /// <param name="orderModel"></param>
    /// <param name="orderState"></param>
    void SetOrderState(IOrderModel orderModel, OrderState orderState);

    /// <summary>
    /// Saves or updates a order model.
    /// </summary>
    /// <param name="orderModel"></param>
    void SaveOrder(IOrderModel orderModel);

    /// <summary>
    /// Deletes an order model.
    /// </summary>
    /// <param name="orderModel"></param>
    void TryDeleteOrder(IOrderModel orderModel);

    /// <summary>
    /// Import an order onto the workstations archive.
    /// </summary>
    /// <param name="orderModel"></param>
    void ImportOrder(IOrderModel orderModel);

    /// <summary>
    /// for USS ultrasound import (using the XR_ProxyService)
    /// </summary>
    /// <param name="creationTimeStamp"></param>
    /// <param name="descriptor"></param>
    /// <param name="patient"></param>
    /// <param name="lastName"></param>
    /// <param name="patientIsPregnant"></param>
    /// <param name="weekOfPregnancy"></param>
    /// <returns></returns>
    IOrderModel CreateOrderForImportExtended(DateTime creationTimeStamp, IMediaBaseDescriptorModel descriptor, IPatientModel patient, string lastName, bool patientIsPregnant, int weekOfPregnancy);

    /// <summary>
    /// Try to refresh the <see cref="IOrderModel"/> if needed
    /// </summary>
    /// <param name="orderModel"></param>
    /// <returns></returns>
    bool TryRefreshOrderInternal(IOrderModel orderModel);

    /// <summary>
    /// Find an order model that belongs to a given media model by the media model's guid
    /// </summary>
    /// <param name="mediaGuid"></param>
    /// <returns></returns>
    IOrderModel TryGetOrderModelFromMediaGuid(Guid mediaGuid);

    /// <summary>
    /// Checkes if an order model has any media models
    /// </summary>
    /// <param name="orderModel"></param>
    /// <returns></returns>
    bool OrderHasNoMedia(IOrderModel orderModel);
  }
}
