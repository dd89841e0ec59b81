/*
 * Five pixel layouts; Gray8 is 0, so an unset value reads as Gray8.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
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
