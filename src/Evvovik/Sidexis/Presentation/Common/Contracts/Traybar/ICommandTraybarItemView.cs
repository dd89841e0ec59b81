using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Traybar
{
    /// <summary>
    /// The traybar view that shows an <see cref="ICommandTraybarItemViewModel"/>.
    /// </summary>
    public interface ICommandTraybarItemView : IView<ICommandTraybarItemViewModel>
    {
    }
}
