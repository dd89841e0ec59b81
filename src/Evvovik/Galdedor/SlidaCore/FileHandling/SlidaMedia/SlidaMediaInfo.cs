/*
 * Immutable description of a media entry: its folder, its name and what existed at that path when
 * it was checked.
 */
using System;
using System.IO;

namespace Evvovik.Galdedor.SlidaCore.FileHandling.SlidaMedia
{
    public class SlidaMediaInfo
    {
        public SlidaMediaInfo(string pathToMedia, string mediaName, MediaExistenceInfo mediaExistenceInfo)
        {
            PathToMedia = pathToMedia;
            MediaName = mediaName;
            MediaExistenceInfo = mediaExistenceInfo;
        }

        public String PathToMedia { get; }

        public String MediaName { get; }

        /// <summary>
        /// Combined on each access from the folder and the name.
        /// </summary>
        public String MediaFullPathAndName => Path.Combine(PathToMedia, MediaName);

        public MediaExistenceInfo MediaExistenceInfo { get; }
    }
}
