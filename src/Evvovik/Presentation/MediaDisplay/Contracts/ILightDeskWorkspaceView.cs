using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// Contract of the view LightDeskWorkspaceView, as the modules and views use it.
    /// </summary>
    public interface ILightDeskWorkspaceView : IView<ILightDeskWorkspaceViewModel>
    {
    }
}
