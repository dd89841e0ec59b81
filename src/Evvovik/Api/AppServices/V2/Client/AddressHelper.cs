/*
 * Builds full request URLs by joining one fixed service base address with a relative path.
 */
namespace Evvovik.Api.AppServices.V2.Client
{
    public class AddressHelper
    {
        private const string BaseAddressUrlTemplate = "{0}/{1}";
        private readonly string _serviceBaseAddress;

        public AddressHelper(string serviceBaseAddress)
        {
            _serviceBaseAddress = serviceBaseAddress;
        }
        
        internal string GetCompleteUrl(string relativeAddress)
        {
            // No slashes are trimmed or added beyond the one in the template, so "h/api" and
            // "v2/x" give "h/api/v2/x".
            return string.Format(BaseAddressUrlTemplate, _serviceBaseAddress, relativeAddress);
        }
    }
}
