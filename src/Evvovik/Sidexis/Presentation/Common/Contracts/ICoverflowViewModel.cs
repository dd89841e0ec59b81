using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// A stack of timeline items of one date at one position of the timeline.
    /// </summary>
    public interface ICoverflowViewModel : INotifyPropertyChanged
    {
        event Action CoverflowLineColorChanged;

        event Action CoverflowOpacityChanged;

        IEnumerable<ITimelineItemViewModelBase> Items { get; }

        DateTime Date { get; }

        string DateDeltaLocalizedText { get; }

        int TimelinePosition { get; }

        Color LineColor { get; set; }

        double Opacity { get; set; }
    }
}
