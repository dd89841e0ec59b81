namespace Evvovik.Api.AppServices.CommonTypes
{
    /// <summary>
    /// One key/value pair of extra device details shown in the device manager.
    /// </summary>
    public class UserDefinedInformation
    {
        /// <summary>
        /// The Key property represents the Key-Name for displaying the key
        /// </summary>
        public string Key { get; set; } = null!;

        /// <summary>
        /// The value hold the actual value to display
        /// </summary>
        public string Value { get; set; } = null!;
    }
}
