using System;
using Evvovik.Api.AppServices.V3.Types.Device;

namespace Evvovik.Api.AppServices.V3.Device.Backend
{
    /// <summary>
    /// Class for internal representation of a <see cref="IDeviceServiceForDevice.Registration">DeviceRegistrationDto</see>.
    /// </summary>
    public class DeviceRegistrationDtoInternal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRegistrationDtoInternal"/> class.
        /// </summary>
        public DeviceRegistrationDtoInternal()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRegistrationDtoInternal"/> class.
        /// </summary>
        /// <param name="uid">Unique identifier of the device, e.g. GUID$Hostname for Fenterix network devices.</param>
        /// <param name="displayName">Display name of the device, e.g. "Fenterix Network Device (MyClient-Machine)" or "DentiDent EO1" for Fenterix network devices.</param>
        /// <param name="deviceImage">An image of the device (e.g. its full HW device or a screenshot)</param>
        /// <param name="currentDeviceState">Current state (for details see comments of <see cref="DeviceState"/>)</param>
        /// <param name="exclusivelyBoundMachineName">Is non <see cref="string.Empty"/> if <see paramref="currentDeviceState"/> is <see cref="DeviceState.ExclusivelyBound"/></param>
        /// <param name="acceptedTakeTypes">All <see cref="Type"/>s the device accepts.</param>
        /// <param name="acquisitionViewUrl">URL to the device's acquisition view.</param>
        /// <param name="useWholeSpaceForAcquisitionView"><see langword="true"/> to use the whole acquisition control area for the acquisition view, <see langword="false"/> to use only the upper part, whereas the lower part stays reserved for the tile overview.</param>
        /// <param name="settingsViewUrl">URL to the device's settings view.</param>
        /// <param name="deviceStatusUrl">URL to the device status view.</param>
        public DeviceRegistrationDtoInternal(string uid, string displayName, byte[] deviceImage, DeviceState currentDeviceState, string exclusivelyBoundMachineName, string[] acceptedTakeTypes, string acquisitionViewUrl, bool useWholeSpaceForAcquisitionView, string settingsViewUrl, string deviceStatusUrl)
        {
            // No argument is checked here, so null strings or arrays are stored as given; callers
            // must ensure DeviceImage is non-null before RegisterOrUpdate reads its Length.
            Uid = uid;
            DisplayName = displayName;
            CurrentDeviceState = currentDeviceState;
            DeviceImage = deviceImage;
            // Nothing here enforces that this is non-empty only when the state is
            // ExclusivelyBound; the pairing depends on the caller.
            ExclusivelyBoundMachineName = exclusivelyBoundMachineName;
            // The array reference is kept, not copied, so later changes to the caller's array show
            // through this instance.
            AcceptedTakeTypes = acceptedTakeTypes;
            AcquisitionViewUrl = acquisitionViewUrl;
            UseWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            SettingsViewUrl = settingsViewUrl;
            DeviceStatusUrl = deviceStatusUrl;
            // Local time rather than UTC, so values shift across daylight saving changes; the
            // parameterless constructor leaves this at DateTime.MinValue, so objects built that
            // way carry no meaningful update time.
            LastUpdateTime = DateTime.Now;
        }

        /// <summary>Gets the device unique identifier.</summary>
        public string Uid { get; set; }

        /// <summary>Gets the device's name for UI purposes.</summary>
        public string DisplayName { get; set; }

        /// <summary>Gets the current state (for details see comments of <see cref="DeviceState"/>).</summary>
        public DeviceState CurrentDeviceState { get; set; }

        /// <summary>Gets an image of the device (e.g. its full HW device or a screenshot of it)</summary>
        public byte[] DeviceImage { get; set; }

        /// <summary>
        /// Gets non <see cref="string.Empty"/> exclusively bound machine name if <see cref="CurrentDeviceState "/> is <see cref="DeviceState.ExclusivelyBound"/>.
        /// Otherwise <see cref="string.Empty"/>.
        /// </summary>
        public string ExclusivelyBoundMachineName { get; set; }

        /// <summary>Gets the accepted take types.</summary>
        public string[] AcceptedTakeTypes { get; set; }

        /// <summary>Gets the URL to the device's acquisition view.</summary>
        public string AcquisitionViewUrl { get; set; }

        /// <summary>Gets a value specifying whether a device uses the whole space or only its upper part for the acquisition view.</summary>
        public bool UseWholeSpaceForAcquisitionView { get; set; }

        /// <summary>Gets the URL to the device's settings view.</summary>
        public string SettingsViewUrl { get; set; }

        /// <summary>Gets the URL to the device status view.</summary>
        public string DeviceStatusUrl { get; set; }

        /// <summary>
        /// Gets a value specifying the last DateTime the owning <see cref="DeviceRegistrationDtoInternal"/>
        /// has been updated with updated information from the device.
        /// </summary>
        /// <remarks>
        /// Not all DeviceRegistrationDtoInternal properties can be updated from the device's side after registration, since they wouldn't poll this again on the Server.
        /// Updated properties include <see cref="CurrentDeviceState"/>.
        /// </remarks>
        public DateTime LastUpdateTime { get; set; }
    }
}
