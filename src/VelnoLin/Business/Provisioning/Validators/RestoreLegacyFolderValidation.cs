/*
 * Extension method that checks a legacy-folder restore request: the request must be non-null and
 * its destination directory must hold non-whitespace text.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class RestoreLegacyFolderValidation
    {
        public static void Assert(this IRestoreLegacyFolder request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DestinationDirectory, () => request.DestinationDirectory);
        }
    }
}
