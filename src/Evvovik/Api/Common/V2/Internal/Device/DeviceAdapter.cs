/*
 * Gives API callers an IDevice handle for one registered device model; Unregister first removes
 * that model from the device manager and only then disposes it.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Api.Common.V2.Device;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    internal class DeviceAdapter : IDevice
    {
        private readonly IDeviceManager _deviceManager;
        private readonly WrappingDeviceModel _fenterixDeviceModel;

        public DeviceAdapter(IDeviceManager deviceManager, WrappingDeviceModel fenterixDeviceModel)
        {
            _deviceManager = deviceManager;
            _fenterixDeviceModel = fenterixDeviceModel;
        }

        public void Unregister()
        {
            _deviceManager.UnregisterDevice(_fenterixDeviceModel);
            _fenterixDeviceModel.Dispose();
        }
    }
}
