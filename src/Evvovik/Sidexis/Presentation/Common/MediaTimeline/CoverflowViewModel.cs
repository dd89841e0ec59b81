/*
 * Holds the data behind one coverflow: its items sorted by DateTimeToSortBy, its date and timeline
 * position, and a line color and opacity. The color and opacity setters raise the plain events the
 * control listens to, while the delta text reports through property change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class CoverflowViewModel : NotifyPropertyChangedBase, ICoverflowViewModel
    {
        private readonly List<TimelineItemViewModelBase> _items;
        private readonly DateTime _date;
        private readonly int _position;
        private string _dateDeltaLocalizedText;
        private Color _lineColor;
        private double _opacity;

        public event Action CoverflowLineColorChanged = () => { };
        public event Action CoverflowOpacityChanged = () => { };

        public CoverflowViewModel(IEnumerable<TimelineItemViewModelBase> dataItems, DateTime date, int position)
        {
            // The items are copied once in ascending DateTimeToSortBy order.
            _items = new List<TimelineItemViewModelBase>(dataItems.OrderBy(e => e.DateTimeToSortBy));
            _date = date;
            _position = position;
            // Opacity starts at 1, which is fully opaque.
            _opacity = 1;
        }

        public Color LineColor
        {
            get => _lineColor;

            set
            {
                _lineColor = value;
                // Raised on every set, even when the color is unchanged.
                CoverflowLineColorChanged();
            }
        }

        public double Opacity
        {
            get => _opacity;

            set
            {
                _opacity = value;

                // Every item gets the new opacity before the event is raised, so handlers see the
                // updated items.
                foreach (var item in _items)
                {
                    item.Opacity = _opacity;
                }

                CoverflowOpacityChanged();
            }
        }

        public DateTime Date => _date;

        public string DateDeltaLocalizedText
        {
            get => _dateDeltaLocalizedText;

            set => CompareSetRaiseProperty(ref _dateDeltaLocalizedText, value, () => DateDeltaLocalizedText);
        }

        public IEnumerable<ITimelineItemViewModelBase> Items => _items;

        public int ItemsCount => _items.Count;
        public int TimelinePosition => _position;
    }
}
