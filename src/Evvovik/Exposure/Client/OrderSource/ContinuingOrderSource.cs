/*
 * Lets a new exposure continue an existing order. The constructor copies the source order's media
 * descriptor, reason and regions. EnsureFreshOrder clears any earlier copy, then builds a new
 * accepted order from that copy plus the source's patient, external ids and scan mode. Clear uses
 * the stored state to decide whether the copy is deleted or only dropped. ShouldBeDeleted reloads
 * the source order and reports true unless it is in progress or completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.OrderSource
{
    /// <summary>
    ///     This class represents a source that supports the "continue with pre-scan" workflow.
    /// </summary>
    class ContinuingOrderSource : OrderSourceBase, IScheduledOrderSource
    {
        private readonly IMediaBaseDescriptorModel _originalDescriptor;

        private readonly string _originalReason;

        private readonly List<string> _originalRegions;

        private IOrderModel _continuingSourceOrder;


        public override bool IsCompatibleToFmx => false;


        public ContinuingOrderSource(IOrderManager orderManager, IOrderModel continuingSourceOrder) : base(orderManager)
        {
            orderManager.TryRefreshOrderInternal(continuingSourceOrder);
            _continuingSourceOrder = continuingSourceOrder;
            _originalDescriptor = continuingSourceOrder.OrderMediaType;
            _originalReason = continuingSourceOrder.Reason;
            // ToList takes a separate list, so later edits to the source order's regions do not
            // reach orders built here.
            _originalRegions = continuingSourceOrder.ClassicRegions.ToList();
        }


        private void BuildFreshOrder()
        {
            var pan = _orderManager.CreateOrderModel(_continuingSourceOrder.Patient, _originalDescriptor);
            pan.ExternalOrderId = _continuingSourceOrder.ExternalOrderId;
            pan.ExternalAccessionNumber = _continuingSourceOrder.ExternalAccessionNumber;
            pan.ScanMode = _continuingSourceOrder.ScanMode;
            pan.ClassicRegions.AddRange(_originalRegions);
            pan.Reason = _originalReason;
            OrderModel = pan;
            // The fresh order is claimed by this machine before it is saved and moved to Accepted.
            OrderModel.RequestingStation = Environment.MachineName;
            _orderManager.SaveOrder(OrderModel);
            _orderManager.SetOrderState(OrderModel, OrderState.Accepted);
        }
        

        public override IScheduledOrderSource ReleaseOrder()
        {
            // Only refreshes the current copy; its state and requesting station stay unchanged
            // until Clear runs.
            _orderManager.TryRefreshOrderInternal(OrderModel);
            return this;
        }


        public bool CanBeUsedWith(IDeviceModel deviceModel) => deviceModel.CheckAvailability(OrderModel);


        public IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor) => this;


        public bool ShouldBeDeleted()
        {
            // A source order already known to be completed is answered without reloading it.
            if (_continuingSourceOrder.State == OrderState.Completed)
            {
                return false;
            }
            // Reloads by Guid so state changes made elsewhere are seen, and keeps the reloaded
            // order for later calls.
            _continuingSourceOrder = _orderManager.GetOrderModel(_continuingSourceOrder.Guid);
            if (_continuingSourceOrder.State == OrderState.Completed || _continuingSourceOrder.State == OrderState.InProgress)
            {
                return false;
            }
            return true;
        }


        public void EnsureFreshOrder()
        {
            // Clearing first means a previous accepted copy is deleted rather than left behind
            // next to the new one.
            Clear();
            BuildFreshOrder();
        }


        public void Clear()
        {
            if (OrderModel == null)
            {
                return;
            }
            var currentOrder = _orderManager.GetOrderModel(OrderModel.Guid);
            switch (currentOrder.State)
            {
                // A copy that was never started is moved back to Scheduled and then deleted.
                case OrderState.Accepted:
                    _orderManager.SetOrderState(OrderModel, OrderState.Scheduled);
                    _orderManager.TryDeleteOrder(OrderModel);
                    OrderModel = null;
                    break;
                // A started or finished copy stays in the store; the source only drops its
                // reference.
                case OrderState.InProgress:
                case OrderState.Completed:
                    OrderModel = null;
                    break;
                // This source only ever leaves its copies Accepted or later, so a scheduled or
                // unknown state throws.
                case OrderState.Scheduled:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
