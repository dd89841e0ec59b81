using System;

namespace VelnoLin.Business.Provisioning.Services
{
    /// <summary>
    /// Builds base provisioning service URIs for a given server and port.
    /// </summary>
    public abstract class ProvisioningServiceUriBuilder
    {
        private const string ProvisioningServiceBaseUriFormat = "https://{0}:{1}/vendor/gbe/imaging/817bb19c-95cb-40f3-9501-b7baa1d35cc5";

        /// <summary>
        /// Builds the base URI for the provisioning service using the specified server name and port.
        /// </summary>
        /// <param name="serverName">The fully qualified server name (e.g. hostname or IP address).</param>
        /// <param name="port">The port number the provisioning service listens on.</param>
        /// <returns>The fully constructed base service URI.</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when <paramref name="serverName"/> is null, empty, or consists only of whitespace.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when <paramref name="port"/> is less than or equal to zero.
        /// </exception>
        public static string BuildBaseUri(string serverName, int port)
        {
            // Whitespace-only names are rejected too, since they would yield a URI with an empty
            // host.
            if (string.IsNullOrWhiteSpace(serverName))
                throw new ArgumentException("serverName");

            // Only the lower bound is checked; ports above 65535 pass here and give a URI that Uri
            // parsing would reject.
            if (port <= 0)
                throw new ArgumentOutOfRangeException("port");

            return string.Format(ProvisioningServiceBaseUriFormat, serverName, port);
        }
    }
}
