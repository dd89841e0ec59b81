/*
 * Builds the media management view for a given view model instance.
 */
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    public interface IMediaManagementViewFactory
    {
        IMediaManagementView CreateView(IMediaManagementViewModel viewModel);
    }
}
