using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Shell.Contracts.Help;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// Builds layoutable views for the media management module, creating each view on the UI thread
    /// when the caller is not already on it.
    /// </summary>
    public sealed class MediaManagementLayoutManager
    {
        private readonly IFenterixContainer _container;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IHelpManager _helpManager;

        public ILayoutManager LayoutManager { get; }

        public MediaManagementLayoutManager(IFenterixContainer container,
                                            ILayoutManager layoutManager,
                                            IUIDispatcherContext dispatcherContext,
                                            IHelpManager helpManager)
        {
            _container = container;
            LayoutManager = layoutManager;
            _dispatcherContext = dispatcherContext;
            _helpManager = helpManager;
        }

        public LayoutableView CreateLayoutableView(ContextCategory category, IMediaManagementModel model, string description = null)
        {
            // Both factories are resolved per call, so every view gets a fresh view model built
            // around the same model instance.
            var viewModelFactory = _container.Resolve<IMediaManagementViewModelFactory>();
            var viewFactory = _container.Resolve<IMediaManagementViewFactory>();

            if (!_dispatcherContext.IsDispatchRequired)
            {
                // it's save to create view outside the ui-thread => it seems that all view is created outside the dispatcher context
                return new LayoutableView(viewFactory.CreateView(viewModelFactory.CreateViewModel(model)), category, _helpManager, description);
            }

            // as there are some views that obviously depend on a dispatcher context, I create all of them inside the 
            // dispatcher context. Later I will block the ui-thread :(
            LayoutableView layoutableView = null;
            // Invoke blocks the calling thread until the view and view model exist, so
            // layoutableView is assigned before it is returned.
            _dispatcherContext.Invoke(() =>
            {
                layoutableView = new LayoutableView(viewFactory.CreateView(viewModelFactory.CreateViewModel(model)), category, _helpManager, description);
            });
            return layoutableView;
        }
    }
}
