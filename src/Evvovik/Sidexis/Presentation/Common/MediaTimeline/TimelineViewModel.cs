using System;
using System.Windows.Input;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// The media timeline of the media selection: the timeline of the patient's media and the one of
    /// the patient's sessions, one of which is current, the other waiting behind it.
    /// </summary>
    public class TimelineViewModel : NotifyPropertyChangedBase, ITimelineViewModel
    {
        private Cursor _timelineCursor;
        private LayoutableView _mediaManagementView;

        /// <summary>
        /// Asks the scene to turn to the other timeline; the scene checks CanSwitchToSessionView and
        /// makes the other one current once its animation is done.
        /// </summary>
        public event Action SwitchPatientSessionViewAction = () => { };

        /// <summary>
        /// Raised when MediaManagementView is read before anyone set it.
        /// </summary>
        public event Action RequestMediaManagementViewAction = () => { };

        public TimelineViewModel(TimelineMediaViewModel timelineMediaViewModel, TimelineSessionViewModel timelineSessionViewModel)
        {
            TimelineMediaViewModel = timelineMediaViewModel;
            TimelineSessionViewModel = timelineSessionViewModel;
            Current = timelineMediaViewModel;
        }

        public TimelineMediaViewModel TimelineMediaViewModel { get; }

        public TimelineSessionViewModel TimelineSessionViewModel { get; }

        public TimelineViewModelBase Current { get; private set; }

        public TimelineViewModelBase Other => ShowsPatientSessions ? (TimelineViewModelBase)TimelineMediaViewModel : TimelineSessionViewModel;

        public bool ShowsPatientSessions => Current == TimelineSessionViewModel;

        public Cursor TimelineCursor
        {
            get { return _timelineCursor; }
            set { CompareSetRaiseProperty(ref _timelineCursor, value, () => TimelineCursor); }
        }

        public LayoutableView MediaManagementView
        {
            get
            {
                if (_mediaManagementView == null)
                {
                    RequestMediaManagementViewAction();
                }
                return _mediaManagementView;
            }
            set { _mediaManagementView = value; }
        }

        public void SetMediaViewAsCurrent()
        {
            Current = TimelineMediaViewModel;
        }

        public void SetSessionViewAsCurrent()
        {
            Current = TimelineSessionViewModel;
        }

        /// <summary>
        /// The way back to the media is always open; the way to the sessions only when there are
        /// sessions to show.
        /// </summary>
        public bool CanSwitchToSessionView()
        {
            return ShowsPatientSessions || TimelineSessionViewModel.CoverflowsCount > 0;
        }

        public void SwitchPatientSessionView()
        {
            SwitchPatientSessionViewAction();
        }
    }
}
