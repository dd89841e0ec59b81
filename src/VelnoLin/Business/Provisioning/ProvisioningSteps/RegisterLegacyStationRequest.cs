/*
 * Holds the database descriptor, station name and data paths used to register a legacy station,
 * and validates them through the Assert extension. The master data path is optional: Assert does
 * not check it, and the log text prints the word null for it when blank.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class RegisterLegacyStationRequest : IActionRequest, IRequest, IRegisterLegacyStation
    {
        public RegisterLegacyStationRequest(
            DatabaseDescriptor databaseDescriptor,
            string stationName,
            string dataPath,
            string masterDataPath)
        {
            DatabaseDescriptor = databaseDescriptor;
            StationName = stationName;
            DataPath = dataPath;
            MasterDataPath = masterDataPath;
        }

        public string ToLogMessageInternal()
        {
            // A null, empty or whitespace master data path prints as null. For example, "  " gives
            // Master data path: 'null'.
            return $"Station name: '{this.StationName}'. " +
                   $"Data path: '{this.DataPath}'. Master data path: '{(string.IsNullOrWhiteSpace(this.MasterDataPath) ? "null" : this.MasterDataPath)}'.";
        }

        public DatabaseDescriptor DatabaseDescriptor { get; private set; }

        public string StationName { get; private set; }

        public string DataPath { get; private set; }

        public string MasterDataPath { get; private set; }
    }

    public static class RegisterLegacyStationRequestExtensions
    {
        public static void Assert(this RegisterLegacyStationRequest request)
        {
            Assertion.NotNull(request, () => request);
            // The descriptor is only tested for null here; it is not passed to
            // DatabaseDescriptorExtensions.Assert.
            Assertion.NotNull(request.DatabaseDescriptor, () => request.DatabaseDescriptor);
            Assertion.NotNullOrWhiteSpace(request.StationName, () => request.StationName);
            // The data path is checked for blankness only, not for existence.
            Assertion.NotNullOrWhiteSpace(request.DataPath, () => request.DataPath);
        }
    }
}
