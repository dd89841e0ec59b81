/*
 * Carries the name of a Windows service to restart and a wait period, both fixed at construction,
 * for a restart action step; Assert checks them before use.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class RestartWindowsServiceRequest : IActionRequest, IRequest, IRestartWindowsService
    {
        public RestartWindowsServiceRequest(string serviceName, int waitPeriod)
        {
            ServiceName = serviceName;
            WaitPeriod = waitPeriod;
        }

        public string ToLogMessageInternal()
        {
            return string.Format("ServiceName: {0}, WaitPeriod: {1}", ServiceName, WaitPeriod);
        }

        public string ServiceName { get; private set; }
        public int WaitPeriod { get; private set; }
    }

    public static class RestartWindowsServiceRequestExtensions
    {
        public static void Assert(this RestartWindowsServiceRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.ServiceName, () => request.ServiceName);
            // A WaitPeriod of zero is allowed and only negative values fail; the service name must
            // contain non-whitespace characters.
            Assertion.IsTrue(request.WaitPeriod >= 0);
        }
    }
}
