using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// Extension class for the media descriptor models.
    /// </summary>
    public static class IMediaBaseDescriptorModelExtensions
    {
        /// <summary>
        /// Tests if the specified media descriptor is located in the intraoral X-Ray set of media classifications.
        /// </summary>
        /// <returns>True if the specified media descriptor is located in the intraoral X-Ray set of media classifications, otherwise false.</returns>
        public static bool IsIntraoral(this IMediaBaseDescriptorModel mediaDescriptor)
        {
            // The list passed in marks IntraoralXRayStatus for the set builder; what that argument
            // does inside the builder is not shown here, so keep it as is when changing the test.
            return MediaClassificationSets.GetIntraoralXRaySet(new List<MediaClassification> { MediaClassification.IntraoralXRayStatus }).Contains(mediaDescriptor.Classification);
        }

        /// <summary>
        /// Tests if the specified media descriptor is located in the photo set of media classifications.
        /// </summary>
        /// <returns>True if the specified media descriptor is located in the photo set of media classifications, otherwise false.</returns>
        public static bool IsPhoto(this IMediaBaseDescriptorModel mediaDescriptor)
        {
            // Membership is checked against the classification alone; a descriptor with an
            // unlisted classification yields false.
            return MediaClassificationSets.GetPhotoSet().Contains(mediaDescriptor.Classification);
        }
    }

    /// <summary>
    /// Immutable pairing of a culture with its short and verbose display names.
    /// </summary>
    public struct MediaDescriptorLocalization
    {
        private readonly System.Globalization.CultureInfo _culture;
        private readonly string _shortName;
        private readonly string _verboseName;

        public MediaDescriptorLocalization(System.Globalization.CultureInfo culture, string shortName, string verboseName)
        {
            // All three values are required; an empty name is rejected, so every instance built
            // through this constructor carries usable text. A default-constructed struct still has
            // null fields.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(culture, () => culture);
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrEmpty(shortName, () => shortName);
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNullOrEmpty(verboseName, () => verboseName);

            _culture = culture;
            _shortName = shortName;
            _verboseName = verboseName;
        }

        public System.Globalization.CultureInfo Culture => _culture;
        public string ShortName => _shortName;
        public string VerboseName => _verboseName;
    }
}
