using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// The media gallery's view model: the patient's media in the timeline; an activated item is shown in the current
    /// workspace where it takes media, and the import opens the file selection of the import.
    /// </summary>
    public sealed class MediaGalleryViewModel : MediaCatalogViewModelBase<IMediaGalleryModel>, IMediaGalleryViewModel
    {
        public MediaGalleryViewModel(IFenterixEventAggregator eventAggregator, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
                                     TimelineViewModel timelineViewModel, IUIDispatcherContext dispatcherContext)
            : base(eventAggregator, mediaSummaryContainerBuilder, timelineViewModel, dispatcherContext)
        {
            // As the import device's scan: no file in the import list yet, and the current workspace to return to.
            MediaImportCommand = new FenterixUICommand(() =>
                eventAggregator.GetEvent<RaiseFileSelectionDialogEvent>().Publish(new RaiseFileSelectionDialogEventArgs(0, null)));
        }

        public IFenterixUICommand MediaImportCommand { get; }

        public override void MediaRegister(object sender, FenterixValueEventArgs<IMediaSummaryContainer> args)
        {
            if (args.Value == null || !Model.CanDisplayMedia())
            {
                return;
            }

            Model.DisplayMedia(args.Value.AsEnumerable());
        }
    }
}
