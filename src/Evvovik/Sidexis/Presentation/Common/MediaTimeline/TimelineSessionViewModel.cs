using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Threading.Contracts;

using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Common.Resources.Properties;

using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// ViewModel for the Session-Visualization in Media-View
    /// </summary>
    public class TimelineSessionViewModel : TimelineViewModelBase
    {
        #region Members

        private readonly MediaLockPool _mediaLockPool;
        private readonly IMediaSessionIconRegistrar _mediaSessionIconRegistrar;
        private readonly IMediaSessionPersistenceGateway _mediaSessionPersistenceGateway;
        private readonly IPatientManager _patientManager;
        private readonly ISiteManager _siteManager;
        private readonly RestoreSessionClientWorkflow _restoreSessionClientWorkflow;
        private readonly IUIDispatcherContext _dispatcherContext;
        private bool _isSortByLastModified;

        #endregion Members

        #region Events

        /// <summary>
        /// Switch Back To Media View Event
        /// </summary>
        public event Action SwitchBackToMediaViewEvent = () => { };

        /// <summary>
        /// Update Fixed Session Summary Event
        /// </summary>
        public event EventHandler<FenterixValueEventArgs<MediaSessionSummary>> UpdateFixedSessionSummaryEvent =
            (sender, args) => { };

        /// <summary>
        /// Release Session Summary Event
        /// </summary>
        public event Action ReleaseSessionSummaryEvent = () => { };

        #endregion Events

        #region Construction

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mediaSessionIconRegistrar"></param>
        /// <param name="imageRepository"></param>
        /// <param name="mediaLockPool"></param>
        /// <param name="fenterixFeatureInfo"></param>
        /// <param name="findingManager"></param>
        /// <param name="mediaDescriptorNameResolver"></param>
        /// <param name="siteManager"></param>
        /// <param name="mediaSessionPersistenceGateway"></param>
        /// <param name="patientManager"></param>
        /// <param name="notificationClient"></param>
        public TimelineSessionViewModel(IMediaSessionIconRegistrar mediaSessionIconRegistrar,
            IImageRepository imageRepository,
            MediaLockPool mediaLockPool,
            IFenterixFeatureInfo fenterixFeatureInfo,
            IFindingManager findingManager,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            ISiteManager siteManager,
            IMediaSessionPersistenceGateway mediaSessionPersistenceGateway,
            IPatientManager patientManager,
            INotificationClient notificationClient,
            RestoreSessionClientWorkflow restoreSessionClientWorkflow,
            IUIDispatcherContext dispatcherContext)
            : base(imageRepository, fenterixFeatureInfo, notificationClient, findingManager, mediaDescriptorNameResolver)
        {
            _mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            _mediaLockPool = mediaLockPool;
            _mediaSessionPersistenceGateway = mediaSessionPersistenceGateway;
            _patientManager = patientManager;
            _siteManager = siteManager;
            _restoreSessionClientWorkflow = restoreSessionClientWorkflow;
            _dispatcherContext = dispatcherContext;
            NotificationClient.RegisterFor<MediaSessionsPersistenceChangedNotification>(
                n =>
                {
                    // Notifications may arrive off the UI thread; the rebuild touches bound
                    // collections and must run on the dispatcher.
                    _dispatcherContext.Invoke((Action) GenerateDataStructure);
                });
        }

        #endregion Construction

        #region Properties


        /// <summary>
        /// True if sorting by last modified, false if sorting by creation timestamp
        /// </summary>
        public bool IsSortByLastModified
        {
            get { return _isSortByLastModified; }
            set
            {
                // Skip the rebuild when the value is unchanged, since regrouping resets every
                // item's sort date.
                if (_isSortByLastModified == value) return;
                CompareSetRaiseProperty(ref _isSortByLastModified, value, () => IsSortByLastModified);
                // Regrouping is needed because the day key of each item depends on the chosen
                // timestamp.
                UpdateVisualizationDataStructure();
            }
        }

        #endregion Properties

        /// <summary>
        /// Delete the selected session summary
        /// </summary>
        public void DeleteSelectedSession()
        {
            if (!SelectedItems.Any()) return;

            // Only the first selected item is acted on; any further selection is ignored.
            TimelineSessionItemViewModel item = SelectedItems.First() as TimelineSessionItemViewModel;
            if (item == null) return;

            DeleteSession(item.MediaSessionSummary);
        }
        
        /// <summary>
        /// Restores the selected session.
        /// </summary>
        public void RestoreSelectedSession()
        {
            var item = SelectedItems.FirstOrDefault();
            if (item == null) return;

            if (!(item is TimelineSessionItemViewModel)) return;

            RestoreSession(((TimelineSessionItemViewModel) item).MediaSessionSummary);
        }

        /// <summary>
        /// Restore Session
        /// </summary>
        /// <param name="sessionSummary"></param>
        public void RestoreSession(MediaSessionSummary sessionSummary)
        {
            _restoreSessionClientWorkflow.RestoreLastSession(sessionSummary);
        }

        /// <summary>
        /// Rename Session
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="title"></param>
        public void RenameSession(Guid guid, string title)
        {
            // The gateway rename comes first so UpdateSessionInfo reloads the already renamed
            // summary.
            _mediaSessionPersistenceGateway.RenameSession(guid, title);

            UpdateSessionInfo(guid);
        }

        /// <summary>
        /// Is it necessary to generate the data structure?
        /// </summary>
        /// <returns>always true - sessions are always need to be refreshed after site/pat activity</returns>
        protected override bool IsNecessaryToGenerateDataStructrue()
        {
            // Clearing here, inside the check, ensures every rebuild starts from an empty
            // structure with old handlers detached; returning true forces a full reload each time.
            RemoveAllTimelineItems();

            return true;
        }

        /// <summary>
        /// Loads all session ViewModels of the current patient
        /// And adds them to the ItemsDataStructure
        /// </summary>
        protected override void GenerateSpecificDataStructure()
        {
            // Without a current patient the structure stays empty, which removes all sessions from
            // the view.
            if (_patientManager.CurrentPatientModel == null) return;

            foreach (MediaSessionSummary session in
                _mediaSessionPersistenceGateway.GetSessionsForPatient(_patientManager.CurrentPatientModel.Guid, false))
            {
                TimelineSessionItemViewModel viewModel =
                    new TimelineSessionItemViewModel(session, FenterixFeatureInfo, FindingManager,
                        MediaDescriptorNameResolver, _siteManager, _mediaSessionIconRegistrar);

                // mark as locked by running continuous capture
                viewModel.IsLocked = _mediaLockPool.AllMediaLocked ||
                                     _mediaLockPool.LockedMedia.Contains(viewModel.AttachedDataGuid);

                // add event handler for selection
                viewModel.ItemSelectedEvent += OnItemSelectionChanged;

                // add event handler for selection(clicked on other element)
                viewModel.TotalSelectionResetRequieredEvent += OnImagePresenterTotalSelectionResetRequiered;
                
                // add event handler for context menu
                viewModel.ItemRightClickedEvent += OnItemRightClickedEvent;

                // Items are grouped by calendar day of the initial sort date (last modified); a
                // session changed at 23:59 and one at 00:01 land in different days.
                var date = viewModel.DateTimeToSortBy.Date;
                if (ItemsDataStructure.ContainsKey(date))
                {
                    ItemsDataStructure[date].Add(viewModel);
                }
                else
                {
                    ItemsDataStructure.Add(date, new List<TimelineItemViewModelBase> {viewModel});
                }
            }
        }

        /// <summary>
        /// Not used for session visualization
        /// </summary>
        protected override void FinishGenerateDataStructure()
        {
        }

        /// <summary>
        /// Returns all filtered sessions for the current visualization settings
        /// </summary>
        /// <returns>all filtered sessions for the current visualization settings</returns>
        protected override Dictionary<DateTime, List<TimelineItemViewModelBase>> GetFilteredItems()
        {
            Dictionary<DateTime, List<TimelineItemViewModelBase>> result =
                new Dictionary<DateTime, List<TimelineItemViewModelBase>>();

            // foreach DateTime-Key in the data structure
            foreach (List<TimelineItemViewModelBase> items in ItemsDataStructure.Values)
            {
                // foreach item in ItemsDataStructure
                foreach (TimelineItemViewModelBase item in items)
                {
                    TimelineSessionItemViewModel timelineItem =
                        item as TimelineSessionItemViewModel;
                    // items not null and not anonymous session
                    if (timelineItem == null || timelineItem.MediaSessionSummary.IsAnonymousSession) continue;

                    // set DateTimeToSortBy
                    if (IsSortByLastModified)
                    {
                        // The sort date is set before grouping because the day key below is read
                        // from it.
                        timelineItem.SetLastModifiedToDateTimeToSortBy();
                    }
                    else
                    {
                        timelineItem.SetCreationDateTimeToDateTimeToSortBy();
                    }

                    // Result is regrouped from scratch, so a session created on one day and
                    // modified on another moves between day groups when the sort mode toggles.
                    if (result.ContainsKey(item.DateTimeToSortBy.Date))
                    {
                        result[item.DateTimeToSortBy.Date].Add(item);
                    }
                    else
                    {
                        result.Add(item.DateTimeToSortBy.Date, new List<TimelineItemViewModelBase> {item});
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// clear all data in ItemsDataStructure
        /// </summary>
        private void RemoveAllTimelineItems()
        {
            // Iterating backwards lets entries be removed from the list and dictionary without
            // skipping elements.
            for (var index = ItemsDataStructure.Count - 1; index >= 0; index--)
            {
                KeyValuePair<DateTime, List<TimelineItemViewModelBase>> timelineItems = ItemsDataStructure.ElementAt(index);
                for (var subIndex = timelineItems.Value.Count - 1; subIndex >= 0; subIndex--)
                {
                    TimelineItemViewModelBase timelineItem = timelineItems.Value[subIndex];
                    // deselect
                    if (timelineItem.IsSelected)
                    {
                        // Deselecting first lets selection handlers see the change while they are
                        // still attached.
                        timelineItem.IsSelected = false;
                    }

                    // remove event handler
                    timelineItem.ItemSelectedEvent -= OnItemSelectionChanged;

                    // remove event handler (clicked on other element in same collection)
                    timelineItem.TotalSelectionResetRequieredEvent -= OnImagePresenterTotalSelectionResetRequiered;

                    // remove event handler
                    timelineItem.ItemRightClickedEvent -= OnItemRightClickedEvent;

                    // clear list
                    timelineItems.Value.Remove(timelineItem);
                }
                // Empty day groups are removed so no blank day remains on the timeline.
                if (timelineItems.Value.Count == 0)
                {
                    ItemsDataStructure.Remove(timelineItems.Key);
                }
            }
        }

        /// <summary>
        /// Creates a context menu for TimelineItemViewModelBase in ItemImages
        /// </summary>
        /// <param name="sender">"sender"}</param>
        /// <param name="args">"args"}</param>
        void OnItemRightClickedEvent(object sender, FenterixValueEventArgs<TimelineItemViewModelBase> args)
        {
            var item = args.Value as TimelineSessionItemViewModel;
            if (item == null) return;

            // create a context menu based on the right mouse button
            var contextMenu = new ContextMenu();
            var menuItem = new MenuItem { Header = Resources.MenuItem_DeleteSession };
            // The lambda captures this item, so the entry deletes the session that was
            // right-clicked, not the current selection.
            menuItem.Click += (o, eventArgs) => DeleteSession(item.MediaSessionSummary);
            contextMenu.Items.Add(menuItem);

            // Opens at the mouse position since no placement target is set.
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;

            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Deletes the session that was selected
        /// </summary>
        /// <param name="session">session</param>
        private void DeleteSession(MediaSessionSummary session)
        {
            // delete
            _mediaSessionPersistenceGateway.DeleteSession(session.Guid);
            // Listeners drop their reference to a session summary before the list is rebuilt
            // without the deleted session.
            ReleaseSessionSummaryEvent();

            // refresh
            GenerateDataStructure();

            // switch back if no sessions remaining
            if (CoverflowsCount.Equals(0))
            {
                // When the last session is deleted the session view is left, as there is nothing
                // to show.
                SwitchBackToMediaViewEvent();
            }
        }

        /// <summary>
        /// Updated the session info
        /// </summary>
        /// <param name="guid">sessionguid</param>
        private void UpdateSessionInfo(Guid guid)
        {
            // guard for safety
            if (_patientManager.CurrentPatientModel == null) return;

            // Single throws if no item or more than one has this Guid, and the cast throws if any
            // item is not a session item; the null check below only covers the as-conversion.
            TimelineSessionItemViewModel sessionViewModelToBeUpdated =
                ItemsDataStructure.Values.SelectMany(x => x)
                    .Single(x => ((TimelineSessionItemViewModel) x).MediaSessionSummary.Guid.Equals(guid)) as
                    TimelineSessionItemViewModel;

            if (sessionViewModelToBeUpdated == null) return;

            // Single throws unless exactly one stored session has the Guid, so the null check
            // after it only guards a null element in the returned list.
            MediaSessionSummary newSession =
                _mediaSessionPersistenceGateway.GetSessionsForPatient(_patientManager.CurrentPatientModel.Guid, false)
                    .Single(x => x.Guid.Equals(guid));

            if (newSession == null) return;

            // update visuals
            sessionViewModelToBeUpdated.MediaSessionSummary = newSession;

            // Call the event so that the other parts of the ui, that are using the fixed session summary are also updated
            UpdateFixedSessionSummaryEvent(this, new FenterixValueEventArgs<MediaSessionSummary>(newSession));
        }
    }
}
