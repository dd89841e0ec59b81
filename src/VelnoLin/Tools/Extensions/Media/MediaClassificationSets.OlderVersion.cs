/*
 * Builds fresh lists of media classifications for the intraoral X-ray and photo groups, optionally
 * extended with extra entries supplied by the caller.
 */
namespace VelnoLin.Tools.Extensions.Media
{
    using System.Collections.Generic;

    public static class MediaClassificationSets
    {
        /// <summary>
        /// Each call returns a new list that the caller may modify. Extra entries are appended
        /// after the three base values, and duplicates are not removed.
        /// </summary>
        public static List<MediaClassification> GetIntraoralXRaySet(List<MediaClassification> additionalClassifications = null)
        {
            var set = new List<MediaClassification> { MediaClassification.IntraoralXRay, MediaClassification.IntraoralXRayBitewing, MediaClassification.IntraoralXRayEndoSequence };
            if (additionalClassifications != null)
            {
                set.AddRange(additionalClassifications);
            }

            return set;
        }

        /// <summary>
        /// Follows the same pattern with five photo classifications. Passing null yields only the
        /// base five.
        /// </summary>
        public static List<MediaClassification> GetPhotoSet(List<MediaClassification> additionalClassifications = null)
        {
            var set = new List<MediaClassification>
            {
                MediaClassification.Photo,
                MediaClassification.IntraoralPhoto,
                MediaClassification.IntraoralPhotoStatus,
                MediaClassification.ExtraoralPhoto,
                MediaClassification.ExtraoralPhotoStatus
            };

            if (additionalClassifications != null)
            {
                set.AddRange(additionalClassifications);
            }

            return set;
        }
    }
}
