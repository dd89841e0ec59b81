/*
 * Reads RemoteDebuggingPort from the CefConfiguration config section and returns it only when it
 * parses as an integer from 1 to 65535. A missing section or key, any other value, or an exception
 * gives 0.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Api.AppServices.CommonClientModule.Configuration
{
    internal static class CefConfiguration
    {
        internal static int GetRemoteDebuggingPort()
        {
            try
            {
                var portString = (ConfigurationManager.GetSection("CefConfiguration") as NameValueCollection)?.Get("RemoteDebuggingPort");
                if (portString != null && int.TryParse(portString, out var port) && port > 0 && port <= 65535)
                {
                    return port;
                }
            }
            catch
            {
                // ignored
            }
            // For example, "70000", "abc" and an absent key all end here.
            return 0;
        }
    }
}
