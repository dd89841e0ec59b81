using System.Linq;
using System.Web.Http;
using Evvovik.Api.AppServices.V5.Device.Backend;
using Evvovik.Api.AppServices.V5.Types.Device;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V5.Device
{
    /// <summary>
    /// The network devices' registrations of V5 over the device registration manager, written as V3's controller:
    /// Get, RegisterOrUpdate and Unregister hold a lock on the manager instance.
    /// </summary>
    [RoutePrefix("v5/deviceRegistration")]
    internal class V5DeviceRegistrationController : ApiController
    {
        private readonly DeviceRegistrationManager _deviceRegistrationManager;
        private readonly VelnoLin.Tools.Extensions.Communication.IWebApiAddressResolver _addressResolver;

        public V5DeviceRegistrationController(DeviceRegistrationManager deviceRegistrationManager, VelnoLin.Tools.Extensions.Communication.IWebApiAddressResolver addressResolver)
        {
            _deviceRegistrationManager = deviceRegistrationManager;
            _addressResolver = addressResolver;
        }

        [HttpGet, Route, ActionName("Get")]
        public RegisteredDeviceInfo[] Get()
        {
            lock (_deviceRegistrationManager)
            {
                var webAddress = _addressResolver.GetBaseAddress(Request);
                return _deviceRegistrationManager.Devices.Select(device => device.ToRegisteredDeviceInfo(webAddress)).ToArray();
            }
        }

        [HttpGet, Route("{deviceUid}/icon"), ActionName("GetDeviceIcon")]
        public IHttpActionResult GetDeviceIcon(string deviceUid)
        {
            var device = _deviceRegistrationManager.Devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == deviceUid);
            if (device == null)
                return NotFound();

            return ResponseMessage(HttpExtensions.CreateResponse(new System.IO.MemoryStream(device.DeviceImage), device.DeviceImage.GetImageMimeType()));
        }

        /// <summary>
        /// A missing image is stored as an empty array (the manager keeps the stored one or takes the network device
        /// icon); the take types are stored as their codes, the scan modes as the core's.
        /// </summary>
        [HttpPost, Route, ActionName("RegisterOrUpdate")]
        public void RegisterOrUpdate(DeviceRegistrationInfo deviceRegistrationInfo)
        {
            deviceRegistrationInfo.AssertIsValid();

            lock (_deviceRegistrationManager)
            {
                _deviceRegistrationManager.RegisterOrUpdate(new DeviceRegistrationDtoInternal(
                    deviceRegistrationInfo.Uid,
                    deviceRegistrationInfo.DisplayName,
                    deviceRegistrationInfo.DeviceImage ?? new byte[0],
                    deviceRegistrationInfo.CurrentDeviceState,
                    deviceRegistrationInfo.ExclusivelyBoundMachineNames,
                    deviceRegistrationInfo.AcceptedTakeTypes.ToStringRepresentation().Distinct().ToArray(),
                    deviceRegistrationInfo.AcquisitionViewUrl,
                    deviceRegistrationInfo.UseWholeSpaceForAcquisitionView,
                    deviceRegistrationInfo.SettingsViewUrl,
                    deviceRegistrationInfo.DeviceStatusUrl,
                    deviceRegistrationInfo.Location,
                    deviceRegistrationInfo.UserDefinedInformation?.Select(info => new UserDefinedInformationDtoInternal(info.Key, info.Value)).ToArray(),
                    deviceRegistrationInfo.SupportedScanModes?.Select(scanMode => scanMode.ToFenterix()).ToArray(),
                    deviceRegistrationInfo.ShowInSettings ?? true));
            }
        }

        [HttpDelete, Route, ActionName("Unregister")]
        public void Unregister(string deviceId)
        {
            lock (_deviceRegistrationManager)
            {
                _deviceRegistrationManager.Remove(deviceId);
            }
        }
    }
}
