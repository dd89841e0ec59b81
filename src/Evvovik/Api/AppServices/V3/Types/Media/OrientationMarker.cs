namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Side marker and its position on the image.
    /// </summary>
    public class OrientationMarker
    {
        public string LRMark { get; set; }

        public Alignment2D LogicalPosition { get; set; }
    }
}
