using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    /// <summary>
    /// View model of the menu bar in the workflow's top area; its model is the command manager whose commands the bar
    /// offers.
    /// </summary>
    public class MenuBarViewModel : ViewModelBase<IFenterixCommandManager>, IMenuBarViewModel
    {
    }
}
