namespace Evvovik.Api.AppServices.V5.Types.Descriptor
{
    public class DescriptorUpdateRequest
    {
        
        /// <summary>
        /// A logical descriptor name e.g. "XRay3D.Projection.Panorama:MandibleLeft:High".
        /// </summary>
        public string LogicalName { get; private set; }
        /// <summary>
        /// Localized Descriptions of the Descriptor.
        /// </summary>
        public DescriptorLocalizationConfiguration[] DescriptorLocalizations { get; private set; }

        /// <summary>
        /// Icon as 32x32px PNG
        /// </summary>
        public byte[] Icon { get; private set; }

        /// <summary>
        /// The icon is optional; null is passed when it is not supplied.
        /// </summary>
        public DescriptorUpdateRequest(string logicalName, DescriptorLocalizationConfiguration[] descriptorLocalizations, byte[] icon = null)
        {
            LogicalName = logicalName;
            DescriptorLocalizations = descriptorLocalizations;
            Icon = icon;
        }
    }
}
