namespace Evvovik.Api.AppServices.V3.Types.Media
{
    public enum PixelFormat
    {
        Gray8,
        Gray16,
        Bgr24,
        Bgra32,
        Bgr32
    }
}
