/*
 * A settable key and value string pair, with no checks on either.
 */
namespace Evvovik.Api.AppServices.V5.Types.Device
{
    public class UserDefinedInformation
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
