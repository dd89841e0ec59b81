using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml.Serialization;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Extension methods for service state info
    /// </summary>
    public static class ServiceStateInfoExtensions
    {
        /// <summary>
        /// Returns a string based on the provided state info.
        /// </summary>
        /// <param name="stateInfo">State info.</param>
        /// <param name="errorMessage">The optional error message to include in the log string.</param>
        /// <returns>Log string containing details about the service state.</returns>
        public static String GetProbingLogString(this ServiceStateInfo stateInfo, String errorMessage)
        {
            StringBuilder infoText = new StringBuilder();
            // Any state not listed here yields an empty string, so callers get no log line for it.
            switch (stateInfo)
            {
                case ServiceStateInfo.NotExisting:
                    infoText.AppendLine("Probing: SIDEXIS service is not installed on this machine.");
                    break;
                case ServiceStateInfo.Started:
                    infoText.AppendLine("Probing: SIDEXIS service is installed on this machine.");
                    // Started is reported as a restart, so this text assumes the service had been
                    // running before probing.
                    infoText.AppendLine("Probing: SIDEXIS service has been restarted.");
                    break;
                case ServiceStateInfo.NotStarted:
                    infoText.AppendLine("Probing: SIDEXIS service is installed on this machine.");

                    // A null message omits the failure line entirely; an empty string still writes
                    // it, with nothing after the prefix.
                    if (errorMessage != null)
                    {
                        infoText.AppendLine("Probing: Unable to start the SIDEXIS service. " + errorMessage);
                    }

                    break;
            }

            // Each line ends with AppendLine's newline, so the result carries a trailing line
            // break.
            return infoText.ToString();
        }
    }
}
