/*
 * Adds an Assert extension method for IUnregisterLegacyStation requests that runs checks on the
 * request, then its DatabaseDescriptor, then its StationName.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class UnregisterLegacyStationValidation
    {
        /// <summary>
        /// Validates a Unregister legacy station request with required inputs.
        /// </summary>
        /// <param name="request"></param>
        public static void Assert(this IUnregisterLegacyStation request)
        {
            // The request itself is asserted first, so its members are read only after that check.
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.DatabaseDescriptor, () => request.DatabaseDescriptor);
            // StationName goes through the null-or-whitespace assertion, while DatabaseDescriptor
            // only goes through the null assertion.
            Assertion.NotNullOrWhiteSpace(request.StationName, () => request.StationName);
        }
    }
}
