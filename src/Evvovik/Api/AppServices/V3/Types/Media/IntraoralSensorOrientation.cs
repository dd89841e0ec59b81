namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The turn of an intraoral sensor in a view box, clockwise in steps of 90 degrees.
    /// </summary>
    public enum IntraoralSensorOrientation
    {
        Zero,
        Ninety,
        OneEighty,
        TwoSeventy
    }
}
