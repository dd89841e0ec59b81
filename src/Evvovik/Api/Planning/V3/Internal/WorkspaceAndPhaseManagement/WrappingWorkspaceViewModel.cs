/*
 * An empty view model whose only content is its model type.
 */
using VelnoLin.Presentation.Common;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    internal class WrappingWorkspaceViewModel : ViewModelBase<WrappingWorkspaceModel>
    {
    }
}
