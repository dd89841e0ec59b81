/*
 * Reads a positive timeout in milliseconds from the TimeoutInMilliseconds key of the
 * BrowserExitNotificationConfiguration app config section. It falls back to 3000 when the section
 * or key is absent, the value does not parse, the value is not above zero, or reading throws.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;

namespace Evvovik.Api.AppServices.CommonClientModule.Configuration
{
    internal static class BrowserExitNotificationConfiguration
    {
        private const int DEFAULT_TIMEOUT = 3000;

        internal static int GetTimeout()
        {
            try
            {
                var nameValueCollection = ConfigurationManager.GetSection("BrowserExitNotificationConfiguration") as NameValueCollection;
                var timeoutKey = nameValueCollection?.AllKeys.SingleOrDefault(key => key == "TimeoutInMilliseconds");
                // A configured value such as "0" or "-5" fails the timeout > 0 test and yields
                // 3000.
                if (timeoutKey != null && int.TryParse(nameValueCollection[timeoutKey], out var timeout) && timeout > 0)
                {
                    return timeout;
                }
            }
            catch
            {
                // ignored
            }
            return DEFAULT_TIMEOUT;
        }
    }
}
