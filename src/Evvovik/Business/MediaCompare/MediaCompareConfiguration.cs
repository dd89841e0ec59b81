/*
 * Serializable settings that hold two item-count limits for media comparison, with their defaults
 * set in the constructor.
 */
using System;

namespace Evvovik.Business.MediaCompare
{
    [Serializable]
    public class MediaCompareConfiguration : VelnoLin.Business.Model.Contracts.Configuration.IVersionableConfiguration
    {
        public MediaCompareConfiguration()
        {
            MaxNonVolumeItemsCount = 4;
            MaxVolumeItemsCount = 2;
        }

        public int MaxNonVolumeItemsCount { get; set; }

        public int MaxVolumeItemsCount { get; set; }


        /// <summary>
        /// Returns the class name, so renaming the class changes this identifier.
        /// </summary>
        public string TypeIdentifier => nameof(MediaCompareConfiguration);
    }
}
