/*
 * Creates a media management view model from a given media management model.
 */
using Evvovik.Business.MediaManagement.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    public interface IMediaManagementViewModelFactory
    {
        IMediaManagementViewModel CreateViewModel(IMediaManagementModel model);
    }
}
