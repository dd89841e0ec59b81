using System.IO;

namespace Evvovik.Api.AppServices.V3.Media
{
    using VelnoLin.Tools;

    internal static class DirectoryHelperExtensions
    {
        public static string GetAcquisitionTempDirectory(this IMediaShare mediaShare)
        {
            // Like V2 and V5, V3 keeps its acquisitions in progress in a fixed subfolder of the media share.
            return Path.Combine(mediaShare.UncPath, "AcquisitionDataInProgressV3");
        }
    }
}
