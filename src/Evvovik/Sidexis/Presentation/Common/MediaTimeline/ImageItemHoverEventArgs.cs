/*
 * Event data that carries one timeline item view model, given at construction and settable
 * afterwards only from inside the class.
 */
using System;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class ImageItemHoverEventArgs : EventArgs
    {
        public ImageItemHoverEventArgs(ITimelineItemViewModelBase viewModel)
        {
            TimelineItemViewModel = viewModel;
        }

        public ITimelineItemViewModelBase TimelineItemViewModel { get; private set; }
    }
}
