using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    /// <summary>
    /// View model of the phase bar in the workflow's top area; its model is the main workflow phase model.
    /// </summary>
    public class PhaseBarViewModel : ViewModelBase<IMainWorkflowPhaseModel>, IPhaseBarViewModel
    {
    }
}
