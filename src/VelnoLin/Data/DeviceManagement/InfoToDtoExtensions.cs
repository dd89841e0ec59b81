/*
 * Turns the device service's "new ..." info objects into slim DTOs for the data layer, giving each
 * a freshly generated Guid. Device, hardware set and component DTOs start out active, and
 * quality-check DTOs are stamped with the local current time as their creation date. Foreign keys
 * such as device, hardware set, acceptance check and standard ids are not read from the info
 * objects, so the caller passes them in and must have them resolved beforehand.
 */
using Newtonsoft.Json;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Dto;
using System;
using static VelnoLin.Api.DeviceService.V2.Types.NewConstancyQualityCheckInfo;

namespace VelnoLin.Data.DeviceManagement
{
    internal static class InfoToDtoExtensions
    {
        internal static DeviceSlimDto Map(this NewDeviceInfo newDeviceInfo)
        {
            return new DeviceSlimDto()
            {
                Guid = Guid.NewGuid(),
                DeviceUid = newDeviceInfo.DeviceUid,
                DeviceType = newDeviceInfo.DeviceType,
                IsActive = true
            };
        }

        /// <summary>
        /// The hardware set's unique id is copied from its name, so two sets sharing a name also
        /// share that id.
        /// </summary>
        internal static HardwareSetSlimDto Map(this NewHardwareSetInfo newHardwareSetInfo, int? deviceId)
        {
            return new HardwareSetSlimDto()
            {
                Guid = Guid.NewGuid(),
                IsActive = true,
                Name = newHardwareSetInfo.Name,
                DeviceId = deviceId,
                HardwareSetUId = newHardwareSetInfo.Name
            };
        }

        internal static HardwareComponentSlimDto Map(this NewHardwareComponentInfo newHardwareComponentInfo)
        {
            return new HardwareComponentSlimDto()
            {
                Guid = Guid.NewGuid(),
                IsActive = true,
                Name = newHardwareComponentInfo.Name,
                SerialNumber = newHardwareComponentInfo.SerialNumber,
                ComponentType = newHardwareComponentInfo.ComponentType
            };
        }

        /// <summary>
        /// A constancy check links to its acceptance check through a required id and sets no
        /// hardware set id of its own.
        /// </summary>
        internal static QualityCheckSlimDto Map(this NewConstancyQualityCheckInfo newConstancyQualityCheckInfo, int acceptanceQualityCheckId, int? standardId)
        {
            return new QualityCheckSlimDto()
            {
                Guid = Guid.NewGuid(),
                CreationDate = DateTime.Now,
                Description = newConstancyQualityCheckInfo.Description,
                StandardId = standardId,
                AcceptanceQualityCheckId = acceptanceQualityCheckId
            };
        }

        /// <summary>
        /// An acceptance check links to its hardware set instead and has its interval set
        /// explicitly to null.
        /// </summary>
        internal static QualityCheckSlimDto Map(this NewAcceptanceQualityCheckInfo newAcceptanceQualityCheckInfo, int? hardwareSetId, int? standardId)
        {
            return new QualityCheckSlimDto()
            {
                Guid = Guid.NewGuid(),
                CreationDate = DateTime.Now,
                Description = newAcceptanceQualityCheckInfo.Description,
                HardwareSetId = hardwareSetId,
                Interval = null,
                StandardId = standardId
            };
        }
    }
}
