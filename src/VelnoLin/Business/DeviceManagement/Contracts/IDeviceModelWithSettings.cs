/*
 * Adds a settings view address and a settings-visibility flag to device models that report
 * property changes.
 */
using System;
using System.ComponentModel;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    public interface IDeviceModelWithSettings : IDeviceModel, INotifyPropertyChanged
    {
        Uri SettingsViewUrl { get; }

        bool ShowInSettings { get; set; }
    }
}
