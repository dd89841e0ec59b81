using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Base of the media catalog view models: the catalog model, the timeline that shows its media (the model's
    /// list, each time it changes) and sessions, a call whenever the selection in either timeline changes, and the
    /// request to reset the selection. What an activated timeline item means is up to each catalog
    /// (<see cref="MediaRegister"/>, the handler of the timeline's ItemActivated).
    /// </summary>
    public abstract class MediaCatalogViewModelBase<TModel> : ViewModelBase<TModel>, IMediaCatalogViewModelBase<TModel>
        where TModel : class, IMediaCatalogModelBase
    {
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IUIDispatcherContext _dispatcherContext;

        protected MediaCatalogViewModelBase(IFenterixEventAggregator eventAggregator, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
                                            TimelineViewModel timelineViewModel, IUIDispatcherContext dispatcherContext)
        {
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _dispatcherContext = dispatcherContext;
            TimelineViewModel = timelineViewModel;
            TimelineViewModel.TimelineMediaViewModel.SelectedItems.CollectionChanged += (s, e) => OnSelectedItemsChanged();
            TimelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged += (s, e) => OnSelectedItemsChanged();
        }

        public event EventHandler ResetSelectionRequired;

        public TimelineViewModel TimelineViewModel { get; }

        /// <summary>
        /// A timeline item was activated (e.g. double-clicked).
        /// </summary>
        public abstract void MediaRegister(object sender, FenterixValueEventArgs<IMediaSummaryContainer> args);

        /// <summary>
        /// The selection of the media or session timeline changed.
        /// </summary>
        internal virtual void OnSelectedItemsChanged()
        {
        }

        protected override void ModelChanged(TModel oldModel, TModel newModel)
        {
            base.ModelChanged(oldModel, newModel);
            if (oldModel != null)
            {
                oldModel.MediaSummaryListChanged -= OnMediaSummaryListChanged;
            }

            if (newModel != null)
            {
                newModel.MediaSummaryListChanged += OnMediaSummaryListChanged;
                OnMediaSummaryListChanged();
            }
        }

        private void OnMediaSummaryListChanged()
        {
            var media = _mediaSummaryContainerBuilder.BuildContainer(Model.MediaSummaryList);
            _dispatcherContext.BeginInvoke(() => TimelineViewModel.TimelineMediaViewModel.ItemsSource = media);
        }

        protected void OnResetSelectionRequired()
        {
            ResetSelectionRequired?.Invoke(this, EventArgs.Empty);
        }
    }
}
