namespace Evvovik.Api.Planning.V3.Configuration
{
    using System.Collections.Generic;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    ///     This class allows to configure the visual appearance of an own media type.
    /// </summary>
    public sealed class MediaDescriptorConfiguration
    {
        /// <summary>
        ///     Constructor for the media descriptor configuration class.
        /// </summary>
        public MediaDescriptorConfiguration(string logicalName, string iconResourceKey, params DescriptorLocalizationConfiguration[] descriptorLocalizations)
        {
            // Only null is rejected here, so empty or whitespace names and keys are still
            // accepted.
            Assertion.NotNull(logicalName, () => logicalName);
            Assertion.NotNull(iconResourceKey, () => iconResourceKey);

            LogicalName = logicalName;
            IconResourceKey = iconResourceKey;
            // An explicit null array becomes an empty one, so DescriptorLocalizations is never
            // null.
            DescriptorLocalizations = descriptorLocalizations ?? new DescriptorLocalizationConfiguration[0];
        }

        /// <summary>
        ///     The name of the media type to create. This should be a qualified name including the company name and a generic
        ///     terminology including a hierarchical grouping approach, e. g. MyCompany.Implants.ImplantPosition
        /// </summary>
        public string LogicalName { get; private set; }

        /// <summary>
        ///     The visual representation of the media type (resource key, png/jpg).
        /// </summary>
        public string IconResourceKey { get; private set; }

        /// <summary>
        ///     Descriptor localization support for the media type.
        /// </summary>
        public IEnumerable<DescriptorLocalizationConfiguration> DescriptorLocalizations { get; private set; }
    }
}
