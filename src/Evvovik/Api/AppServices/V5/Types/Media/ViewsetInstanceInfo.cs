/*
 * Describes a viewset instance by its descriptor, width, height and viewbox instances.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class ViewsetInstanceInfo
    {
        public DescriptorInfo DescriptorInfo { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public ViewboxInstanceInfo[] Viewboxes { get; set; }
    }
}
