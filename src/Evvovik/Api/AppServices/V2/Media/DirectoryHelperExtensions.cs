/*
 * Builds a path to a fixed folder directly below a media share's UNC path, without creating
 * anything on disk.
 */
using System.IO;

namespace Evvovik.Api.AppServices.V2.Media
{
    using VelnoLin.Tools;

    internal static class DirectoryHelperExtensions
    {
        public static string GetAcquisitionTempDirectory(this IMediaShare mediaShare)
        {
            return Path.Combine(mediaShare.UncPath, "AcquisitionDataInProgressV2");
        }
    }
}
