using System.Collections.Generic;

namespace Evvovik.Api.AppServices.V5.Types.Descriptor
{
    /// <summary>
    /// Photo is last, so adding members before it changes its numeric value.
    /// </summary>
    public enum RegistrationMediaClassification
    {
        ExtraoralXRay,
        ExtraoralXRayOPG,
        ExtraoralXRayCeph,
        ExtraoralXRayCephLateral,
        ExtraoralXRayBitewing,
        ExtraoralXRayTMJ,
        ExtraoralXRaySinus,
        ExtraoralXRayVolume,
        ExtraoralPhoto,
        ExtraoralPhotoStatus,
        ExtraoralVideo,

        IntraoralXRay,
        IntraoralXRayStatus,
        IntraoralXRayBitewing,
        IntraoralXRayEndoSequence,
        IntraoralPhoto,
        IntraoralPhotoStatus,
        IntraoralVideo,

        // any kind of photo from the classification domain
        Photo
    }

    /// <summary>
    /// Localised names for a descriptor, one instance per culture.
    /// </summary>
    public sealed class DescriptorLocalizationConfiguration
    {
        public DescriptorLocalizationConfiguration(System.Globalization.CultureInfo culture, string shortName, string verboseName)
        {
            Culture = culture;
            ShortName = shortName;
            VerboseName = verboseName;
        }

        public System.Globalization.CultureInfo Culture { get; private set; }
        public string ShortName { get; private set; }
        public string VerboseName { get; private set; }
    }

    /// <summary>
    /// All values are set once through the constructor; the private setters leave it read-only to
    /// callers.
    /// </summary>
    public class DescriptorRegistrationRequest
    {
        /// <summary>
        /// A logical descriptor name e.g. "XRay3D.Projection.Panorama:MandibleLeft:High".
        /// </summary>
        public string LogicalName { get; private set; }
        /// <summary>
        /// Classification of the newly created media object.
        /// </summary>
        public RegistrationMediaClassification RegistrationMediaClassification { get; private set; }
        /// <summary>
        /// Take type e.g. "XP"
        /// </summary>
        public string ClassicTakeType { get; private set; }
        /// <summary>
        /// List of Anatomic regions separated by spaces, e.g. "MandibleLeft MandibleRight". 
        /// </summary>
        public string AnatomicRegions { get; private set; }
        /// <summary>
        /// Localized Descriptions of the Descriptor.
        /// </summary>
        public DescriptorLocalizationConfiguration[] DescriptorLocalizations { get; private set; }

        /// <summary>
        /// Icon as 32x32px PNG
        /// </summary>
        public byte[] Icon { get; private set; }

        public DescriptorRegistrationRequest(string logicalName, RegistrationMediaClassification registrationMediaClassification, string classicTakeType, string anatomicRegions, DescriptorLocalizationConfiguration[] descriptorLocalizations, byte[] icon)
        {
            LogicalName = logicalName;
            RegistrationMediaClassification = registrationMediaClassification;
            ClassicTakeType = classicTakeType;
            AnatomicRegions = anatomicRegions;
            DescriptorLocalizations = descriptorLocalizations;
            Icon = icon;
        }
    }
}
