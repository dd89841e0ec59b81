namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// The jaw form a panorama was taken with; None for any form other than the two named.
    /// </summary>
    public enum JawFormEnum
    {
        None,
        Segmented,
        SemiSegmented
    }
}
