/*
 * Validates a DatabaseServerValidationRequest: the request must exist, its master descriptor must
 * pass its own Assert, and UserAccountList must be non-null, though an empty list passes.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public static class DatabaseServerValidationRequestExtensions
    {
        public static void Assert(this DatabaseServerValidationRequest request)
        {
            Assertion.NotNull(request, () => request);
            request.MasterDatabaseDescriptor.Assert();
            Assertion.NotNull(request.UserAccountList, () => request.UserAccountList);
        }
    }
}
