/*
 * Decides whether reaching a media share needs impersonated access, which is the case only when
 * its UNC path is not on the local host.
 */
namespace VelnoLin.Business.Provisioning.Extensions;

using Infrastructure.Core.Assertions;

using Model;

[JetBrains.Annotations.PublicAPI]
public static class MediaShareExtensions
{
    public static bool IsImpersonatedAccessRequired(this MediaShare mediaShare)
    {
        Assertion.NotNull(mediaShare, nameof(mediaShare));

        return !mediaShare.UncPath.IsOnLocalHost;
    }
}
