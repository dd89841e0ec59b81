namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public enum IntraoralSensorOrientation
    {
        Rad0,
        Rad90,
        Rad180,
        Rad270
    }
}
