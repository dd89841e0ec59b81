/*
 * Validates a media folder and name, records whether the combined path is a file or a directory,
 * and deletes the media according to that record.
 */
using System;
using System.IO;

namespace Evvovik.Galdedor.SlidaCore.FileHandling.SlidaMedia
{
    public static class SlidaMediaProvider
    {
        /// <summary>
        /// The checks run in order: path present, folder exists, then name present. Each failure
        /// raises ArgumentException. The existence kind is sampled once, when the info is built.
        /// </summary>
        public static SlidaMediaInfo ValidateInputMedia(String mediaPath, String mediaName)
        {
            if (String.IsNullOrEmpty(mediaPath))
            {
                throw new ArgumentException("Please provide a valid path to slida media.");
            }
            
            if(!Directory.Exists(mediaPath))
            {
                throw new ArgumentException(String.Format("The provided slida media path does not exist. Media path='{0}'.", mediaPath));
            }

            if (String.IsNullOrEmpty(mediaName))
            {
                throw new ArgumentException("Please provide a valid slida media name.");
            }

            return new SlidaMediaInfo(mediaPath, mediaName, GetMediaExistenceInfo(Path.Combine(mediaPath, mediaName)));
        }

        /// <summary>
        /// A file is checked before a directory, so a path that is a file is never reported as a
        /// directory.
        /// </summary>
        public static MediaExistenceInfo GetMediaExistenceInfo(String fullPathToMedia)
        {
            return File.Exists(fullPathToMedia)
                ? MediaExistenceInfo.MediaIsFile
                : Directory.Exists(fullPathToMedia) ? MediaExistenceInfo.MediaIsDirectory : MediaExistenceInfo.MediaDoesNotExist;
        }

        /// <summary>
        /// Acts on the recorded kind without checking again. If the media changed after validation,
        /// File.Delete or Directory.Delete decides what happens.
        /// </summary>
        public static void DeleteSourceMedia(SlidaMediaInfo mediaInfo)
        {
            switch (mediaInfo.MediaExistenceInfo)
            {
                case MediaExistenceInfo.MediaDoesNotExist:
                    return;
                case MediaExistenceInfo.MediaIsFile:
                    File.Delete(mediaInfo.MediaFullPathAndName);
                    return;
                case MediaExistenceInfo.MediaIsDirectory:
                    // The recursive flag removes the directory together with everything inside it.
                    Directory.Delete(mediaInfo.MediaFullPathAndName, true);
                    return;
                default:
                    // Reached only by values outside the three defined members.
                    throw new ArgumentOutOfRangeException("mediaInfo", mediaInfo, null);
            }
        }
    }
}
