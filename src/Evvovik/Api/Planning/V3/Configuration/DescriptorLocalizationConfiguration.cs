namespace Evvovik.Api.Planning.V3.Configuration
{
    using System.Globalization;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    ///     Descriptor localization configuration for a media type.
    /// </summary>
    public sealed class DescriptorLocalizationConfiguration
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Constructor for the descriptor localization configuration class.
        /// </summary>
        /// <param name="culture">The culture for the given localization.</param>
        /// <param name="shortName">The short name for the media.</param>
        /// <param name="verboseName">The verbose name for the media.</param>
        public DescriptorLocalizationConfiguration(CultureInfo culture, string shortName, string verboseName)
        {
            // All three values are required; a blank short or verbose name is rejected here rather
            // than showing as an empty label later.
            Assertion.NotNull(culture, ()=>culture);
            Assertion.NotNullOrWhiteSpace(shortName, ()=>shortName);
            Assertion.NotNullOrWhiteSpace(verboseName, ()=>verboseName);

            // Kept internal and immutable, so the host reads each localization exactly as it was
            // passed in.
            Culture = culture;
            ShortName = shortName;
            VerboseName = verboseName;
        }

        #endregion Constructors and Destructors

        #region Properties

        internal CultureInfo Culture { get; private set; }

        internal string ShortName { get; private set; }

        internal string VerboseName { get; private set; }

        #endregion Properties
    }
}
