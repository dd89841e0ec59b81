namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// Contract of the view model LightDeskWorkspaceViewModel, as the modules and views use it.
    /// </summary>
    public interface ILightDeskWorkspaceViewModel
    {
    }
}
