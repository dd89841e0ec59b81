using System;
using System.Windows;
using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.ViewModels
{
    /// <summary>
    /// The acquisition program of the selected device for the accepted order; its view shows the device's own view.
    /// </summary>
    public class ProgramViewModel
    {
        public ProgramViewModel(ProgramViewModelCtorArgs args)
        {
            SelectedDevice = args.SelectedDevice;
            SelectedOrder = args.SelectedOrder;
            EmbeddedView = args.EmbeddedView;
            Goback = args.Goback;
        }

        public IDeviceModel SelectedDevice { get; }

        public IAcceptedOrderSource SelectedOrder { get; }

        public FrameworkElement EmbeddedView { get; }

        public Action<IScheduledOrderSource> Goback { get; }
    }
}
