/*
 * Immutable request for reinstalling a Windows service. The constructor captures the service and
 * display names, the executable, and the account and password the service runs under. It also
 * takes a root URL, a SQL Server host and instance name, an uninstall timeout in seconds and an
 * optional restart descriptor. Read-only properties return every value unchanged through
 * IReInstallWindowsService, and ToLogMessageInternal hands that interface view to the shared
 * formatter.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class WindowsServiceRequest : IActionRequest, IReInstallWindowsService
    {
        private readonly string serviceName;
        private readonly string executable;
        private readonly string user;
        private readonly string password;
        private readonly string rootUrl;
        private readonly string sqlServer;
        private readonly string sqlServerInstanceName;
        private readonly string displayName;
        /// <summary>
        /// The timeout is held as whole seconds in an int; nothing in this class checks that it is
        /// positive.
        /// </summary>
        private readonly int serviceUninstallTimeOutInSec;
        private readonly ServiceRestartDescriptor serviceRestartDescriptor;

        /// <summary>
        /// serviceRestartDescriptor defaults to null when omitted, so ServiceRestartDescriptor
        /// returns null unless the caller supplies one, and consumers must handle that case.
        /// </summary>
        public WindowsServiceRequest(string serviceName, string executable, string user, string password, string rootUrl, string sqlServer, string sqlServerInstanceName, string displayName, int serviceUninstallTimeOutInSec, ServiceRestartDescriptor serviceRestartDescriptor = null)
        {
            this.serviceName = serviceName;
            this.executable = executable;
            this.user = user;
            this.password = password;
            this.rootUrl = rootUrl;
            this.sqlServer = sqlServer;
            this.sqlServerInstanceName = sqlServerInstanceName;
            this.displayName = displayName;
            this.serviceUninstallTimeOutInSec = serviceUninstallTimeOutInSec;
            this.serviceRestartDescriptor = serviceRestartDescriptor;
        }


        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IReInstallWindowsService)this);
        }

        public string ServiceName
        {
            get { return serviceName; }
        }

        public string Executable
        {
            get { return executable; }
        }

        public string User
        {
            get { return user; }
        }

        public string Password
        {
            get { return password; }
        }

        public string RootUrl
        {
            get { return rootUrl; }
        }


        /// <summary>
        /// The SQL Server host and its instance name are kept as separate strings; this class never
        /// joins them into one server address.
        /// </summary>
        public string SqlServer
        {
            get { return sqlServer; }
        }

        public string SqlServerInstanceName
        {
            get { return sqlServerInstanceName; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public int ServiceUninstallTimeOutInSec
        {
            get { return serviceUninstallTimeOutInSec; }
        }

        public ServiceRestartDescriptor ServiceRestartDescriptor
        {
            get { return serviceRestartDescriptor; }
        }
    }
}
