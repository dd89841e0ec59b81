namespace Evvovik.Api.AppServices.V5.Types.Descriptor
{
    public class DescriptorUpdateResult
    {
        public DescriptorUpdateResult(string logicalName)
        {
            LogicalName = logicalName;
        }

        /// <summary>
        /// A logical descriptor name e.g. "XRay3D.Projection.Panorama:MandibleLeft:High".
        /// </summary>
        public string LogicalName { get; private set; }
    }
}
