/*
 * Maps internal device registration records for the v5, v4 and v3 APIs into each version's public
 * RegisteredDeviceInfo. Each method copies scalar fields, turns stored URL strings into System.Uri
 * objects, and builds an icon URI from the caller's base address, a version segment and the device
 * Uid. The methods share no state and can be called in any order; they differ in which fields
 * exist and in how they handle null collections.
 */
using System.Linq;
using Evvovik.Api.AppServices.V5.Device.Backend;
using Evvovik.Api.AppServices.V5.Types.Device;

namespace Evvovik.Api.AppServices.V5.Device
{
	public static class DeviceRegistrationExtensions
	{
		/// <summary>
		/// The base address is inserted unchanged, so base B and Uid U give
		/// B/v5/deviceRegistration/U/icon. If the result is not an absolute URI, the Uri
		/// constructor throws UriFormatException.
		/// </summary>
		public static RegisteredDeviceInfo ToRegisteredDeviceInfo(this DeviceRegistrationDtoInternal deviceRegistrationDto, string securedWebAddress)
		{
			// AcquisitionViewUrl and DeviceStatusUrl must be non-null absolute URI strings, or
			// construction throws; a null SettingsViewUrl stays null. Null take types, user
			// information or scan modes become null arrays, not empty ones, and each user
			// information entry is rebuilt from its Key and Value.
			return new RegisteredDeviceInfo
			{
				Uid = deviceRegistrationDto.Uid,
				DisplayName = deviceRegistrationDto.DisplayName,
				CurrentDeviceState = deviceRegistrationDto.CurrentDeviceState,
				ExclusivelyBoundMachineNames = deviceRegistrationDto.ExclusivelyBoundMachineNames,
				AcceptedTakeTypes = deviceRegistrationDto.AcceptedTakeTypes?.ToArray(),
				AcquisitionViewUrl = new System.Uri(deviceRegistrationDto.AcquisitionViewUrl),
				UseWholeSpaceForAcquisitionView = deviceRegistrationDto.UseWholeSpaceForAcquisitionView,
				SettingsViewUrl = (deviceRegistrationDto.SettingsViewUrl == null) ? null : new System.Uri(deviceRegistrationDto.SettingsViewUrl),
				DeviceStatusUrl = new System.Uri(deviceRegistrationDto.DeviceStatusUrl),
				LastUpdateTime = deviceRegistrationDto.LastUpdateTime,
				IconUri = new System.Uri($"{securedWebAddress}/v5/deviceRegistration/{deviceRegistrationDto.Uid}/icon"),
				Location = deviceRegistrationDto.Location,
				UserDefinedInformation = deviceRegistrationDto.UserDefinedInformations?.Select(info => new UserDefinedInformation
				{
					Key = info.Key,
					Value = info.Value
				})
				.ToArray(),
				SupportedScanModes = deviceRegistrationDto.SupportedScanModes?.Select(scanMode => scanMode.ToAppServiceDto()).ToArray(),
				ShowInSettings = deviceRegistrationDto.ShowInSettings
			};
		}

		/// <summary>
		/// Unlike v5, AcceptedTakeTypes must not be null here, because ToArray is called on it
		/// directly and would throw ArgumentNullException. User information and scan modes go
		/// through the v4 helper conversions only when present.
		/// </summary>
		internal static V4.Types.Device.RegisteredDeviceInfo ToV4RegisteredDeviceInfo(this V4DeviceRegistrationDtoInternal deviceRegistrationDtoInternal, string webAddress)
		{
			return new V4.Types.Device.RegisteredDeviceInfo
			{
				Uid = deviceRegistrationDtoInternal.Uid,
				DisplayName = deviceRegistrationDtoInternal.DisplayName,
				CurrentDeviceState = deviceRegistrationDtoInternal.CurrentDeviceState,
				ExclusivelyBoundMachineNames = deviceRegistrationDtoInternal.ExclusivelyBoundMachineNames,
				AcceptedTakeTypes = deviceRegistrationDtoInternal.AcceptedTakeTypes.ToArray(),
				AcquisitionViewUrl = new System.Uri(deviceRegistrationDtoInternal.AcquisitionViewUrl),
				UseWholeSpaceForAcquisitionView = deviceRegistrationDtoInternal.UseWholeSpaceForAcquisitionView,
				SettingsViewUrl = (deviceRegistrationDtoInternal.SettingsViewUrl == null) ? null : new System.Uri(deviceRegistrationDtoInternal.SettingsViewUrl),
				DeviceStatusUrl = new System.Uri(deviceRegistrationDtoInternal.DeviceStatusUrl),
				LastUpdateTime = deviceRegistrationDtoInternal.LastUpdateTime,
				IconUri = new System.Uri($"{webAddress}/v4/deviceRegistration/{deviceRegistrationDtoInternal.Uid}/icon"),
				Location = deviceRegistrationDtoInternal.Location,
				UserDefinedInformations = deviceRegistrationDtoInternal.UserDefinedInformations?.ToV4UserDefinedInformationArray(),
				SupportedScanModes = deviceRegistrationDtoInternal.SupportedScanModes?.ToV4ScanModes()
			};
		}

		/// <summary>
		/// The v3 shape carries a single ExclusivelyBoundMachineName and omits location, user
		/// information and scan modes. As in v4, AcceptedTakeTypes must be non-null, and the icon
		/// path uses the v3 segment.
		/// </summary>
		internal static V3.Types.Device.RegisteredDeviceInfo ToV3RegisteredDeviceInfo(this V3DeviceRegistrationDtoInternal deviceRegistrationDtoInternal, string webAddress)
		{
			return new V3.Types.Device.RegisteredDeviceInfo
			{
				Uid = deviceRegistrationDtoInternal.Uid,
				DisplayName = deviceRegistrationDtoInternal.DisplayName,
				CurrentDeviceState = deviceRegistrationDtoInternal.CurrentDeviceState,
				ExclusivelyBoundMachineName = deviceRegistrationDtoInternal.ExclusivelyBoundMachineName,
				AcceptedTakeTypes = deviceRegistrationDtoInternal.AcceptedTakeTypes.ToArray(),
				AcquisitionViewUrl = new System.Uri(deviceRegistrationDtoInternal.AcquisitionViewUrl),
				UseWholeSpaceForAcquisitionView = deviceRegistrationDtoInternal.UseWholeSpaceForAcquisitionView,
				SettingsViewUrl = (deviceRegistrationDtoInternal.SettingsViewUrl == null) ? null : new System.Uri(deviceRegistrationDtoInternal.SettingsViewUrl),
				DeviceStatusUrl = new System.Uri(deviceRegistrationDtoInternal.DeviceStatusUrl),
				LastUpdateTime = deviceRegistrationDtoInternal.LastUpdateTime,
				IconUri = new System.Uri($"{webAddress}/v3/deviceRegistration/{deviceRegistrationDtoInternal.Uid}/icon"),
			};
		}
	}
}
