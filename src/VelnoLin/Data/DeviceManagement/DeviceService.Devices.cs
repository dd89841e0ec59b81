/*
 * Serves the device part of the DeviceService HTTP API: looking up, listing, creating, renaming,
 * soft-deleting and restoring devices, and listing hardware components. Reads go through
 * _lock.Read and writes through _lock.Write. _dataRepository handles generic search, insert and
 * save, while _specializedRepository loads related records and seeds the MapContext that turns
 * DTOs into API info objects. Deletion is a soft delete: each record is marked deleted with the
 * local time, saved, and then its dependents are visited recursively. The active-state helpers
 * only change IsActive in memory, and SaveActiveStates persists the device, its sets and its
 * components in that order.
 */
extern alias aspnetcore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using aspnetcore::System.Web.Http;
using System.Web.Http.Results;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.DeviceManagement
{
    /// <summary>
    /// See our REST API documentation for this service.
    /// </summary>
    public partial class DeviceService : ApiController, VelnoLin.Api.DeviceService.V2.Types.IDeviceServiceInternal
    {
        /// <summary>
        /// Depth-first soft delete: the parent is saved as deleted before its children are loaded
        /// and visited. Each node calls DateTime.Now separately, so timestamps within one cascade
        /// can differ slightly.
        /// </summary>
        private void DeleteCascaded(QualityCheckSlimDto parentQualityCheckDto)
        {
            parentQualityCheckDto.MarkAsDeleted(DateTime.Now);
            _dataRepository.Save(parentQualityCheckDto);

            foreach (var childQualityCheckDto in _specializedRepository.LoadChildren(parentQualityCheckDto))
                DeleteCascaded(childQualityCheckDto);
        }

        /// <summary>
        /// Gets an existing device by the device type and by its device UID. If the device does not exist, then this returns null.
        /// </summary>
        [ActionName(nameof(TryGetDeviceByUid))]
        [HttpGet]
        [Route("device/uid/{deviceUid}")]
        public DeviceInfo TryGetDeviceByUid(string deviceUid)
        {
            // A null, empty or whitespace UID returns null without touching the repository or the
            // lock.
            if (string.IsNullOrWhiteSpace(deviceUid))
                return null;

            var deviceDto = DoTryGetDeviceByUid(deviceUid);
            if (deviceDto is null)
                return null;

            // A new MapContext is started for each call, so the mapping gets its own context over
            // _specializedRepository.
            return deviceDto.Map(MapContext.Start(_specializedRepository));
        }

        /// <inheritdoc />
        [ActionName(nameof(TryGetDeviceByGuid))]
        [HttpGet]
        [Route("device/{deviceId}")]
        public DeviceInfo TryGetDeviceByGuid(Guid deviceId)
        {
            // Guid is a value type, so there is no blank check; Guid.Empty is queried like any
            // other value.
            var deviceDto = DoTryGetDeviceByGuid(deviceId);
            if (deviceDto is null)
                return null;

            return deviceDto.Map(MapContext.Start(_specializedRepository));
        }

        private DeviceSlimDto DoTryGetDeviceByGuid(Guid deviceGuid)
            => TryFind<DeviceSlimDto>(false, new QueryToken("Guid", deviceGuid)).SingleOrDefault();

        private DeviceSlimDto DoTryGetDeviceByUid(string deviceUid)
            => _lock.Read(() => _specializedRepository.TryGetByUid(deviceUid));

        
        /// <summary>
        /// Gets all devices.
        /// </summary>
        /// <param name="deviceTypeFilter">Filters out all devices except for those of the given DeviceType.</param>
        /// <param name="includeDeleted">Whether to include deleted devices in the query. If <code>true</code>, then deleted devices will be included.</param>
        [ActionName(nameof(GetDevices))]
        [HttpGet]
        [Route("device")]
        public DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false)
        {
            // All entries in an AndQueryList must match. For example, a filter of "Logger" with
            // includeDeleted false gives DeviceType = "Logger" plus the deleted-state criterion
            // added for false.
            var filter = new AndQueryList();

            // A blank type filter adds no type criterion, so devices of every type are returned.
            if (!string.IsNullOrWhiteSpace(deviceTypeFilter))
                filter.AddQueryEntry(nameof(DeviceSlimDto.DeviceType), deviceTypeFilter);

            filter.AddIncludeDeletedFilterCriteria(includeDeleted);

            // includeDeleted is used both in the search filter and in Map for each result.
            return _lock.Read(() => _dataRepository.Search<DeviceSlimDto>(filter)
                .Select(x => x.Map(MapContext.Start(_specializedRepository), includeDeleted))
                .ToArray());
        }

        /// <summary>
        /// Create a new device.
        /// </summary>
        [ActionName(nameof(AddDevice))]
        [HttpPost]
        [Route("device")]
        public DeviceInfo AddDevice(NewDeviceInfo device)
        {
            // Both required fields are checked before taking the write lock, so invalid input
            // returns 400 without any repository work.
            if (string.IsNullOrWhiteSpace(device.DeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "DeviceUid must not be empty.");

            if (string.IsNullOrWhiteSpace(device.DeviceType))
                throw this.HttpException(HttpStatusCode.BadRequest, "DeviceType must not be empty.");

            // The insert and the mapping of the inserted DTO both happen inside one write lock.
            return _lock.Write(() => _dataRepository.Insert(device.Map())
                .Map(MapContext.Start(_specializedRepository)));
        }

        /// <summary>
        /// Change device UID. Note that this change is only performed on the given Device Management Service, not for the whole network.
        /// </summary>
        [ActionName(nameof(ChangeDeviceUid))]
        [HttpPost]
        [Route("device/uid/{oldDeviceUid}/changeUid")]
        public void ChangeDeviceUid(string oldDeviceUid, [FromBody] string newDeviceUid)
        {
            if (string.IsNullOrWhiteSpace(oldDeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "OldDeviceUid must not be empty.");

            if (string.IsNullOrWhiteSpace(newDeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "NewDeviceUid must not be empty.");

            // The lookup runs under its own read lock, before the write lock below is taken.
            var oldDeviceDto = DoTryGetDeviceByUid(oldDeviceUid); 
            // A missing device returns 417 Expectation Failed, not 404.
            if (oldDeviceDto is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"Could not find device with UID {oldDeviceUid}");

            _lock.Write(() =>
            {
                // The DTO loaded above is changed in place and saved whole, so its other fields
                // are written back as they were loaded.
                oldDeviceDto.DeviceUid = newDeviceUid;
                _dataRepository.Save(oldDeviceDto);
            });
        }

        /// <summary>
        /// Delete the device, including any hardware sets and hardware components and their attributes and their events. Similarly, component and set instance numbers, all associated events and attributes will be deleted.
        /// </summary>
        [ActionName(nameof(DeleteDevice))]
        [HttpDelete]
        [Route("device/{device}")]
        public void DeleteDevice(Guid device)
            => _lock.Write(() =>
            {
                // The lookup and the cascade share one write lock. An unknown GUID simply returns,
                // so deleting twice or deleting a missing device is not an error.
                var deviceDto = TryGetByGuid<DeviceSlimDto>(device);

                if (deviceDto is null)
                    return;

                DeleteCascaded(deviceDto);
            });

        /// <summary>
        /// Undelete a previously deleted device.
        /// </summary>
        [ActionName(nameof(UndeleteDevice))]
        [HttpPost]
        [Route("device/undelete")]
        public void UndeleteDevice([FromBody] Guid deviceId) => _lock.Write(() =>
        {
            // The lambda returns the DTO or null, but this void method discards that value; an
            // unknown GUID is silently ignored.
            var deviceDto = TryGetByGuid<DeviceSlimDto>(deviceId);

            if (deviceDto is null)
                return null;

            Undelete(deviceDto);

            return deviceDto;
        });

        /// <inheritdoc />
        public bool DeviceExists(Guid deviceGuid, bool includeDeleted = false)
        {
            // Combines an exact Guid match with the deleted-state criterion for includeDeleted, so
            // without it a soft-deleted device counts as not existing.
            var filter = new AndQueryList().AddQueryEntry(nameof(DeviceSlimDto.Guid), deviceGuid, QueryOperator.Eq).AddIncludeDeletedFilterCriteria(includeDeleted);

            // Any stops at the first match, so the search does not need to enumerate every result.
            return _lock.Read(() => _dataRepository.Search<DeviceSlimDto>(filter).Any());
        }


        /// <summary>
        /// Marks the device deleted, saves it, then passes each hardware set from
        /// _specializedRepository to the DeleteCascaded overload for that type.
        /// </summary>
        private void DeleteCascaded(DeviceSlimDto deviceDto)
        {
            deviceDto.MarkAsDeleted(DateTime.Now);
            _dataRepository.Save(deviceDto);

            foreach (var hardwareSetDto in _specializedRepository.LoadHardwareSets(deviceDto))
                DeleteCascaded(hardwareSetDto);
        }

        private DeviceSlimDto LoadAndModifyActiveState(Guid deviceGuid, bool isActive)
        {
            // The lookup is by GUID through TryFind and does not take _lock here.
            var modifiedDeviceDto = DoTryGetDeviceByGuid(deviceGuid);

            if (modifiedDeviceDto is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A device with GUID {deviceGuid} does not exist.");

            modifiedDeviceDto.IsActive = isActive;

            return modifiedDeviceDto;
        }

        private HardwareComponentSlimDto LoadAndModifyHardwareComponentActiveState(int hardwareSetId, Guid hardwareComponentGuid, bool isActive)
        {
            // The component must exist and be linked to hardwareSetId; each failure throws 417
            // with its own message.
            var modifiedHardwareComponentDto = TryGetByGuid<HardwareComponentSlimDto>(hardwareComponentGuid);

            if (modifiedHardwareComponentDto is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A hardware component with GUID {hardwareComponentGuid} does not exist.");

            // Membership is checked with the component's Key, its integer id, not its GUID.
            if(!DoesHardwareSetBelongToHardwareComponent(hardwareSetId, modifiedHardwareComponentDto.Key))
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"The hardware component with Guid {hardwareComponentGuid} does not belong to the specified hardware set.");

            modifiedHardwareComponentDto.IsActive = isActive;

            return modifiedHardwareComponentDto;
        }

        private bool DoesHardwareSetBelongToHardwareComponent(int hardwareSetId, int hardwareComponentId)
        {
            // Looks for a relationship row whose HardwareSetId and HardwareComponentId both match;
            // true if at least one exists.
            var filter = new AndQueryList();

            filter.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareSetId), hardwareSetId);
            filter.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareComponentId), hardwareComponentId);

            return _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(filter)
                .Any();
        }

        private void SaveActiveStates(DeviceSlimDto modifiedDeviceDto, IReadOnlyCollection<HardwareSetSlimDto> modifiedHardwareSets, IReadOnlyCollection<HardwareComponentSlimDto> modifiedHardwareComponents)
        {
            // Saves the device first, then all sets, then all components. The method takes no lock
            // itself.
            _dataRepository.Save(modifiedDeviceDto);
            _dataRepository.SaveAll(modifiedHardwareSets);
            _dataRepository.SaveAll(modifiedHardwareComponents);
        }

        /// <summary>
        /// Gets all known hardware components. Hardware components are things like sensors or their aggregators (a.k.a. datalogger or charge regulator).
        /// </summary>
        [ActionName(nameof(GetHardwareComponents))]
        [HttpGet]
        [Route("hardwareComponent")]
        public HardwareComponentInfo[] GetHardwareComponents(bool includeDeleted = false)
            => _lock.Read(() => _specializedRepository.GetAll<HardwareComponentSlimDto>(includeDeleted)
            .Select(x => x.Map(MapContext.Start(_specializedRepository)))
            .ToArray());

        /// <summary>
        /// Gets all hardware components that have the specified manufacturer's serial number.
        /// </summary>
        [ActionName(nameof(GetHardwareComponentsBySerialNumber))]
        [HttpGet]
        [Route("hardwareComponent/serial/{serialNumber}")]
        public HardwareComponentInfo[] GetHardwareComponentsBySerialNumber(string serialNumber)
        {
            // A blank serial number returns an empty array instead of null, unlike the UID lookup,
            // which returns null.
            if (string.IsNullOrWhiteSpace(serialNumber))
                return new HardwareComponentInfo[0];

            // Every component the repository matches for the serial number is mapped under one
            // read lock, so several components with the same serial number can be returned.
            return _lock.Read(() => _specializedRepository.FindMatchingHardwareComponentsBySerialNumber(serialNumber)
                .Select(x => x.Map(MapContext.Start(_specializedRepository)))
                .ToArray());
        }
    }
}
