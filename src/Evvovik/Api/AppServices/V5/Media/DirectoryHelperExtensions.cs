/*
 * Extends a media share with one helper that joins a fixed folder name onto the share's UNC path
 * using Path.Combine.
 */
using System.IO;

namespace Evvovik.Api.AppServices.V5.Media {
    internal static class DirectoryHelperExtensions
    {
        #region Public methods

        public static string GetAcquisitionTempDirectory(this VelnoLin.Tools.IMediaShare mediaShare)
        {
            return Path.Combine(mediaShare.UncPath, "AcquisitionDataInProgressV5");
        }
        #endregion
    }
}
