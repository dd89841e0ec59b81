using System.Windows.Input;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    /// <summary>
    /// A workspace view model whose volume projection frames can change their view type.
    /// </summary>
    public interface IDynamicMediaWorkspaceViewModelBase
    {
        ICommand ChangeMediaViewCommand { get; }
    }
}
