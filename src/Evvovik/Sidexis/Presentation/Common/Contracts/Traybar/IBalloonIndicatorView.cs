using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// The traybar view that shows an <see cref="IBalloonIndicatorViewModel"/>.
    /// </summary>
    public interface IBalloonIndicatorView : IView<IBalloonIndicatorViewModel>
    {
    }
}
