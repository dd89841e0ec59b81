using System.Configuration;
using System.Linq;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.Configuration
{
    /// <summary>
    /// Provides configuration values for browser exit notification in client dialog and browser closing logic.
    /// </summary>
    internal static class BrowserExitNotificationConfiguration
    {
        /// <summary>Returns the timeout in milliseconds for the client to inform sidexis about his browsers exit. This is important for properly cleaning up SSO sessions for clients.</summary>
        /// <returns>A positive value for the notification timeout, default value is 3000, which is also returned if an error occured while reading config.</returns>
        internal static int GetTimeout()
        {
            try
            {
                var configSection = ConfigurationManager.GetSection("BrowserExitNotificationConfiguration") as System.Collections.Specialized.NameValueCollection;
                // SingleOrDefault throws when a key appears twice; the catch below then returns
                // the default.
                var keyName = configSection?.AllKeys.SingleOrDefault(key => key == "TimeoutInMilliseconds");
                int value;
                // Zero, negative, non-numeric or out-of-range values are rejected; for example "0"
                // or "-5" both give 3000.
                if (keyName != null && int.TryParse(configSection[keyName], out value) && value > 0)
                {
                    return value;
                }
            }
            catch
            {
                // Something went wrong, default is returned below.
            }

            // The default also covers a missing section, a missing key, or an exception while
            // reading.
            return 3000;
        }
    }
}
