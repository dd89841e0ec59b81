/*
 * Carries the database descriptor, station name and master-station flag for unregistering a legacy
 * station, all fixed at construction; Assert requires a descriptor and a non-blank name.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.UnProvisioningSteps
{
    public class UnregisterLegacyStationRequest : IActionRequest, IRequest, IUnregisterLegacyStation
    {
        public UnregisterLegacyStationRequest(DatabaseDescriptor databaseDescriptor, string stationName, bool isMasterStation)
        {
            DatabaseDescriptor = databaseDescriptor;
            StationName = stationName;
            IsMasterStation = isMasterStation;
        }

        public string ToLogMessageInternal()
        {
            // Only the station name is logged; the descriptor and IsMasterStation are left out.
            return string.Format("Station name: '{0}'.", StationName);
        }

        public DatabaseDescriptor DatabaseDescriptor { get; private set; }
        public string StationName { get; private set; }
        public bool IsMasterStation { get; private set; }
    }

    public static class UnregisterLegacyStationRequestExtensions
    {
        /// <summary>
        /// IsMasterStation is a bool, so either value passes; the checks stop at the first failure.
        /// </summary>
        public static void Assert(this UnregisterLegacyStationRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.DatabaseDescriptor, () => request.DatabaseDescriptor);
            Assertion.NotNullOrWhiteSpace(request.StationName, () => request.StationName);
        }
    }
}
