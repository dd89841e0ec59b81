/*
 * Immutable request naming a Windows service to uninstall, together with a timeout, both set by
 * the constructor. Its log text comes from the IUninstallWindowsService extension overload.
 */
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    using VelnoLin.Business.Provisioning.Contracts;

    public class UninstallWindowsServiceRequest : IActionRequest, IUninstallWindowsService
    {
        public UninstallWindowsServiceRequest(string serviceName, int serviceUninstallTimeOutInSec)
        {
            ServiceName = serviceName;
            // The timeout is stored without a range check, so zero or negative values pass through
            // unchanged.
            ServiceUninstallTimeOutInSec = serviceUninstallTimeOutInSec;
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IUninstallWindowsService)this);
        }

        public string ServiceName { get; }

        public int ServiceUninstallTimeOutInSec { get; }
    }
}
