using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// A window indicator in the traybar.
    /// </summary>
    public interface IWindowIndicatorViewModel : IViewModel<IWindowIndicatorModel>
    {
    }
}
