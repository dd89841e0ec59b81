using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using ExposureResources = Evvovik.Exposure.Resources.Properties.Resources;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Exposure.Client.OrderSource
{
    /// <summary>
    /// Starts the acquisition of an order from the client's screens: the order's patient is registered, then the
    /// device selection opens with the order as its source. Resuming a viewset opens the device selection of the
    /// viewset's order at the position to continue or retake. Each step runs only when the workflow allows it; a
    /// failure is told to the user.
    /// </summary>
    public class OrderProcessor : IOrderProcessor
    {
        private readonly IOrderManager _orderManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IWorkflowManager _workflowManager;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILogger _logger;

        public OrderProcessor(IOrderManager orderManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, IWorkflowManager workflowManager,
                              IFenterixEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _orderManager = orderManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _workflowManager = workflowManager;
            _eventAggregator = eventAggregator;
            _logger = loggerService.GetLogger(GetType());
        }

        public void ProcessOrderSafe(IOrderModel orderModel, bool taskAwareExecution)
        {
            try
            {
                var registration = new RegisterPatientPayload(orderModel.Patient.Guid);
                if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(registration))
                    return;
                _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(registration);

                var deviceSelection = new DeviceSelectionPayload(new AmbientOrderSource(_mediaDescriptorNameResolver, _orderManager, orderModel));
                if (_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(deviceSelection))
                    _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(deviceSelection);
            }
            catch (Exception exception)
            {
                _logger.Error("Could not process the order.", exception);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(ExposureResources.ProcessOrderFail));
            }
        }

        public void ResumeViewsetSafe(IScanModel viewsetScan, int orderPosition, bool taskAwareExecution)
        {
            try
            {
                var orderModel = _orderManager.TryGetOrderModelFromMediaGuid(viewsetScan.Guid);
                var payload = new FmxContinueOrRetakePayload(null, new AmbientOrderSource(_mediaDescriptorNameResolver, _orderManager, orderModel), viewsetScan, orderPosition);
                if (_workflowManager.CanPerformWorkflowStep<FmxContinueOrRetakeDeviceSelectionWorkflowStep, FmxContinueOrRetakePayload>(payload))
                    _workflowManager.PerformWorkflowStep<FmxContinueOrRetakeDeviceSelectionWorkflowStep, FmxContinueOrRetakePayload>(payload);
            }
            catch (Exception exception)
            {
                _logger.Error("Could not resume the viewset.", exception);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(ExposureResources.ResumeViewsetFail));
            }
        }
    }
}
