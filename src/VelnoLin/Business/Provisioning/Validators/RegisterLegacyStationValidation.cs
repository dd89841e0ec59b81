/*
 * Extension method that checks a legacy-station registration request: the request and its database
 * descriptor must be non-null, and the station name and data path must hold non-whitespace text.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class RegisterLegacyStationValidation
    {
        public static void Assert(this IRegisterLegacyStation request)
        {
            // The request is checked first because every later check reads one of its members.
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.DatabaseDescriptor, () => request.DatabaseDescriptor);
            Assertion.NotNullOrWhiteSpace(request.StationName, () => request.StationName);
            Assertion.NotNullOrWhiteSpace(request.DataPath, () => request.DataPath);
        }
    }
}
