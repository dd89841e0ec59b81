namespace Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar
{
    /// <summary>
    /// Contract of the view model of the menu bar, as the view uses it.
    /// </summary>
    public interface IMenuBarViewModel : VelnoLin.Presentation.Common.Contracts.IViewModel<VelnoLin.Tools.Extensions.Commands.Contracts.IFenterixCommandManager>
    {
    }
}
