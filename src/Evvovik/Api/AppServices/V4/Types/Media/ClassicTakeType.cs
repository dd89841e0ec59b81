namespace Evvovik.Api.AppServices.V4.Types.Media
{
    /// <summary>
    /// The take types a V4 device accepts; the V5 service reads them from the stored codes XI, XV,
    /// XC, XP and XS, in this order.
    /// </summary>
    public enum ClassicTakeType
    {
        TijImage,
        TileImage,
        TicImage,
        TipImage,
        TisImage
    }
}
