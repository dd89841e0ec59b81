namespace VelnoLin.Api.DeviceService.V2.Client
{
    /// <summary>
    /// Helper class to handle URL combination.
    /// </summary>
    public class AddressHelper
    {
        /// <summary>
        /// Storage form relative web service base address.
        /// </summary>
        private readonly string _serviceBaseAddress;

        /// <summary>
        /// Takes the web service base address, e.g. "http://server:port/api".
        /// </summary>
        public AddressHelper(string serviceBaseAddress)
        {
            _serviceBaseAddress = serviceBaseAddress;
        }

        /// <summary>
        /// The base address must not end with a slash, or the combined URL gets a double slash;
        /// relative addresses start without one.
        /// </summary>
        internal string GetCompleteUrl(string relativeAddress)
            => $"{_serviceBaseAddress}/{relativeAddress}";
    }
}
