/*
 * Describes a viewset template by its descriptor, width, height and viewbox templates, in the same
 * shape as ViewsetInstanceInfo.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class ViewsetTemplateInfo
    {
        public DescriptorInfo DescriptorInfo { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public ViewboxTemplateInfo[] Viewboxes { get; set; }
    }
}
