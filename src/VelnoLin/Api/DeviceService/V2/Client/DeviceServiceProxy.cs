using System;
using VelnoLin.Api.DeviceService.V2.Types;

namespace VelnoLin.Api.DeviceService.V2.Client
{
    /// <summary>
    /// Client class for the DeviceService API.
    /// </summary>
    public class DeviceServiceProxy : IDeviceService
    {
        private readonly AddressHelper _addressHelper;

        /// <summary>
        /// Constructs a new instance of <see cref="DeviceServiceProxy"/>.
        /// </summary>
        public DeviceServiceProxy(AddressHelper addressHelper)
        {
            // Every request URL in this class is built through this helper, so its base address
            // decides which service instance is called.
            _addressHelper = addressHelper;
        }

        /// <summary>
        /// Reads device via device uid.
        /// </summary>
        public DeviceInfo TryGetDeviceByUid(string deviceUid)
        {
            // Null, empty or whitespace-only uids return null without a request, since they would
            // not form a usable path segment.
            if (string.IsNullOrWhiteSpace(deviceUid))
                return null;
            // The uid goes into the path as given, without escaping, so characters such as a slash
            // or question mark would change the address.
            return WebApiHelper.WebInvoke<DeviceInfo>(_addressHelper.GetCompleteUrl($"v2/device/uid/{deviceUid}"));
        }

        /// <summary>
        /// Reads device via guid.
        /// </summary>
        public DeviceInfo TryGetDeviceByGuid(Guid guid)
        {
            // A Guid interpolated without a format string uses the "D" form, the same as the
            // explicit {guid:D} used elsewhere, so both produce identical paths.
            return WebApiHelper.WebInvoke<DeviceInfo>(_addressHelper.GetCompleteUrl($"v2/device/{guid}"));
        }

        /// <summary>
        /// Gets all registered devices.
        /// </summary>
        public DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false)
        {
            // Boolean.ToString yields "True" or "False", which is the text the query string
            // carries for includeDeleted.
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
                deviceTypeFilter,
            };
            return WebApiHelper.WebInvoke<DeviceInfo[]>(_addressHelper.GetCompleteUrl("v2/device"), parameters: parameter);
        }

        /// <summary>
        /// Creates a new device in the database.
        /// </summary>
        public DeviceInfo AddDevice(NewDeviceInfo device)
        {
            // The server assigns identity, so the returned DeviceInfo, not the passed
            // NewDeviceInfo, reflects what was stored.
            return WebApiHelper.WebInvoke<NewDeviceInfo, DeviceInfo>(device, _addressHelper.GetCompleteUrl("v2/device"), "POST");
        }

        /// <summary>
        /// Changes the unique identifier of a device in the database.
        /// </summary>
        /// <param name="oldDeviceUid">Old device uid that already exists in the database.</param>
        /// <param name="newDeviceUid">New device uid that does not already exist in the database.</param>
        public void ChangeDeviceUid(string oldDeviceUid, string newDeviceUid)
        {
            // The old uid travels in the path and the new uid in the request body, so the two
            // arguments cannot be swapped. The old uid is not checked for blank values here,
            // unlike the lookup.
            WebApiHelper.WebInvoke<string, WebApiHelper.Nothing>(newDeviceUid, _addressHelper.GetCompleteUrl($"v2/device/uid/{oldDeviceUid}/changeUid"), "POST");
        }

        /// <summary>
        /// Deletes a device from the database.  Does not delete it from customer or product databases that may have references to this device.
        /// </summary>
        public void DeleteDevice(Guid device)
        {
            // Deletion identifies the record by its path, while undelete below sends the Guid in a
            // POST body to a fixed address; the two calls are not symmetric.
            WebApiHelper.WebInvoke(_addressHelper.GetCompleteUrl($"v2/device/{device:D}"), "DELETE");
        }

        /// <summary>
        /// Restores a previously deleted device from the database.
        /// </summary>
        public void UndeleteDevice(Guid device)
        {
            // The Guid is sent as the JSON body; Nothing marks that no response content is read.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(device, _addressHelper.GetCompleteUrl("v2/device/undelete"), "POST");
        }

        /// <summary>
        /// Gets all registered hardware sets
        /// </summary>
        public HardwareSetInfo[] GetHardwareSets(bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            // Deleted hardware sets are omitted unless includeDeleted is true.
            return WebApiHelper.WebInvoke<HardwareSetInfo[]>(_addressHelper.GetCompleteUrl("v2/hardwareSet"), parameters: parameter);
        }

        /// <summary>
        /// Retrieves a <see cref="HardwareSetInfo"/> based on its name.
        /// </summary>
        public HardwareSetInfo TryGetHardwareSetByName(string name)
        {
            // Blank names return null without a request, matching the other TryGet lookups.
            if (string.IsNullOrWhiteSpace(name))
                return null;

            // The name is placed into the path unescaped, so it must be a valid path segment.
            return WebApiHelper.WebInvoke<HardwareSetInfo>(_addressHelper.GetCompleteUrl($"v2/hardwareSet/name/{name}"));
        }

        /// <summary>
        /// Adds a new hardware set
        /// </summary>
        public HardwareSetInfo AddHardwareSet(NewHardwareSetInfo hardwareSet)
        {
            return WebApiHelper.WebInvoke<NewHardwareSetInfo, HardwareSetInfo>(hardwareSet, _addressHelper.GetCompleteUrl("v2/hardwareSet"), "POST");
        }

        /// <summary>
        /// Updates an existing hardware set
        /// </summary>
        public void UpdateHardwareSet(Guid hardwareSet, UpdateHardwareSetInfo hardwareSetInfo)
        {
            // PUT to the set's own address; the Guid in the path, not any value in the body,
            // selects the record.
            WebApiHelper.WebInvoke<UpdateHardwareSetInfo, WebApiHelper.Nothing>(hardwareSetInfo, _addressHelper.GetCompleteUrl($"v2/hardwareSet/{hardwareSet:D}"), "PUT");
        }

        /// <summary>
        /// Marks an existing hardware set as deleted.
        /// </summary>
        public void DeleteHardwareSet(Guid hardwareSet)
        {
            WebApiHelper.WebInvoke(_addressHelper.GetCompleteUrl($"v2/hardwareSet/{hardwareSet:D}"), "DELETE");
        }

        /// <summary>
        /// Restores a previously deleted hardware set to not be deleted anymore.
        /// </summary>
        public void UndeleteHardwareSet(Guid hardwareSet)
        {
            // Restores a set deleted by DeleteHardwareSet; the Guid is sent as the body, not in
            // the path.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(hardwareSet, _addressHelper.GetCompleteUrl("v2/hardwareSet/undelete"), "POST");
        }

        /// <summary>
        /// Gets all registered hardware components
        /// </summary>
        public HardwareComponentInfo[] GetHardwareComponents(bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            return WebApiHelper.WebInvoke<HardwareComponentInfo[]>(_addressHelper.GetCompleteUrl("v2/hardwareComponent"), parameters:parameter);
        }

        /// <summary>
        /// Retrieves all <see cref="HardwareComponentInfo"/> with the given serial number.
        /// </summary>
        public HardwareComponentInfo[] GetHardwareComponentsBySerialNumber(string serialNumber)
        {
            // A blank serial number yields an empty array rather than null, so callers can iterate
            // the result without a null check.
            if (string.IsNullOrWhiteSpace(serialNumber))
                return new HardwareComponentInfo[0];

            // Several components may share one serial number, hence an array result.
            return WebApiHelper.WebInvoke<HardwareComponentInfo[]>(_addressHelper.GetCompleteUrl($"v2/hardwareComponent/serial/{serialNumber}"));
        }

        /// <summary>
        /// Retrieves a <see cref="HardwareComponentInfo"/> based on its name.
        /// </summary>
        public HardwareComponentInfo TryGetHardwareComponentByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            // The name is placed into the path unescaped.
            return WebApiHelper.WebInvoke<HardwareComponentInfo>(_addressHelper.GetCompleteUrl($"v2/hardwareComponent/name/{name}"));
        }

        /// <summary>
        /// Adds a new hardware component.
        /// </summary>
        public HardwareComponentInfo AddHardwareComponent(NewHardwareComponentInfo hardwareComponent)
        {
            return WebApiHelper.WebInvoke<NewHardwareComponentInfo, HardwareComponentInfo>(hardwareComponent, _addressHelper.GetCompleteUrl("v2/hardwareComponent"), "POST");
        }

        /// <summary>
        /// Updates a hardware component.
        /// </summary>
        public void UpdateHardwareComponent(Guid hardwareComponent, UpdateHardwareComponentInfo hardwareComponentInfo)
        {
            // PUT to the component's own address; the path Guid selects the record.
            WebApiHelper.WebInvoke<UpdateHardwareComponentInfo, WebApiHelper.Nothing>(hardwareComponentInfo, _addressHelper.GetCompleteUrl($"v2/hardwareComponent/{hardwareComponent:D}"), "PUT");
        }

        /// <summary>
        /// Deletes an existing hardware component.
        /// </summary>
        public void DeleteHardwareComponent(Guid hardwareComponent)
        {
            WebApiHelper.WebInvoke(_addressHelper.GetCompleteUrl($"v2/hardwareComponent/{hardwareComponent:D}"), "DELETE");
        }

        /// <summary>
        /// Restore an existing hardware component.
        /// </summary>
        public void UndeleteHardwareComponent(Guid hardwareComponent)
        {
            // Restores a component deleted by DeleteHardwareComponent.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(hardwareComponent, _addressHelper.GetCompleteUrl("v2/hardwareComponent/undelete"), "POST");
        }

        /// <summary>
        /// Reads all quality checks of all types.
        /// </summary>
        public QualityCheckInfo[] GetQualityChecks(bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            // Covers both acceptance and constancy checks; the typed lists below each cover one
            // kind.
            return WebApiHelper.WebInvoke<QualityCheckInfo[]>(_addressHelper.GetCompleteUrl("v2/qualityCheck"), parameters: parameter);
        }

        /// <summary>
        /// Reads a quality check.
        /// </summary>
        public QualityCheckInfo TryGetQualityCheckByGuid(Guid guid)
        {
            // Unlike the string lookups, a Guid lookup always issues a request, since a Guid
            // cannot be blank.
            return WebApiHelper.WebInvoke<QualityCheckInfo>(_addressHelper.GetCompleteUrl($"v2/qualityCheck/{guid}"));
        }

        /// <summary>
        /// Reads all acceptance quality checks.
        /// </summary>
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecks(bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            return WebApiHelper.WebInvoke<AcceptanceQualityCheckInfo[]>(_addressHelper.GetCompleteUrl("v2/qualityCheck/acceptance"), parameters: parameter);
        }

        /// <summary>
        /// Reads an acceptance quality check.
        /// </summary>
        public AcceptanceQualityCheckInfo TryGetAcceptanceQualityCheckByGuid(Guid guid)
        {
            return WebApiHelper.WebInvoke<AcceptanceQualityCheckInfo>(_addressHelper.GetCompleteUrl($"v2/qualityCheck/acceptance/{guid}"));
        }

        /// <summary>
        /// Reads all constancy quality checks.
        /// </summary>
        public ConstancyQualityCheckInfo[] GetConstancyQualityChecks(bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            return WebApiHelper.WebInvoke<ConstancyQualityCheckInfo[]>(_addressHelper.GetCompleteUrl("v2/qualityCheck/constancy"), parameters: parameter);
        }

        /// <summary>
        /// Reads a constancy quality check.
        /// </summary>
        public ConstancyQualityCheckInfo TryGetConstancyQualityCheckByGuid(Guid guid)
        {
            return WebApiHelper.WebInvoke<ConstancyQualityCheckInfo>(_addressHelper.GetCompleteUrl($"v2/qualityCheck/constancy/{guid}"));
        }

        /// <summary>
        /// Reads all acceptance quality checks linked to a given <see cref="DeviceInfo"/>.
        /// </summary>
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByDevice(Guid device, bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            // The device is addressed by its Guid, not its uid.
            return WebApiHelper.WebInvoke<AcceptanceQualityCheckInfo[]>(_addressHelper.GetCompleteUrl($"v2/device/{device}/qualityCheck/acceptance"), parameters:parameter);
        }

        /// <summary>
        /// Reads all acceptance quality checks linked to a given <see cref="HardwareSetInfo"/>.
        /// </summary>
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByHardwareSet(Guid hwSet, bool includeDeleted = false)
        {
            var parameter = new
            {
                includeDeleted = includeDeleted.ToString(),
            };
            return WebApiHelper.WebInvoke<AcceptanceQualityCheckInfo[]>(_addressHelper.GetCompleteUrl($"v2/hardwareSet/{hwSet}/qualityCheck/acceptance"), parameters: parameter);
        }

        /// <summary>
        /// Adds a new acceptance quality check.
        /// </summary>
        /// <param name="acceptanceQualityCheck"><see cref="NewAcceptanceQualityCheckInfo"/></param>
        public AcceptanceQualityCheckInfo AddAcceptanceQualityCheck(NewAcceptanceQualityCheckInfo acceptanceQualityCheck)
        {
            // Acceptance and constancy checks are created at different addresses but share one
            // delete and undelete address.
            return WebApiHelper.WebInvoke<NewAcceptanceQualityCheckInfo, AcceptanceQualityCheckInfo>(acceptanceQualityCheck, _addressHelper.GetCompleteUrl("v2/qualityCheck/acceptance"), "POST");
        }

        /// <summary>
        /// Adds a new constancy quality check
        /// </summary>
        /// <param name="constancyQualityCheck"><see cref="NewConstancyQualityCheckInfo"/></param>
        public ConstancyQualityCheckInfo AddConstancyQualityCheck(NewConstancyQualityCheckInfo constancyQualityCheck)
        {
            return WebApiHelper.WebInvoke<NewConstancyQualityCheckInfo, ConstancyQualityCheckInfo>(constancyQualityCheck, _addressHelper.GetCompleteUrl("v2/qualityCheck/constancy"), "POST");
        }

        /// <summary>
        /// Deletes an existing quality check.
        /// </summary>
        public void DeleteQualityCheck(Guid qualityCheck)
        {
            // Deletes a check of either kind by Guid.
            WebApiHelper.WebInvoke(_addressHelper.GetCompleteUrl($"v2/qualityCheck/{qualityCheck}"), "DELETE");
        }

        /// <summary>
        /// Restores an existing quality check.
        /// </summary>
        public void UndeleteQualityCheck(Guid qualityCheck)
        {
            // Restores a check of either kind deleted by DeleteQualityCheck.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(qualityCheck, _addressHelper.GetCompleteUrl("v2/qualityCheck/undelete"), "POST");
        }

        /// <summary>
        /// Associates a <see cref="HardwareSetInfo"/> to a set of <see cref="HardwareComponentInfo"/> hardware components.
        /// </summary>
        public void AssociateHardwareSetToComponent(Guid hardwareSet, Guid hardwareComponent)
        {
            // Links one component per call: the set is in the path and the component Guid is the
            // body.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(hardwareComponent, _addressHelper.GetCompleteUrl($"v2/hardwareSet/{hardwareSet}/associate"), "POST");
        }

        /// <summary>
        /// Removes an association between a <see cref="HardwareSetInfo"/> and a set of <seealso cref="HardwareComponentInfo"/>
        /// </summary>
        public void RemoveHardwareSetToComponentAssociation(Guid hardwareSet, Guid hardwareComponent)
        {
            // Mirrors the associate call with the same argument placement, set in the path and
            // component in the body.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(hardwareComponent, _addressHelper.GetCompleteUrl($"v2/hardwareSet/{hardwareSet}/disassociate"), "POST");
        }

        /// <summary>
        /// Associates a <see cref="MediaInfo"/> to a <see cref="QualityCheckInfo"/>.
        /// </summary>
        public void AssociateMediaToQualityCheck(Guid rootMedia, Guid qualityCheck)
        {
            // The media Guid is the body and the quality check Guid is in the path, the reverse of
            // the parameter order.
            WebApiHelper.WebInvoke<Guid, WebApiHelper.Nothing>(rootMedia, _addressHelper.GetCompleteUrl($"v2/qualityCheck/{qualityCheck}/associate"), "POST");
        }
    }
}
