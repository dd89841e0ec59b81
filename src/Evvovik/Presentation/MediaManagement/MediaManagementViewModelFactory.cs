using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Builds the view model of the media selection step around its model, as the layout manager builds a view model:
    /// from the container, then given the model.
    /// </summary>
    public sealed class MediaManagementViewModelFactory : IMediaManagementViewModelFactory
    {
        private readonly IFenterixContainer _container;

        public MediaManagementViewModelFactory(IFenterixContainer container)
        {
            _container = container;
        }

        public IMediaManagementViewModel CreateViewModel(IMediaManagementModel model)
        {
            var viewModel = _container.Resolve<MediaManagementViewModel>();
            viewModel.Model = model;
            return viewModel;
        }
    }
}
