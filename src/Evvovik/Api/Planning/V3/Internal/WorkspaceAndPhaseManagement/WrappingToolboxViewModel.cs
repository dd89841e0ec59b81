using VelnoLin.Presentation.Common;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Binds the toolbox view to its WrappingWorkspaceModel, as the workspace view model does.
    /// </summary>
    internal class WrappingToolboxViewModel : ViewModelBase<WrappingWorkspaceModel>
    {
    }
}
