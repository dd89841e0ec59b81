/*
 * Checks uninstall response data in order: the object must be non-null before the shared
 * transition response checks run, and then DataServicesRootUrl must contain non-whitespace text.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public static class RetrieveClientUninstallPrerequisitesResponseDataExtension
    {
        public static void Assert(this RetrieveClientUninstallPrerequisitesResponseData responseData)
        {
            Assertion.NotNull(responseData, () => responseData);
            TransitionResponseDataExtensions.Assert(responseData);
            Assertion.NotNullOrWhiteSpace(responseData.DataServicesRootUrl, () => responseData.DataServicesRootUrl);
        }
    }
}
