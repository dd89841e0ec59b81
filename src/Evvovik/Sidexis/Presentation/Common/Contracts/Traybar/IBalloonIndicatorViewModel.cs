using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// A balloon in the traybar, shown for its model.
    /// </summary>
    public interface IBalloonIndicatorViewModel : IViewModel<IBalloonIndicatorModel>
    {
    }
}
