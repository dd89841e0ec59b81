/*
 * Asserts that a media share request item and its share are non-null and that the required free
 * disk space is strictly positive, so zero fails.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public static class MediaShareValidationRequestItemExtensions
    {
        public static void Assert(this MediaShareValidationRequestItem item)
        {
            Assertion.NotNull(item, () => item);
            Assertion.NotNull(item.MediaShare, () => item.MediaShare);
            Assertion.IsTrue(item.RequiredFreeDiskSpace > 0, "Required free disk space must be greater than zero. '{0}'", item.RequiredFreeDiskSpace);
        }
    }
}
