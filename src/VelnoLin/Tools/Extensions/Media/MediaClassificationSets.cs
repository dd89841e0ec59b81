using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Sets for Media classification to use for parsing purposes.
    /// </summary>
    public static class MediaClassificationSets
    {
        /// <summary>
        /// Set of intra oral x-ray media classifications.
        /// </summary>
        /// <param name="additionalClassifications"> Additional media classification that shall be returned in the set. </param>
        /// <returns> The resulting set of intra oral x-ray media elements. </returns>
        public static List<MediaClassification> GetIntraoralXRaySet(List<MediaClassification> additionalClassifications = null)
        {
            // Each call builds a new list, so callers may change the result without affecting
            // other callers.
            var set = new List<MediaClassification>()
            {
                MediaClassification.IntraoralXRay,
                MediaClassification.IntraoralXRayBitewing,
                MediaClassification.IntraoralXRayEndoSequence,
            };

            // With null, only the three presets are returned. Extra entries are appended after the
            // presets and are not checked for duplicates.
            if (additionalClassifications != null)
                set.AddRange(additionalClassifications);

            return set;
        }

        /// <summary>
        /// Set of photo media classifications.
        /// </summary>
        /// <param name="additionalClassifications"> Additional media classification that shall be returned in the set. </param>
        /// <returns> The resulting set of photo media elements. </returns>
        public static List<MediaClassification> GetPhotoSet(List<MediaClassification> additionalClassifications = null)
        {
            var set = new List<MediaClassification>()
            {
                MediaClassification.Photo,
                MediaClassification.IntraoralPhoto,
                MediaClassification.IntraoralPhotoStatus,
                MediaClassification.ExtraoralPhoto,
                MediaClassification.ExtraoralPhotoStatus
            };

            // With null, only the five presets are returned. Extra entries are appended after the
            // presets and are not checked for duplicates.
            if (additionalClassifications != null)
                set.AddRange(additionalClassifications);

            return set;
        }
    }
}
