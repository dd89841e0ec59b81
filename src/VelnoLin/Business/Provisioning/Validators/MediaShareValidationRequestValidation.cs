/*
 * Checks a media share request by first checking the request itself, then passing its MediaShare
 * and SecureMediaShare to their own Assert extensions.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class MediaShareValidationRequestValidation
    {
        public static void Assert(this IMediaShareValidation request)
        {
            // Runs first because the next two lines read members of request.
            Assertion.NotNull(request, () => request);
            request.MediaShare.Assert();
            request.SecureMediaShare.Assert();
        }
    }
}
