/*
 * Turns a device model into the read-only settings object the API uses, and returns null when the
 * model itself is null.
 */
using VelnoLin.Business.DeviceManagement.Contracts;

namespace Evvovik.Api.AppServices.CommonTypes
{
    public static class Converters
    {
        /// <summary>
        /// The ! operators only silence nullability warnings; a null URL or image still reaches the
        /// constructor as given.
        /// </summary>
        public static NetworkDeviceSettings? ExtractSettingsInformation(this IDeviceModelWithSettings deviceModel) => 
            deviceModel is null 
                ? null 
                : new NetworkDeviceSettings(deviceModel.Name, deviceModel.SettingsViewUrl!, deviceModel.PreviewImage!);

    }
}
