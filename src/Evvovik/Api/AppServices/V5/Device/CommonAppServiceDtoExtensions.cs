/*
 * Converts the V3, V4 and V5 device registration records into the one common RegisteredDeviceInfo
 * shape and sets ApiVersion to the number of the source version. Each public overload copies the
 * shared fields directly and turns Uri values into strings, with null staying null. Collections
 * are normalised, and fields the V3 record lacks get fixed defaults. V4 and V5 scan mode arrays go
 * through private per-version helpers, and an unrecognised mode throws, which aborts that device's
 * conversion.
 */
using System;
using System.Linq;
using CommonTypes = Evvovik.Api.AppServices.CommonTypes;
using V3Types = Evvovik.Api.AppServices.V3.Types;
using V4Types = Evvovik.Api.AppServices.V4.Types;
using V5Types = Evvovik.Api.AppServices.V5.Types;

namespace Evvovik.Api.AppServices.V5.Device
{
    internal static class CommonAppServiceDtoExtensions
    {
        /// <summary>
        /// A V3 record has only one bound machine name, so "M1" becomes ["M1"], while a null or
        /// empty name gives null rather than an empty array. SupportedScanModes stays null here,
        /// whereas the V4 and V5 overloads give an empty array when the source has none.
        /// </summary>
        internal static CommonTypes.RegisteredDeviceInfo ToCommonAppServiceDto(this V3Types.Device.RegisteredDeviceInfo source)
        {
            // CurrentDeviceState is parsed by name into the source enum type and the boxed result
            // is then cast, so the common state is matched by underlying numeric value. A null
            // source throws on the first member read.
            var destination = new CommonTypes.RegisteredDeviceInfo
            {
                Uid = source.Uid,
                DisplayName = source.DisplayName,
                CurrentDeviceState = (CommonTypes.DeviceState) Enum.Parse(typeof(V3Types.Device.DeviceState), source.CurrentDeviceState.ToString()),
                ExclusivelyBoundMachineNames = source.ExclusivelyBoundMachineName.IsNullOrEmpty() ? null : new [] { source.ExclusivelyBoundMachineName },
                AcceptedTakeTypes = source.AcceptedTakeTypes,
                AcquisitionViewUrl = source.AcquisitionViewUrl?.ToString(),
                UseWholeSpaceForAcquisitionView = source.UseWholeSpaceForAcquisitionView,
                SettingsViewUrl = source.SettingsViewUrl?.ToString(),
                DeviceStatusUrl = source.DeviceStatusUrl?.ToString(),
                IconUri = source.IconUri?.ToString(),
                LastUpdateTime = source.LastUpdateTime,
                // Default value, cannot be mapped due to missing properties.
                Location = string.Empty,
                UserDefinedInformation = new CommonTypes.UserDefinedInformation[] { },
                SupportedScanModes = null,
                ApiVersion = 3
            };

            return destination;
        }

        /// <summary>
        /// Same mapping as the V3 overload, except that V4 already supplies a machine name array,
        /// Location, key/value pairs and scan modes. Each UserDefinedInformations entry is copied
        /// into a new common key/value object, and a null list becomes an empty array, so that
        /// property is never null.
        /// </summary>
        internal static CommonTypes.RegisteredDeviceInfo ToCommonAppServiceDto(this V4Types.Device.RegisteredDeviceInfo source)
        {
            // Scan modes go through the private V4 array helper below, which turns a null array
            // into an empty one.
            var destination = new CommonTypes.RegisteredDeviceInfo
            {
                Uid = source.Uid,
                DisplayName = source.DisplayName,
                CurrentDeviceState = (CommonTypes.DeviceState) Enum.Parse(typeof(V4Types.Device.DeviceState), source.CurrentDeviceState.ToString()),
                ExclusivelyBoundMachineNames = source.ExclusivelyBoundMachineNames,
                AcceptedTakeTypes = source.AcceptedTakeTypes,
                AcquisitionViewUrl = source.AcquisitionViewUrl?.ToString(),
                UseWholeSpaceForAcquisitionView = source.UseWholeSpaceForAcquisitionView,
                SettingsViewUrl = source.SettingsViewUrl?.ToString(),
                DeviceStatusUrl = source.DeviceStatusUrl?.ToString(),
                IconUri = source.IconUri?.ToString(),
                LastUpdateTime = source.LastUpdateTime,
                Location = source.Location,
                UserDefinedInformation = source.UserDefinedInformations?.Select(userDefinedInformation => new CommonTypes.UserDefinedInformation { Key = userDefinedInformation.Key, Value = userDefinedInformation.Value }).ToArray() ?? new CommonTypes.UserDefinedInformation[] { },
                SupportedScanModes = source.SupportedScanModes.ToAppServiceDtos(),
                ApiVersion = 4
            };

            return destination;
        }

        /// <summary>
        /// Identical to the V4 mapping but reads the V5 types, whose key/value list is named
        /// UserDefinedInformation, parses the state through the V5 DeviceState type and sets
        /// ApiVersion to 5.
        /// </summary>
        internal static CommonTypes.RegisteredDeviceInfo ToCommonAppServiceDto(this V5Types.Device.RegisteredDeviceInfo source)
        {
            var destination = new CommonTypes.RegisteredDeviceInfo
            {
                Uid = source.Uid,
                DisplayName = source.DisplayName,
                CurrentDeviceState = (CommonTypes.DeviceState) Enum.Parse(typeof(V5Types.Device.DeviceState), source.CurrentDeviceState.ToString()),
                ExclusivelyBoundMachineNames = source.ExclusivelyBoundMachineNames,
                AcceptedTakeTypes = source.AcceptedTakeTypes,
                AcquisitionViewUrl = source.AcquisitionViewUrl?.ToString(),
                UseWholeSpaceForAcquisitionView = source.UseWholeSpaceForAcquisitionView,
                SettingsViewUrl = source.SettingsViewUrl?.ToString(),
                DeviceStatusUrl = source.DeviceStatusUrl?.ToString(),
                IconUri = source.IconUri?.ToString(),
                LastUpdateTime = source.LastUpdateTime,
                Location = source.Location,
                UserDefinedInformation = source.UserDefinedInformation?.Select(userDefinedInformation => new CommonTypes.UserDefinedInformation { Key = userDefinedInformation.Key, Value = userDefinedInformation.Value }).ToArray() ?? new CommonTypes.UserDefinedInformation[] { },
                SupportedScanModes = source.SupportedScanModes.ToAppServiceDtos(),
                ApiVersion = 5
            };

            return destination;
        }

        /// <summary>
        /// Converts each mode in order with the matching single-value overload, so the output has
        /// the same length as the input. A null input gives an empty array instead of null.
        /// </summary>
        private static CommonTypes.ScanMode[] ToAppServiceDtos(this V4Types.Device.ScanMode[] scanModes)
        {
            return scanModes?.Select(scanMode => scanMode.ToAppServiceDto()).ToArray() ?? new CommonTypes.ScanMode[] { };
        }

        /// <summary>
        /// Maps by explicit case rather than by cast, so the common enum values need not share
        /// numbers with the V4 ones.
        /// </summary>
        private static CommonTypes.ScanMode ToAppServiceDto(this V4Types.Device.ScanMode scanMode)
        {
            switch (scanMode)
            {
                case V4Types.Device.ScanMode.Standard:
                    return CommonTypes.ScanMode.Standard;
                case V4Types.Device.ScanMode.Oem:
                    return CommonTypes.ScanMode.Oem;
                default:
                    // Any scan mode other than Standard or Oem makes the whole device conversion
                    // fail.
                    throw new ArgumentOutOfRangeException(nameof(scanMode), scanMode, null);
            }
        }

        /// <summary>
        /// V5 counterpart of the V4 array helper, with the same order and null-to-empty rule.
        /// </summary>
        private static CommonTypes.ScanMode[] ToAppServiceDtos(this V5Types.Device.ScanMode[] scanModes)
        {
            return scanModes?.Select(scanMode => scanMode.ToAppServiceDto()).ToArray() ?? new CommonTypes.ScanMode[] { };
        }

        /// <summary>
        /// Same explicit case mapping as the V4 overload, applied to the V5 enum.
        /// </summary>
        private static CommonTypes.ScanMode ToAppServiceDto(this V5Types.Device.ScanMode scanMode)
        {
            switch (scanMode)
            {
                case V5Types.Device.ScanMode.Standard:
                    return CommonTypes.ScanMode.Standard;
                case V5Types.Device.ScanMode.Oem:
                    return CommonTypes.ScanMode.Oem;
                default:
                    // Any scan mode other than Standard or Oem makes the whole device conversion
                    // fail.
                    throw new ArgumentOutOfRangeException(nameof(scanMode), scanMode, null);
            }
        }
    }
}
