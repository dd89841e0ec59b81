/*
 * Exposes HTTP endpoints to register, update, list and remove devices and to serve each device's
 * icon, all backed by one shared DeviceRegistrationManager. RegisterOrUpdate validates the
 * incoming info with AssertIsValid, then converts it into a DeviceRegistrationDtoInternal for the
 * manager. Get turns the stored entries back into RegisteredDeviceInfo, turning the stored URL
 * strings into Uri objects and adding an icon link that points at the GetDeviceIcon route.
 */
using System;
using System.Linq;
using System.Web.Http;
using Evvovik.Api.AppServices.V3.Device.Backend;
using Evvovik.Api.AppServices.V3.Types.Device;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V3.Device
{
    /// <summary>
    /// Calls that use the manager's Devices under a lock on the manager instance; RegisterOrUpdate,
    /// Unregister and Get hold it.
    /// </summary>
    [RoutePrefix("v3/deviceRegistration")]
    internal class V3DeviceRegistrationController : ApiController
    {
        /// <summary>
        /// Shared device store: Get and GetDeviceIcon read its Devices, while RegisterOrUpdate and
        /// Unregister change them.
        /// </summary>
        private readonly DeviceRegistrationManager _deviceRegistrationManager;
        /// <summary>
        /// Supplies the base address of the current request, which Get uses to build each device's
        /// absolute icon link.
        /// </summary>
        private readonly VelnoLin.Tools.Extensions.Communication.IWebApiAddressResolver _addressResolver;

        public V3DeviceRegistrationController(DeviceRegistrationManager deviceRegistrationManager, VelnoLin.Tools.Extensions.Communication.IWebApiAddressResolver addressResolver)
        {
            _deviceRegistrationManager = deviceRegistrationManager;
            _addressResolver = addressResolver;
        }

        /// <summary>
        /// Icon link example: base address B and Uid cam1 give B/v3/deviceRegistration/cam1/icon,
        /// which matches the GetDeviceIcon route below; this is why AssertIsValid requires a Uid
        /// that is usable in a URI.
        /// </summary>
        [HttpGet, Route, ActionName("Get")]
        public RegisteredDeviceInfo[] Get()
        {
            lock (_deviceRegistrationManager)
            {
                // The Uri constructors throw if a stored URL is not absolute. Validation only
                // checks that the URLs are not blank.
                return _deviceRegistrationManager.Devices.Select(deviceRegistrationDtoInternal => new RegisteredDeviceInfo
                {
                    Uid = deviceRegistrationDtoInternal.Uid,
                    DisplayName = deviceRegistrationDtoInternal.DisplayName,
                    CurrentDeviceState = deviceRegistrationDtoInternal.CurrentDeviceState,
                    ExclusivelyBoundMachineName = deviceRegistrationDtoInternal.ExclusivelyBoundMachineName,
                    AcceptedTakeTypes = deviceRegistrationDtoInternal.AcceptedTakeTypes?.ToArray(),
                    AcquisitionViewUrl = new Uri(deviceRegistrationDtoInternal.AcquisitionViewUrl),
                    UseWholeSpaceForAcquisitionView = deviceRegistrationDtoInternal.UseWholeSpaceForAcquisitionView,
                    SettingsViewUrl = deviceRegistrationDtoInternal.SettingsViewUrl == null ? null : new Uri(deviceRegistrationDtoInternal.SettingsViewUrl),
                    DeviceStatusUrl = new Uri(deviceRegistrationDtoInternal.DeviceStatusUrl),
                    LastUpdateTime = deviceRegistrationDtoInternal.LastUpdateTime,
                    IconUri = new Uri($"{_addressResolver.GetBaseAddress(Request)}/v3/deviceRegistration/{deviceRegistrationDtoInternal.Uid}/icon")
                }).ToArray();
            }
        }

        [HttpGet, Route("{deviceUid}/icon"), ActionName("GetDeviceIcon")]
        public IHttpActionResult GetDeviceIcon(string deviceUid)
        {
            // SingleOrDefault throws if two devices share a Uid.
            var device = _deviceRegistrationManager.Devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == deviceUid);
            // An unknown Uid gives a 404 response rather than an empty body.
            if (device == null)
                return NotFound();

            // The stored bytes are wrapped in a stream, and the content type is taken from
            // GetImageMimeType on those same bytes. A device that was registered without an image
            // holds an empty array here.
            return ResponseMessage(HttpExtensions.CreateResponse(new System.IO.MemoryStream(device.DeviceImage), device.DeviceImage.GetImageMimeType()));
        }

        [HttpPost, Route, ActionName("RegisterOrUpdate")]
        public void RegisterOrUpdate(DeviceRegistrationInfo deviceRegistrationInfo)
        {
            // Validation runs before the lock is taken, so invalid input throws its HTTP exception
            // without touching the store or blocking other requests.
            deviceRegistrationInfo.AssertIsValid();

            lock (_deviceRegistrationManager)
            {
                // A missing image is stored as an empty array, so the icon endpoint never streams
                // null. Duplicate take types are removed. When AcceptedTakeTypes is null, null is
                // passed on.
                _deviceRegistrationManager.RegisterOrUpdate(new DeviceRegistrationDtoInternal(
                    deviceRegistrationInfo.Uid,
                    deviceRegistrationInfo.DisplayName,
                    deviceRegistrationInfo.DeviceImage ?? new byte[0],
                    deviceRegistrationInfo.CurrentDeviceState,
                    deviceRegistrationInfo.ExclusivelyBoundMachineName,
                    deviceRegistrationInfo.AcceptedTakeTypes?.ToClassicTakeTypes().Distinct().ToArray(),
                    deviceRegistrationInfo.AcquisitionViewUrl,
                    deviceRegistrationInfo.UseWholeSpaceForAcquisitionView,
                    deviceRegistrationInfo.SettingsViewUrl,
                    deviceRegistrationInfo.DeviceStatusUrl
                ));
            }
            Ok();
        }

        [HttpDelete, Route, ActionName("Unregister")]
        public void Unregister(string deviceId)
        {
            lock (_deviceRegistrationManager)
            {
                // The route has no deviceId placeholder, so Web API binds this simple parameter
                // from the query string.
                _deviceRegistrationManager.Remove(deviceId);
            }
        }
    }
}
