namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The temple support width a take was made with; Standard for any width other than the two
    /// named.
    /// </summary>
    public enum TempleWidthEnum
    {
        Standard,
        Narrow,
        Wide
    }
}
