using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Builds the view of the media selection step for its view model, as the layout manager builds a view: the view
    /// registered for IMediaManagementView, then given the view model.
    /// </summary>
    public sealed class MediaManagementViewFactory : IMediaManagementViewFactory
    {
        private readonly IFenterixContainer _container;

        public MediaManagementViewFactory(IFenterixContainer container)
        {
            _container = container;
        }

        public IMediaManagementView CreateView(IMediaManagementViewModel viewModel)
        {
            var view = _container.Resolve<IMediaManagementView>();
            view.ViewModel = viewModel;
            return view;
        }
    }
}
