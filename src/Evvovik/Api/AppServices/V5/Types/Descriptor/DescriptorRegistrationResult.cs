namespace Evvovik.Api.AppServices.V5.Types.Descriptor
{
    public class DescriptorRegistrationResult
    {
        /// <summary>
        /// Returns the logical name under which the descriptor was registered.
        /// </summary>
        public DescriptorRegistrationResult(string logicalName)
        {
            LogicalName = logicalName;
        }

        /// <summary>
        /// A logical descriptor name e.g. "XRay3D.Projection.Panorama:MandibleLeft:High".
        /// </summary>
        public string LogicalName { get; private set; }
    }
}
