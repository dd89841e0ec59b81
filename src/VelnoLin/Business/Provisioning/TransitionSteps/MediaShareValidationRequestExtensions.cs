/*
 * Validates a media share request by checking the request itself, then running the shared
 * TransitionRequestExtensions checks, and finally requiring a media share whose
 * RequiredFreeDiskSpace is above zero, so a value of 0 fails.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public static class MediaShareValidationRequestExtensions
    {
        public static void Assert(this MediaShareValidationRequest request)
        {
            Assertion.NotNull(request, () => request);
            TransitionRequestExtensions.Assert(request);
            Assertion.NotNull(request.MediaShare, () => request.MediaShare);
            Assertion.IsTrue(request.MediaShare.RequiredFreeDiskSpace > 0, "Required free dispace must be greater than zero. '{0}'", request.MediaShare.RequiredFreeDiskSpace);
        }
    }
}
