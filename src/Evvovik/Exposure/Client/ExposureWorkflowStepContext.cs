using System;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Exposure.Client.ViewModels;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// The exposure's screens as the workflow steps show them: the device selection (the exposure view model over the
    /// device manager's devices), the acquisition view of the chosen device for the accepted order (its own view in
    /// the program view, or its scan), the FMX continue-or-retake device selection and acquisition of a viewset's
    /// position, and the plan-and-treat workspace of a volume. The devices' drivers are their own: each screen runs
    /// up to the device's call.
    /// </summary>
    public class ExposureWorkflowStepContext : IDeviceSelectionWorkflowStepContext, IIndicationWorkflowStepContext,
        IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext, IFmxContinueOrRetakeAcquisitionWorkflowStepContext, IPlanAndTreatWorkflowStepContext
    {
        private readonly Func<ExposureViewModel> _exposureViewModelFactory;
        private readonly IDeviceManager _deviceManager;
        private readonly IPatientManager _patientManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IHelpManager _helpManager;
        private readonly IMediaBaseModelToSummaryHelper _summaryHelper;

        private ExposureViewModel _exposureViewModel;
        private LayoutableView _acquisitionView;
        private IDisposable _acquisitionContext;

        public ExposureWorkflowStepContext(Func<ExposureViewModel> exposureViewModelFactory, IDeviceManager deviceManager, IPatientManager patientManager,
                                           IWorkflowManager workflowManager, ILayoutManager layoutManager, IHelpManager helpManager,
                                           IMediaBaseModelToSummaryHelper summaryHelper)
        {
            _exposureViewModelFactory = exposureViewModelFactory;
            _deviceManager = deviceManager;
            _patientManager = patientManager;
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _helpManager = helpManager;
            _summaryHelper = summaryHelper;
        }

        public void ShowDeviceSelection(DeviceSelectionPayload payload)
        {
            ShowExposureSelection(payload?.OrderSource, (device, order) =>
                _workflowManager.PerformWorkflowStep<IndicationWorkflowStep, IndicationPayload>(new IndicationPayload(device, order, false)), false);
        }

        /// <summary>
        /// A device that the selection would enable: not disabled, and one that the payload's order can be used with.
        /// </summary>
        public bool CanShowDeviceSelection(DeviceSelectionPayload payload)
        {
            return _deviceManager.ExistingDeviceModels.Any(device => device.CurrentState.State != DeviceState.Disabled
                && (payload?.OrderSource?.CanBeUsedWith(device) ?? true));
        }

        /// <summary>
        /// The order is accepted for the current patient with the device's default medium; a device with its own view
        /// shows it in the program view and starts its scan there, another device scans at once.
        /// </summary>
        public void ShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel, bool autoAccept)
        {
            var patient = _patientManager.CurrentPatientModel;
            var acceptedOrder = selectedOrderModel.AcceptOrder(patient, selectedDeviceModel.GetDefaultMedia());
            if (selectedDeviceModel is IDeviceModelWithView deviceWithView)
            {
                ShowProgramView(deviceWithView, acceptedOrder, deviceWithView.CreateContext(acceptedOrder.OrderModel, patient),
                    order => ShowDeviceSelection(new DeviceSelectionPayload(order)));
            }
            else
            {
                selectedDeviceModel.DoScan(acceptedOrder.OrderModel, patient);
            }
        }

        public bool CanShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel)
        {
            return selectedDeviceModel != null && selectedOrderModel != null && selectedDeviceModel.CurrentState.State != DeviceState.Disabled
                && selectedOrderModel.CanBeUsedWith(selectedDeviceModel);
        }

        public void ShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload)
        {
            ShowExposureSelection(payload.AmbientOrderSource, (device, order) =>
                _workflowManager.PerformWorkflowStep<FmxContinueOrRetakeAcquisitionWorkflowStep, FmxContinueOrRetakePayload>(
                    new FmxContinueOrRetakePayload(device, payload.AmbientOrderSource, payload.ViewsetScan, payload.OrderPosition)), true);
        }

        public bool CanShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload)
        {
            return payload != null && _deviceManager.ExistingDeviceModels.Any(device => CanShowFmxContinueOrRetakeAcquisition(
                new FmxContinueOrRetakePayload(device, payload.AmbientOrderSource, payload.ViewsetScan, payload.OrderPosition)));
        }

        /// <summary>
        /// The viewset's position is taken with the selected device: in its own view of the viewset, or through its scan
        /// with callbacks, which shows the acquired media when it finishes and the selection again when it is cancelled.
        /// </summary>
        public void ShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload)
        {
            var patient = _patientManager.CurrentPatientModel;
            var order = payload.AmbientOrderSource.OrderModel;
            if (payload.SelectedDevice is IDeviceModelWithView deviceWithView)
            {
                ShowProgramView(deviceWithView, payload.AmbientOrderSource,
                    deviceWithView.CreateViewsetContext(order, patient, payload.ViewsetScan, payload.OrderPosition),
                    released => ShowFmxContinueOrRetakeDeviceSelection(payload));
            }
            else
            {
                ((IDeviceModelEx)payload.SelectedDevice).DoScanWithCallbacks(order, patient,
                    (acquiredMedia, proposedWorkspaceType) => _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(
                        new DisplayMediaPayload(acquiredMedia.Select(medium => _summaryHelper.GetMediaContainerForRepresentative(medium.Item1)))),
                    cancelledOrder => ShowFmxContinueOrRetakeDeviceSelection(payload), true);
            }
        }

        public bool CanShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload)
        {
            var device = payload?.SelectedDevice;
            return (device is IDeviceModelWithView || device is IDeviceModelEx) && device.CurrentState.State != DeviceState.Disabled
                && payload.AmbientOrderSource.CanBeUsedWith(device);
        }

        /// <summary>
        /// The volume is displayed, then the plan-and-treat workspace is shown when the workflow can show it.
        /// </summary>
        public void StartPlanning(IVolumeModel volume)
        {
            _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(
                new DisplayMediaPayload(new[] { _summaryHelper.GetMediaContainerForRepresentative(volume) }));
            if (_workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
            }
        }

        /// <summary>
        /// A new exposure view model for each selection; the one before unregisters its view, and an acquisition view
        /// that was shown closes.
        /// </summary>
        private void ShowExposureSelection(IScheduledOrderSource orderSource, Action<IDeviceModel, IScheduledOrderSource> showPreparationView, bool isFmx)
        {
            _exposureViewModel?.Dispose();
            _exposureViewModel = _exposureViewModelFactory();
            _exposureViewModel.Init(_patientManager.CurrentPatientModel, orderSource, showPreparationView, isFmx, null);
            CloseAcquisition();
        }

        /// <summary>
        /// The device's view in the program view, registered as the device selection's is; the scan starts once it is
        /// shown. Going back releases the order and shows the device selection that the acquisition came from.
        /// </summary>
        private void ShowProgramView(IDeviceModel device, IAcceptedOrderSource acceptedOrder, AcquisitionContext acquisitionContext, Action<IScheduledOrderSource> goBack)
        {
            CloseAcquisition();
            _acquisitionContext = acquisitionContext;
            acquisitionContext.GoBack += () => goBack(acceptedOrder.ReleaseOrder());
            var programViewModel = new ProgramViewModel(new ProgramViewModelCtorArgs(device, acceptedOrder, acquisitionContext.View, goBack));
            _acquisitionView = new LayoutableView(new Views.ProgramView(programViewModel), ContextCategory.FrontEnd, _helpManager, typeof(Views.ProgramView).FullName);
            _acquisitionView.RegisterContextHelp(Help.HelpFilename, Resources.Properties.Resources.HelpTitle, "");
            _layoutManager.RegisterView(_acquisitionView);
            acquisitionContext.DoScan();
        }

        private void CloseAcquisition()
        {
            if (_acquisitionView != null)
            {
                _layoutManager.TryUnregisterView(_acquisitionView);
                _acquisitionView = null;
            }

            _acquisitionContext?.Dispose();
            _acquisitionContext = null;
        }
    }
}
