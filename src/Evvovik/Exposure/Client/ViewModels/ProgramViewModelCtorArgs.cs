/*
 * Bundles the device, accepted order, embedded view and return callback into one immutable object
 * for a program view model. Each value is set once in the constructor and only read afterwards.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using VelnoLin.Business.DeviceManagement.Contracts;
using System.Windows;
using System;

namespace Evvovik.Exposure.Client.ViewModels
{
    public class ProgramViewModelCtorArgs
    {
        public IDeviceModel SelectedDevice { get; private set; }
        public IAcceptedOrderSource SelectedOrder { get; private set; }
        public FrameworkElement EmbeddedView { get; private set; }
        /// <summary>
        /// Receives an IScheduledOrderSource when invoked; what it does is up to the caller that
        /// supplies it.
        /// </summary>
        public Action<IScheduledOrderSource> Goback { get; private set; }
        public ProgramViewModelCtorArgs(IDeviceModel selectedDevice, IAcceptedOrderSource selectedOrder, FrameworkElement embeddedView,
            Action<IScheduledOrderSource> goback)
        {
            SelectedDevice = selectedDevice;
            SelectedOrder = selectedOrder;
            EmbeddedView = embeddedView;
            Goback = goback;
        }
    }
}
