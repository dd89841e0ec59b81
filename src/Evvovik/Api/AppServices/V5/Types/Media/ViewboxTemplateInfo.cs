namespace Evvovik.Api.AppServices.V5.Types.Media
{
    /// <summary>
    /// One box of a layout template: its frame, position in order, the media it wants and the teeth it
    /// shows.
    /// </summary>
    public class ViewboxTemplateInfo
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public int OrderPosition { get; set; }

        public DescriptorInfo DesiredMediaDescriptor { get; set; }

        public string[] AnatomicRegions { get; set; }

        public IntraoralSensorOrientation SensorOrientation { get; set; }
    }
}
