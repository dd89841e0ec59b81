using System;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Carries the clicked presenter control, its item view model and the key modifiers held at the
    /// time.
    /// </summary>
    public class ImageItemInteractionEventArgs : EventArgs, IImageItemClickedEventArgs
    {
        /// <summary>
        /// Omitting keyKeyModifiers treats the interaction as a plain click with no modifiers.
        /// </summary>
        public ImageItemInteractionEventArgs(ImagePresenterControl control, ITimelineItemViewModelBase viewModelBase, TimelineView.KeyModifiers keyKeyModifiers = TimelineView.KeyModifiers.None)
        {
            KeyKeyModifier = keyKeyModifiers;
            TimelineItemViewModel = viewModelBase;
            ImagePresenterControl = control;
        }

        /// <summary>
        /// Denotes whether the ctrl key or shift key was pressed when the current event occured.
        /// </summary>
        public TimelineView.KeyModifiers KeyKeyModifier { get; private set; }

        /// <summary>
        /// The relevant control.
        /// </summary>
        public ImagePresenterControl ImagePresenterControl { get; private set; }

        /// <summary>
        /// The viewModel that contains all necessary information.
        /// </summary>
        public ITimelineItemViewModelBase TimelineItemViewModel { get; private set; }
    }
}
