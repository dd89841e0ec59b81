namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The jaw form a panorama was taken with, as V5 names it.
    /// </summary>
    public enum JawFormEnum
    {
        Regular,
        Pointed,
        Angular
    }
}
