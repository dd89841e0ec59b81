/*
 * Carries the settings for installing a Windows service: name, executable, account credentials,
 * root URL and SQL Server target. The values are set once in the constructor. The display name is
 * a constant, and a log text is built that leaves out the password.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class WindowsServiceRequest : IActionRequest
    {
        /// <summary>
        /// The two SQL Server values are stored as given. The matching Assert extension does not
        /// check them, so they may be null or empty.
        /// </summary>
        public WindowsServiceRequest(string serviceName, string executable, string user, string password, string rootUrl, string sqlServer, string sqlServerInstanceName)
        {
            ServiceName = serviceName;
            Executable = executable;
            User = user;
            Password = password;
            RootUrl = rootUrl;
            SqlServer = sqlServer;
            SqlServerInstanceName = sqlServerInstanceName;
        }

        public string ServiceName { get; private set; }

        public string Executable { get; private set; }

        public string User { get; private set; }

        public string Password { get; private set; }

        public string RootUrl { get; private set; }

        public string SqlServer { get; private set; }

        public string SqlServerInstanceName { get; private set; }

        /// <summary>
        /// The same fixed text is returned for every request, whatever the service name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "Sidexis Service";
            }
        }

        public string ToLogMessageInternal()
        {
            // Password is left out, so credentials do not reach the log. User and SQL Server
            // values appear verbatim.
            return string.Format("Service name: '{0}'. Executable: '{1}'. User: '{2}'. Root URL: '{3}'. SqlServer: '{4}'. SqlServerInstanceName: '{5}'",
                ServiceName, Executable, User, RootUrl, SqlServer, SqlServerInstanceName);
        }
    }
}
