using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Types;
using Evvovik.Api.Common.V1.Device;
using AcquisitionContext = VelnoLin.Business.DeviceManagement.Contracts.AcquisitionContext;
using PrimaryAcquisitionType = Evvovik.Api.Common.V1.Device.PrimaryAcquisitionType;
using SecondaryAcquisitionType = Evvovik.Api.Common.V1.Device.SecondaryAcquisitionType;

namespace Evvovik.Api.Common.V1.Internal.Device
{
    /// <summary>
    /// Adapts add-on device registrations to the host device manager, so each registered model is
    /// also returned wrapped as an IDevice.
    /// </summary>
    internal class DeviceRegistrar : IDeviceRegistrar
    {
        private readonly IDeviceManager _fenterixDeviceManager;
        private readonly WrappingDeviceModelDiArgs _wrappingDeviceModelDiArgs;

        public DeviceRegistrar(IDeviceManager fenterixDeviceManager, WrappingDeviceModelDiArgs wrappingDeviceModelDiArgs)
        {
            _fenterixDeviceManager = fenterixDeviceManager;
            _wrappingDeviceModelDiArgs = wrappingDeviceModelDiArgs;
        }

        public IDevice RegisterDeviceModel<TContext>(DeviceRegistration<TContext> deviceRegistration) where TContext : IAcquisitionContext
        {
            // The wrapper is registered with the host before the adapter is built, so the returned
            // IDevice always refers to a model the host already knows.
            var wrappingDeviceModel = new WrappingDeviceModel(deviceRegistration, _wrappingDeviceModelDiArgs);
            _fenterixDeviceManager.RegisterDevice(wrappingDeviceModel);

            return new DeviceAdapter(_fenterixDeviceManager, wrappingDeviceModel);
        }
    }

    internal class WrappingDeviceModelDiArgs
    {
        public WrappingDeviceModelDiArgs(IMediaBaseDescriptorManager mediaBaseDescriptorManager, IPatientClosable patientClosable)
        {
            MediaBaseDescriptorManager = mediaBaseDescriptorManager;
            PatientClosable = patientClosable;
        }

        public IMediaBaseDescriptorManager MediaBaseDescriptorManager { get; private set; }
        public IPatientClosable PatientClosable { get; private set; }
    }

    /// <summary>
    /// Presents one add-on DeviceRegistration to the host as a device model, and vetoes patient
    /// closing while an acquisition runs.
    /// </summary>
    internal class WrappingDeviceModel : DeviceModelBase, IDeviceModelWithView, IDisposable, IClosable
    {
        private readonly DeviceRegistration _deviceRegistration;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IPatientClosable _patientClosable;
        private AcquisitionScope _currentAcquisitionScope;
        private bool _isDisposed;

        public WrappingDeviceModel(DeviceRegistration deviceRegistration, WrappingDeviceModelDiArgs diArgs)
        {
            _deviceRegistration = deviceRegistration;

            _mediaBaseDescriptorManager = diArgs.MediaBaseDescriptorManager;
            _patientClosable = diArgs.PatientClosable;
            // Attaching here means every instance must be disposed to detach again, or the patient
            // closer keeps it alive.
            _patientClosable.AttachPatientClosingStakeholder(this);
        }

        private void ContextOnOnIsAcquisitionInProgressChanged()
        {
            RaisePropertyChanged("CurrentState");
        }

        public override IMediaBaseDescriptorModel GetDefaultMedia()
        {
            return _mediaBaseDescriptorManager.GetByLogicalName(_deviceRegistration.DefaultMediaDescriptorLogicalName);
        }

        /// <summary>
        /// Always empty, so the host sees no supported media beyond the default.
        /// </summary>
        public override IList<IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            return new List<IMediaBaseDescriptorModel>();
        }

        public override bool IsXRayDevice
        {
            // X-ray with any secondary type is probed; the registration decides what that means.
            get
            {
                var acquisitionType = new AcquisitionType(PrimaryAcquisitionType.XRay, SecondaryAcquisitionType.Anything);
                return _deviceRegistration.CheckAvailability(acquisitionType);
            }
        }

        public override string Name
        {
            get { return _deviceRegistration.Name; }
        }

        public override string Location
        {
            get { return _deviceRegistration.Location; }
        }

        public override Uri PreviewImage
        {
            get { return _deviceRegistration.PreviewImage; }
        }

        public override IDeviceState CurrentState
        {
            // Derived on each read, so it is in step with the context flag without storing state.
            get { return new DeviceStateModel { State = IsAcquisitionInProgress() ? DeviceState.Busy : DeviceState.IDLE }; }
        }

        public AcquisitionContext CreateContext(IOrderModel orderModel, IPatientModel patientModel)
        {
            // Locks on this, the same monitor CanCloseQuery takes, so a close query never sees a
            // half-replaced scope.
            lock (this)
            {
                // Each call replaces the current scope, so only the most recently created context
                // is tracked for busy state and closing.
                _currentAcquisitionScope = new AcquisitionScope(_deviceRegistration);

                return new AcquisitionContext(_currentAcquisitionScope.View,
                    () =>
                    {
                        // The release callback may run before the inner context exists, or twice,
                        // so every access is null-guarded and the handler is removed before the
                        // scope is disposed.
                        if (_currentAcquisitionScope?.Context != null)
                        {
                            _currentAcquisitionScope.Context.OnIsAcquisitionInProgressChanged -= ContextOnOnIsAcquisitionInProgressChanged;   
                        }

                        _currentAcquisitionScope?.Dispose();
                        _currentAcquisitionScope = null;
                        return;
                    },
                    () =>
                    {
                        // The scan callback requires a live scope, and throws if the release
                        // callback has already cleared it.
                        AssertIsInCorrectContext();
                        _currentAcquisitionScope.CreateInnerContext(new DomainModel.OrderSummary(orderModel, patientModel));
                        // Subscribing after the inner context is created lets CurrentState change
                        // notifications follow that context's progress flag.
                        _currentAcquisitionScope.Context.OnIsAcquisitionInProgressChanged += ContextOnOnIsAcquisitionInProgressChanged;
                        return;
                    });
            }
        }

        public AcquisitionContext CreateViewsetContext(IOrderModel orderModel, IPatientModel patientModel, IScanModel viewsetScan, int orderPosition)
        {
            // Viewset scan and order position are ignored, so a viewset acquisition behaves like a
            // plain one.
            return CreateContext(orderModel, patientModel);
        }

        public bool UseWholeSpaceForAcquisitionView
        {
            get { return false; }
        }

        public override void DoScan(IOrderModel orderModel, IPatientModel patientModel)
        {
            throw new NotSupportedException();
        }

        public override bool CheckAvailability(IOrderModel orderModel)
        {
            if (orderModel == null)
            {
                return false;
            }

            var acquisitionType = new AcquisitionType(orderModel.OrderMediaType.ClassicTakeType);
            return _deviceRegistration.CheckAvailability(acquisitionType);
        }

        public override int GetRequiredSpace(string logicalName)
        {
            // Null or empty names need no space, so 0 is returned without a descriptor lookup.
            if (string.IsNullOrEmpty(logicalName))
            {
                return 0;
            }

            var acquisitionType = new AcquisitionType(_mediaBaseDescriptorManager.GetByLogicalName(logicalName).ClassicTakeType);
            var size = _deviceRegistration.GetRequiredSpace(acquisitionType);

            // The total is truncated to whole kilobytes, so 1.9 KB reports as 1.
            return (int) size.TotalKiloBytes;
        }

        public void Dispose()
        {
            // A second Dispose throws instead of being ignored, so callers must dispose exactly
            // once.
            if (_isDisposed) { throw new Exception("WrappingDeviceModel is already disposed."); }
            _isDisposed = true;

            _patientClosable.DetachPatientClosingStakeholder(this);
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            lock (this)
            {
                // An acquisition in progress yields one objection, which blocks the patient from
                // closing.
                if (IsAcquisitionInProgress())
                {
                    return new[] {new QueryObjection("Acquisition in progress")};
                }

                return Enumerable.Empty<QueryObjection>();
            }
        }

        public void OnClosing() { }
        public void OnClosed() { }

        private bool IsAcquisitionInProgress()
        {
            return _currentAcquisitionScope != null && _currentAcquisitionScope.Context != null && _currentAcquisitionScope.Context.IsAcquisitionInProgress;
        }

        private void AssertIsInCorrectContext()
        {
            if (_currentAcquisitionScope == null) { throw new Exception("Cannot call DoScan() when the view has not been created yet."); }
        }
    }

    /// <summary>
    /// Hosts device content and passes the host's interop show and hide requests to the given
    /// actions.
    /// </summary>
    internal class WrappingDeviceView : System.Windows.Controls.ContentControl, VelnoLin.Shell.Contracts.Layout.IInteropView
    {
        private readonly Action _hideView;
        private readonly Action _unhideView;

        public WrappingDeviceView(Action hideView, Action unhideView)
        {
            _hideView = hideView;
            _unhideView = unhideView;
        }

        public void SetContent(System.Windows.UIElement content)
        {
            // Content may be set only once, and a second call throws.
            if (Content != null) { throw new Exception("Content is already set."); }

            Content = content;
        }

        public void ViewInteropElements()
        {
            _unhideView();
        }

        public void HideInteropElements()
        {
            _hideView();
        }
    }
}
