using System;
using System.Windows;
using Evvovik.Api.Common.V1.Device;

namespace Evvovik.Api.Common.V1.Internal.Device
{
    internal class AcquisitionScope : IDisposable
    {
        private readonly DeviceRegistration _deviceRegistration;
        private readonly WrappingDeviceView _wrappingView;
        private IAcquisitionContext _context;

        public AcquisitionScope(DeviceRegistration deviceRegistration)
        {
            _deviceRegistration = deviceRegistration;
            // The callbacks read Context when they run. Hiding and unhiding do nothing until
            // CreateInnerContext has set a context.
            _wrappingView = new WrappingDeviceView(() => Context?.HideAcquisitionView(), () => Context?.UnhideAcquisitionView());
        }

        public IAcquisitionContext Context => _context;

        public FrameworkElement View => _wrappingView;

        public void CreateInnerContext(Api.Common.V1.DomainModel.IOrderSummary orderSummary)
        {
            // The view is installed before the context is published. If creating the view throws,
            // Context keeps its previous value.
            var innerContext = _deviceRegistration.AcquisitionContextFactory.Invoke(orderSummary);
            var userControl = innerContext.CreateAcquisitionView();
            _wrappingView.SetContent(userControl);
            _context = innerContext;
        }

        public void Dispose()
        {
            // Disposes only the inner context, and does nothing if none was created. The wrapping
            // view is not touched.
            Context?.Dispose();
        }
    }
}
