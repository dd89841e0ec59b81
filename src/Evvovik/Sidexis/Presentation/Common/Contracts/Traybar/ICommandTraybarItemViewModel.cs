using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// A traybar button: the command of its model, shown with the model's icon or content and tooltip.
    /// </summary>
    public interface ICommandTraybarItemViewModel : IViewModel<ICommandTraybarItemModel>
    {
    }
}
