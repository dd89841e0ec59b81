/*
 * View model that exposes an observable list of network device settings and a ShowUrl command for
 * them. The command is enabled only when its parameter is a NetworkDeviceSettings with a non-null
 * SettingsUri. When executed, it raises EventDispatcher.RequestShowSettingsUrlEventHandler with
 * the device as sender and its Uri as the argument.
 */
using Evvovik.Api.AppServices.CommonClientModule.Events;
using Evvovik.Api.AppServices.CommonTypes;
using VelnoLin.Tools.Commands;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Evvovik.Api.AppServices.CommonClientModule.Views
{
    public class CommonNetworkDeviceViewModel
    {
        public CommonNetworkDeviceViewModel()
        {
            this.Devices = new ObservableCollection<NetworkDeviceSettings>();
            ShowUrl = new FenterixCommand(DoShowUrl, CanShowUrl);
        }

        private bool CanShowUrl(object arg)
        {
            return (arg is NetworkDeviceSettings) && ((NetworkDeviceSettings)arg).SettingsUri != null;
        }

        private void DoShowUrl(object arg)
        {
            if (arg is NetworkDeviceSettings)
            {
                // Nothing happens when no handler has been assigned.
                EventDispatcher.RequestShowSettingsUrlEventHandler?.Invoke(arg, ((NetworkDeviceSettings)arg).SettingsUri);
            }
        }

        public ICommand ShowUrl { get; private set; }
        public ObservableCollection<NetworkDeviceSettings> Devices { get; private set; }
    }
}
