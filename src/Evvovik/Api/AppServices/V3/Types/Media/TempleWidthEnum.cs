namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The temple support width a take was made with, as V5 names it.
    /// </summary>
    public enum TempleWidthEnum
    {
        Small,
        Medium,
        Large
    }
}
