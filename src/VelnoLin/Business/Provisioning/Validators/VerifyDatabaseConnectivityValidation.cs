using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class VerifyDatabaseConnectivityValidation
    {
        /// <summary>
        /// Validates a VerifyDatabaseConnectivity request and ensures all required properties are present.
        /// </summary>
        /// <param name="request"></param>
        public static void Assert(this IVerifyDatabaseConnectivity request)
        {
            Assertion.NotNull(request, () => request);
            // An empty or whitespace-only DatabaseDescription is rejected as well as a null one.
            Assertion.NotNullOrWhiteSpace(request.DatabaseDescription, () => request.DatabaseDescription);
        }
    }
}
