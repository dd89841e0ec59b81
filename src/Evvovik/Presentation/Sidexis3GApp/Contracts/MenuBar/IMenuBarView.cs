namespace Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar
{
    /// <summary>
    /// Contract of the view MenuBarView, as the modules and views use it.
    /// </summary>
    public interface IMenuBarView : VelnoLin.Presentation.Common.Contracts.IView<IMenuBarViewModel>
    {
    }
}
