/*
 * Six orientations; Unknown is 4, not 0, so the default is Landscape.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public enum IntraoralSensorOrientation
    {
        Landscape,
        Portrait,
        LandscapeRotated,
        PortraitRotated,
        Unknown,
        Rotated
    }
}
