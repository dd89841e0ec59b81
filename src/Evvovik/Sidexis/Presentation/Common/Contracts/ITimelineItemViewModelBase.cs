using System;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// One image or session on the media timeline: its preview, selection and brushes.
    /// </summary>
    public interface ITimelineItemViewModelBase
    {
        string PreviewImagePath { get; }

        DateTime DateTimeToSortBy { get; }

        bool IsSelected { get; set; }

        bool IsPreviewed { get; set; }

        bool IsEnabled { get; set; }

        bool BrushUpdateRequired { get; set; }

        Brush BrushWithoutBorder { get; }

        void SetBrushes(Brush brush);

        void SelectExclusive();

        void FlowStackIfNeeded();

        void DoMouseEnterBehaviour();

        void DoMouseLeaveBehaviour();
    }
}
