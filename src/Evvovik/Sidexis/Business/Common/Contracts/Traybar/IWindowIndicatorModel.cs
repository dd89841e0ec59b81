namespace Evvovik.Sidexis.Business.Common.Contracts.Traybar
{
    /// <summary>
    /// The model of a window indicator in the traybar; it carries no state of its own.
    /// </summary>
    public interface IWindowIndicatorModel
    {
    }
}
