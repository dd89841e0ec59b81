/*
 * Nine grid positions numbered 1 to 9 row by row, plus Undefined 0 and Stretch 10.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public enum Alignment2D
    {
        Undefined = 0,
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        CenterCenter,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Stretch
    }
}
