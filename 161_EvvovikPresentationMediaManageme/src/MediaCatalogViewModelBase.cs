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
    /// Base of the media catalog view models: the catalog model, the timeline that shows its media and sessions, a
    /// call whenever the selection in either timeline changes, and the request to reset the selection. What an
    /// activated timeline item means is up to each catalog (<see cref="MediaRegister"/>).
    /// </summary>
    public abstract class MediaCatalogViewModelBase<TModel> : ViewModelBase<TModel>, IMediaCatalogViewModelBase<TModel>
        where TModel : class, IMediaCatalogModelBase
    {
        protected MediaCatalogViewModelBase(IFenterixEventAggregator eventAggregator, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
                                            TimelineViewModel timelineViewModel, IUIDispatcherContext dispatcherContext)
        {
            EventAggregator = eventAggregator;
            MediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            TimelineViewModel = timelineViewModel;
            DispatcherContext = dispatcherContext;
            TimelineViewModel.TimelineMediaViewModel.SelectedItems.CollectionChanged += (s, e) => OnSelectedItemsChanged();
            TimelineViewModel.TimelineSessionViewModel.SelectedItems.CollectionChanged += (s, e) => OnSelectedItemsChanged();
        }

        public event EventHandler ResetSelectionRequired;

        public TimelineViewModel TimelineViewModel { get; }

        protected IFenterixEventAggregator EventAggregator { get; }

        protected IMediaSummaryContainerBuilder MediaSummaryContainerBuilder { get; }

        protected IUIDispatcherContext DispatcherContext { get; }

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

        protected void OnResetSelectionRequired()
        {
            ResetSelectionRequired?.Invoke(this, EventArgs.Empty);
        }
    }
}
