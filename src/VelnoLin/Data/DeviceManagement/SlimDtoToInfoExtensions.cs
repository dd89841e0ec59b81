/*
 * Converts slim data records for devices, hardware sets, hardware components and quality checks
 * into info objects, loading related records through the context's repository as it goes. Each Map
 * call appends its own route hop to the context and then tests the resulting path against fixed
 * hop sequences to decide which relations to follow, so the walk expands around its starting
 * record only along those sequences. The includeDeleted flag is passed unchanged to every
 * repository load and nested Map. Media are kept only as their Guids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.DeviceManagement
{
    internal static class SlimDtoToInfoExtensions
    {
        /// <summary>
        /// Maps a device and, only when it is the root of the walk, its hardware sets; reached from
        /// any other record, the sets list is empty.
        /// </summary>
        internal static DeviceInfo Map(this DeviceSlimDto deviceDto, MapContext context, bool includeDeleted = false)
        {
            // The reassigned context carries this hop into every nested Map, and the test for
            // loading hardware sets sees the path after the hop.
            context = context.Continue(Route.Device);

            return new DeviceInfo(deviceDto.Guid, deviceDto.DeviceUid, deviceDto.DeviceType,
                deviceDto.IsDeleted,
                context.Matches(new[] {Route.Device})
                    ? context.Repository.LoadHardwareSets(deviceDto, includeDeleted).Select(hardwareSetDto => hardwareSetDto.Map(context, includeDeleted)).ToList()
                    : new List<HardwareSetInfo>());
        }

        internal static HardwareSetInfo Map(this HardwareSetSlimDto hardwareSetDto, MapContext context, bool includeDeleted = false)
        {
            // Each Map first appends its own hop, so every Matches test below sees the full path
            // from the root including this record.
            context = context.Continue(Route.HwSet);

            // In a walk that starts at a device, the set sees [Device, HwSet], so its device is
            // not loaded again while its components and quality checks are. Cast needs every check
            // loaded here to map to an acceptance check, or it throws.
            return new HardwareSetInfo(hardwareSetDto.Guid, hardwareSetDto.Name, hardwareSetDto.IsDeleted,
                context.Matches(new[] { Route.HwSet }, new[] { Route.HwComp, Route.HwSet }, new[] { Route.QualityInfo, Route.HwSet })
                    ? context.Repository.TryLoadDevice(hardwareSetDto, includeDeleted)?.Map(context, includeDeleted)
                    : null,
                context.Matches(new[] { Route.Device, Route.HwSet }, new[] { Route.QualityInfo, Route.HwSet }, new[] { Route.HwSet })
                    ? context.Repository.LoadComponents(hardwareSetDto, includeDeleted).Select(hardwareComponentDto => hardwareComponentDto.Map(context, includeDeleted)).ToList()
                    : new List<HardwareComponentInfo>(),
                context.Matches(new[] { Route.HwSet }, new[] { Route.Device, Route.HwSet }, new[] { Route.HwComp, Route.HwSet })
                    ? context.Repository.LoadQualityChecks(hardwareSetDto, includeDeleted).Select(qualityCheckDto => qualityCheckDto.Map(context, includeDeleted)).Cast<AcceptanceQualityCheckInfo>().ToList()
                    : new List<AcceptanceQualityCheckInfo>());
        }

        internal static HardwareComponentInfo Map(this HardwareComponentSlimDto hardwareComponentDto, MapContext context, bool includeDeleted = false)
        {
            // Reached from a set, a component sees [HwSet, HwComp], so only a component at the
            // start of the walk lists its hardware sets, as with the device.
            context = context.Continue(Route.HwComp);

            return new HardwareComponentInfo(hardwareComponentDto.Guid, hardwareComponentDto.Name, hardwareComponentDto.SerialNumber, hardwareComponentDto.ComponentType,
                hardwareComponentDto.IsDeleted,
                context.Matches(new[] { Route.HwComp }) ? context.Repository.LoadHardwareSets(hardwareComponentDto, includeDeleted).Select(hardwareSetDto => hardwareSetDto.Map(context, includeDeleted)).ToList() : new List<HardwareSetInfo>());
        }

        internal static QualityCheckInfo Map(this QualityCheckSlimDto qualityCheckDto, MapContext context, bool includeDeleted = false)
        {
            context = context.Continue(Route.QualityInfo);

            // Acceptance checks own constancy children; all other checks are mapped as constancy
            // checks pointing back to a parent.
            if (qualityCheckDto.IsAcceptance())
            {
                // The owning hardware set is loaded with no path test, so how far it expands
                // depends on the set's own Matches tests. Constancy children load only for the
                // listed paths, and each must map to a constancy check or Cast throws. The
                // Select(Map) method group resolves to the Guid-only media overload.
                return new AcceptanceQualityCheckInfo(qualityCheckDto.Guid, qualityCheckDto.CreationDate, qualityCheckDto.Description, qualityCheckDto.IsDeleted,
                    context.Repository.TryLoadHardwareSet(qualityCheckDto, includeDeleted)?.Map(context, includeDeleted),
                    context.Matches(new[] { Route.Device, Route.HwSet, Route.QualityInfo }, new[] { Route.HwSet, Route.QualityInfo }, new[] { Route.QualityInfo })
                        ? context.Repository.LoadChildren(qualityCheckDto, includeDeleted).Select(checkDto => checkDto.Map(context, includeDeleted)).Cast<ConstancyQualityCheckInfo>().ToList()
                        : new List<ConstancyQualityCheckInfo>(),
                    context.Repository.LoadMedia(qualityCheckDto, includeDeleted).Select(Map).ToList()
                );
            }
            else
            {
                // The parent is followed only along the listed paths and is kept only when it maps
                // to an acceptance check, because as yields null otherwise. A parent that
                // TryLoadParent does not find also leaves the value null.
                return new ConstancyQualityCheckInfo(qualityCheckDto.Guid, qualityCheckDto.CreationDate, qualityCheckDto.Description, qualityCheckDto.IsDeleted,
                    context.Matches(new[] { Route.Device, Route.HwSet, Route.QualityInfo, Route.QualityInfo }, new[] { Route.HwSet, Route.QualityInfo, Route.QualityInfo }, new[] { Route.QualityInfo, Route.QualityInfo }, new[] { Route.QualityInfo })
                        ? context.Repository.TryLoadParent(qualityCheckDto, includeDeleted)?.Map(context, includeDeleted) as AcceptanceQualityCheckInfo
                        : null,
                    context.Repository.LoadMedia(qualityCheckDto, includeDeleted).Select(Map).ToList());
            }
        }

        /// <summary>
        /// Media are reduced to their Guid, so they never recurse.
        /// </summary>
        internal static Guid Map(this MediaBaseSlimDto mediaBaseDto)
        {
            // This overload takes no context, so media add no hop to the path.
            return mediaBaseDto.Guid;
        }
    }
}
