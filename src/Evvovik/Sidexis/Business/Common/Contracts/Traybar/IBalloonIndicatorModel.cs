namespace Evvovik.Sidexis.Business.Common.Contracts.Traybar
{
    /// <summary>
    /// The model of a balloon indicator in the traybar; it carries no state of its own.
    /// </summary>
    public interface IBalloonIndicatorModel
    {
    }
}
