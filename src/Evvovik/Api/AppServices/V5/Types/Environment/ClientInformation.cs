/*
 * Carries a client's identifier, version and host name as three settable strings.
 */
namespace Evvovik.Api.AppServices.V5.Types.Environment
{
    public class ClientInformation
    {
        public string Id { get; set; }

        public string Version { get; set; }

        public string HostName { get; set; }
    }
}
