using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The dockable toolbar view.
    /// </summary>
    public interface IToolbarView : IView<IToolbarViewModel>
    {
    }
}
