/*
 * Pairs one device with a command that starts a scan with that device on the parent WelvezaModel.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using WELVEZA.Business;
using System.Windows.Input;

namespace WELVEZA.Presentation
{
    public class DeviceViewModel
    {
        public DeviceViewModel(IDeviceModel deviceModel, WelvezaModel parentModel)
        {
            DeviceModel = deviceModel;
            // The lambda captures the constructor argument, so setting DeviceModel later does not
            // change which device gets scanned.
            SelectCommand = new FenterixUICommand(o => { parentModel.DoScan(deviceModel); });
        }

        public IDeviceModel DeviceModel { private get; set; }

        public ICommand SelectCommand { get; private set; }
    }
}
