namespace Evvovik.Api.AppServices.CommonTypes
{
    /// <summary>
    /// The lower-case member names are part of the registration contract, so renaming them changes
    /// the values peers see. Their order sets the numeric values, with available as the default
    /// zero.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// The device is available and ready for use
        /// </summary>
        available,
        /// <summary>
        /// An unspecified error occurred
        /// </summary>
        error,
        /// <summary>
        /// A live operation is in progress, e.g. the machine is currently taking an image
        /// </summary>
        inProgress,
        /// <summary>
        /// A correction operation or something related to device adjustment is in progress, e.g. a sensor device is initializing
        /// </summary>
        rescue,
        /// <summary>
        /// The device is kind of connected, but not available because of unknown reason.
        /// An example can be the USB sensor device that is connected, but not accessible for SIDEXIS machines because it is claimed by SIDEXIS NODE.
        /// This state might be obsolete in the future if SIDEXIS interprets some device states and presents them in the UI to the user
        /// </summary>
        unavailable
    }
}
