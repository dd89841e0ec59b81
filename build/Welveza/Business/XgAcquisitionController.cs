/*
 * Runs one scan for an order on a device. Start moves the order into InProgress, locks the screen
 * and hands the scan to the device, along with a finish callback and a cancellation callback. On
 * cancellation, the order is set to Finished if it is still InProgress, and then the injected
 * cancel request runs. Stopping does nothing and is always allowed.
 */
using System;
using VelnoLin.Tools.Order;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using WELVEZA.Helper;

namespace WELVEZA.Business
{
	internal class XgAcquisitionController : IAcquisitionController
	{
		#region Fields

		private readonly IDeviceModelEx _device;
		private readonly IOrderManager _orderManager;
		private readonly IOrderModel _orderModel;
		private readonly IPatientModel _patientModel;
		private readonly FinishCallback _onFinished;
		private readonly IViewConductor _viewConductor;
		private readonly Action _cancelRequest;

		#endregion

		#region Constructors

		public XgAcquisitionController(IDeviceModelEx device, IOrderManager orderManager, IOrderModel orderModel, IPatientModel patientModel, IViewConductor viewConductor, FinishCallback onFinished, Action cancelRequest)
		{
			_device = device;
			_orderManager = orderManager;
			_orderModel = orderModel;
			_patientModel = patientModel;
			_viewConductor = viewConductor;
			_onFinished = onFinished;
			_cancelRequest = cancelRequest;
		}

		#endregion

		#region Methods

		public void Start()
		{
			// An Aborted or Finished order is reopened by stepping through Finished to InProgress:
			// an Aborted order becomes Finished here, and the next check turns it into InProgress.
			if (_orderModel.State == OrderState.Aborted)
			{
				EventHelper.DoWithDoEvents(() =>
				{
					_orderManager.SetOrderState(_orderModel, OrderState.Finished);
				});
			}

			if (_orderModel.State == OrderState.Finished)
			{
				EventHelper.DoWithDoEvents(() =>
				{
					_orderManager.SetOrderState(_orderModel, OrderState.InProgress);
				});
			}

			// Any other state, or a state change that did not take effect, ends Start with an
			// exception before the screen is locked.
			if (_orderModel.State != OrderState.InProgress)
			{
				throw new Exception($"[Start] State of current order '{_orderModel.Guid}' is '{_orderModel.State}' but needs to be 'InProgress'. Acquisition is not possible.");
			}

			_viewConductor.LockScreen();

			_device.DoScanWithCallbacks(_orderModel, _patientModel, _onFinished, SignalCancellationToWelvezaModel, false);
		}

		public Boolean CanStop(Boolean isOrderCancellation)
		{
			return true;
		}

		public void Stop()
		{
		}

		private void SignalCancellationToWelvezaModel(IOrderModel orderModel)
		{
			// Only an InProgress order is closed, and the cancel request runs either way.
			if (orderModel.State == OrderState.InProgress)
			{
				EventHelper.DoWithDoEvents(() =>
				{
					_orderManager.SetOrderState(orderModel, OrderState.Finished);
				});
			}

			_cancelRequest();
		}

		#endregion
	}
}
