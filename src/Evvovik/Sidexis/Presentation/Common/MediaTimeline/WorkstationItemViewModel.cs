using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// A selected timeline item as the workstation shows it.
    /// </summary>
    public interface IWorkstationItemViewModel
    {
        ITimelineItemViewModelBase Data { get; }
    }

    public class WorkstationItemViewModel : IWorkstationItemViewModel
    {
        public WorkstationItemViewModel(ITimelineItemViewModelBase data)
        {
            Data = data;
        }

        public ITimelineItemViewModelBase Data { get; }

        /// <summary>
        /// Taking an item off the workstation deselects it in its coverflow.
        /// </summary>
        public void DeselectCoverflowItem()
        {
            Data.IsSelected = false;
        }
    }
}
