/*
 * Shows media summary containers on a timeline grouped by calendar day, filters them by anatomic
 * region and by groups of media classifications, and keeps each item's data, brushes and lock
 * state current. Assigning ItemsSource or calling UpdateItemsFromItemsSource calls the inherited
 * GenerateDataStructure. The overrides here share _itemsList: IsNecessaryToGenerateDataStructrue
 * fills it, GenerateSpecificDataStructure reads it, and FinishGenerateDataStructure stores it as
 * the last refreshed list and then clears it. Media and finding notifications queue guids or media
 * ids into two locked sets and call a timeout runner. That runner was created with
 * UpdateMediaItemState, which drains the sets, fetches fresh summaries and reattaches them on the
 * UI dispatcher.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineMediaViewModel : TimelineViewModelBase
    {
        #region Members

        /// <summary>
        /// Media guids waiting to be refreshed. Being a set, it keeps one entry per media however
        /// many notifications arrive for it before the next drain. It is locked on every access,
        /// because the notification handlers and UpdateMediaItemState both touch it.
        /// </summary>
        private readonly HashSet<Guid> _mediaGuidsToUpdate = new HashSet<Guid>();
        /// <summary>
        /// Media ids taken from finding notifications. UpdateMediaItemState maps them to guids
        /// through the media manager before merging them with _mediaGuidsToUpdate.
        /// </summary>
        private readonly HashSet<int> _mediaIdToUpdate = new HashSet<int>();
        private readonly ISiteManager _siteManager;
        /// <summary>
        /// Created with UpdateMediaItemState as its action. Each notification handler calls
        /// Run(false) after queueing keys, so one run can process keys from several notifications.
        /// </summary>
        private readonly TimeoutRunner _mediaUpdateRunner;
        private readonly IMediaManager _mediaManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly MediaLockPool _mediaLockPool;
        /// <summary>
        /// The last value assigned to ItemsSource. It is only read when a regeneration takes a
        /// snapshot into _itemsList.
        /// </summary>
        private IEnumerable<IMediaSummaryContainer> _itemsSource;
        /// <summary>
        /// Set while UpdateItemsFromItemsSource clears the region filter, so that
        /// FilterItemsChanged does not rebuild the visualization for each removed region.
        /// </summary>
        private bool _isFilterSyncDisabled;
        /// <summary>
        /// Snapshot of ItemsSource for the current generation. It is non-null only between
        /// IsNecessaryToGenerateDataStructrue and FinishGenerateDataStructure.
        /// </summary>
        private IList<IMediaSummaryContainer> _itemsList;
        private readonly ObservableCollection<IAnatomicRegion> _filter = new ObservableCollection<IAnatomicRegion>();
        /// <summary>
        /// The snapshot from the previous finished generation. An unchanged source is detected by
        /// comparing against it element by element.
        /// </summary>
        private IList<IMediaSummaryContainer> _itemsSinceLastRefresh = new List<IMediaSummaryContainer>();

        /// <summary>
        /// Built lazily by the MediaClassifications getter and reused after that.
        /// </summary>
        private ObservableCollection<MediaClassificationToDisplay> _mediaClassifications = null;

        /// <summary>
        /// The classification groups the user selected. An empty collection means no classification
        /// filtering.
        /// </summary>
        private readonly ObservableCollection<MediaClassificationToDisplay> _selectedmediaClassifications  = new ObservableCollection<MediaClassificationToDisplay>();

        /// <summary>
        /// Initialized with an empty handler so it can be raised without a null check.
        /// </summary>
        internal event EventHandler BrushesUpdated = (sender, args) => { };

        #endregion Members

        #region Constructor

        public TimelineMediaViewModel(IImageRepository imageRepository, MediaLockPool mediaLockPool, IFenterixFeatureInfo fenterixFeatureInfo, IUIDispatcherContext dispatcherContext, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, ISiteManager siteManager, IMediaManager mediaManager, INotificationClient notificationClient, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, TimeoutRunnerFactory timeoutRunnerFactory)
            : base(imageRepository, fenterixFeatureInfo, notificationClient, findingManager, mediaDescriptorNameResolver)
        {
            _mediaLockPool = mediaLockPool;
            _dispatcherContext = dispatcherContext;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaSummaryGateway = mediaSummaryGateway;
            // Registers UpdateMediaItemState as the runner's action. The two numbers are passed to
            // the factory exactly as written here.
            _mediaUpdateRunner = timeoutRunnerFactory.Create(UpdateMediaItemState, 500, 5000);

            // Lock pool events can be raised off the UI thread, so UpdateLockState is queued on
            // the dispatcher instead of being called directly.
            _mediaLockPool.LocksUpdated += (sender, eventArgs) =>
            {
                _dispatcherContext.BeginInvoke(new Action(UpdateLockState));
            };

            // Each media handler below follows the same pattern: add the affected guids under the
            // lock, then call the runner. Nothing is refreshed synchronously inside the handler.
            notificationClient.RegisterFor<PreviewImageGeneratedNotification>(
                n =>
                {
                    lock (_mediaGuidsToUpdate)
                    {
                        _mediaGuidsToUpdate.Add(n.MediaGuid);
                    }
                    _mediaUpdateRunner.Run(false);
                });

            notificationClient.RegisterFor<VelnoLin.Data.Notifications.Dto.V1.Media.MediaChangedNotification>(
                n =>
                {
                    lock (_mediaGuidsToUpdate)
                    {
                        _mediaGuidsToUpdate.Add(n.MediaGuid);
                    }
                    _mediaUpdateRunner.Run(false);
                });

            // Deleted and hidden media take the same refresh path as changed media. No item is
            // removed here.
            notificationClient.RegisterFor<MediaDeleteNotification>(
                n =>
                {
                    lock (_mediaGuidsToUpdate)
                    {
                        _mediaGuidsToUpdate.AddRange(n.MediaList);
                    }
                    _mediaUpdateRunner.Run(false);
                });

            notificationClient.RegisterFor<HideMediaNotification>(
                n =>
                {
                    lock (_mediaGuidsToUpdate)
                    {
                        _mediaGuidsToUpdate.AddRange(n.MediaList);
                    }
                    _mediaUpdateRunner.Run(false);
                });

            notificationClient.RegisterFor<VelnoLin.Data.Notifications.Dto.V1.Finding.FindingNotification>(n =>
            {
                // Findings without an associated media are ignored, and the runner is not
                // triggered for them.
                if (n.Dto.AssociatedMediaId.HasValue)
                {
                    lock (_mediaIdToUpdate)
                    {
                        _mediaIdToUpdate.Add(n.Dto.AssociatedMediaId.Value);
                    }
                    _mediaUpdateRunner.Run(false);
                }
            });

            // The guard skips the lock and the runner call when the move carries no guids.
            notificationClient.RegisterFor<MediaMovedNotification>(n =>
            {
                if (n.MediaBaseGuids.IsNotNullOrEmpty())
                {
                    lock (_mediaGuidsToUpdate)
                    {
                        _mediaGuidsToUpdate.AddRange(n.MediaBaseGuids);
                    }
                    _mediaUpdateRunner.Run(false);
                }
            });

            _siteManager = siteManager;
            _mediaManager = mediaManager;

            // The region filter and the classification filter share one handler, so a change to
            // either one rebuilds the visualization.
            _filter.CollectionChanged += FilterItemsChanged;


            _selectedmediaClassifications.Clear();
            _selectedmediaClassifications.CollectionChanged += FilterItemsChanged;
        }

        #endregion Constructor

        #region Properties

        public IList<IAnatomicRegion> Filter
        {
            get { return _filter; }
        }

        public IList<MediaClassificationToDisplay> MediaClassifications
        {
            get
            {
                // The list is created on first access and then cached, so every caller sees the
                // same entry instances. MediaClassificationFilter is expected to contain those
                // same instances.
                return _mediaClassifications ?? (_mediaClassifications = GetDisplayableMediaClassifications());
            }
        }

        public IList<MediaClassificationToDisplay> MediaClassificationFilter
        {
            get { return _selectedmediaClassifications; }
        }

        public IEnumerable<IMediaSummaryContainer> ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            set
            {
                _itemsSource = value;
                    // Every assignment starts a regeneration. When the new content equals the last
                    // refreshed list, IsNecessaryToGenerateDataStructrue returns false, so nothing
                    // changes.
                    GenerateDataStructure();
             
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Updates the items from items source.
        /// </summary>
        public void UpdateItemsFromItemsSource()
        {
            // Only the region filter is cleared here. Selected classification groups stay active.
            if (_filter.IsNotNullOrEmpty())
            {
                // Suppresses FilterItemsChanged while clearing, so the single
                // GenerateDataStructure below does the rebuild.
                _isFilterSyncDisabled = true;
                _filter.Clear();
                _isFilterSyncDisabled = false;
            }

            GenerateDataStructure();
        }

        /// <summary>
        /// Gets the filtered items.
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<DateTime, List<TimelineItemViewModelBase>> GetFilteredItems()
        {
            Dictionary<DateTime, List<TimelineItemViewModelBase>> retVal = new Dictionary<DateTime, List<TimelineItemViewModelBase>>();

            // Union of the classifications of every selected group. For example, selecting the Pan
            // and Ceph groups gives ExtraoralXRayOPG plus the four ceph classifications. A photo
            // item then fails the check below and is skipped.
            var allowedAttachmentClassificationsForFilter = new List<MediaClassification>();

            foreach (var filterValue in MediaClassificationFilter)
            {
                allowedAttachmentClassificationsForFilter.AddRange(filterValue.MappedMediaClassifications);
            }

            foreach (var timelineItems in ItemsDataStructure.Values)
            {
                foreach (var timelineItem in timelineItems)
                {
                    // With no classification group selected the list is empty, and every item
                    // passes this stage.
                    if (allowedAttachmentClassificationsForFilter.Count > 0)
                    {
                        // exclude if type does not fit to filter criteria
                        if (allowedAttachmentClassificationsForFilter.Contains(timelineItem.MediaClassification) == false)
                        {
                            continue;
                        }
                    }

                    // An empty region filter lets every item through. Otherwise the item needs at
                    // least one anatomic region whose name matches a selected region's
                    // LogicalName.
                    var inFilter = _filter == null || _filter.Any() == false;
                    if (_filter != null)
                    {
                        foreach (IAnatomicRegion region in _filter)
                        {
                            if (timelineItem.AnatomicRegions.Contains(region.LogicalName))
                            {
                                inFilter = true;
                                break;
                            }
                        }
                    }

                    if (!inFilter)
                        continue;

                    // Items are regrouped by the date part of DateTimeToSortBy, so items at 09:00
                    // and 17:30 on the same day fall into one bucket.
                    if (retVal.ContainsKey(timelineItem.DateTimeToSortBy.Date))
                    {
                        retVal[timelineItem.DateTimeToSortBy.Date].Add(timelineItem);
                    }
                    else
                    {
                        retVal.Add(timelineItem.DateTimeToSortBy.Date, new List<TimelineItemViewModelBase> { timelineItem });
                    }
                }
            }

            return retVal;
        }

        protected override bool IsNecessaryToGenerateDataStructrue()
        {
            // A null source is treated as an empty list, so an empty source still clears the
            // timeline.
            _itemsList = _itemsSource == null ? new List<IMediaSummaryContainer>() : _itemsSource.ToList();

            // SequenceEqual compares by position and element equality. The same items in a
            // different order therefore count as changed and cause a regeneration.
            if (_itemsList.SequenceEqual(_itemsSinceLastRefresh))
                return false;

            // For an empty source, the empty list is recorded at once as the last refreshed list.
            if (_itemsList.Count == 0)
            {
                RemoveTimelineItems(_itemsList); // clean up ItemsDataStructure
                _itemsSinceLastRefresh = _itemsList;
            }

            // Removes every existing item that has no match in the new list. Items that remain
            // keep their view model and its selection state.
            RemoveTimelineItems(_itemsList);

            return true;
        }

        protected override void GenerateSpecificDataStructure()
        {
            foreach (var timelineItem in _itemsList)
            {
                // Skips null entries and entries already present, matching the container's Id
                // against Key and its Guid against AttachedDataGuid. Only containers not yet shown
                // get a new view model.
                if (timelineItem == null ||
                    ItemsDataStructure.SelectMany(i => i.Value).Any(l => l.Key == timelineItem.Info.Id && l.AttachedDataGuid == timelineItem.Info.Guid))
                {
                    continue;
                }

                var imagePresenter = new TimelineMediaItemViewModel(
                    LoggerService.GetInstance(),
                    timelineItem,
                    FenterixFeatureInfo,
                    FindingManager,
                    MediaDescriptorNameResolver,
                    _siteManager,
                    ImageRepository);

                // A new item starts locked when the pool locks all media or lists this guid. Later
                // pool changes are applied by UpdateLockState.
                imagePresenter.IsLocked = _mediaLockPool.AllMediaLocked || _mediaLockPool.LockedMedia.Contains(timelineItem.Info.Guid);
                // These subscriptions are removed in RemoveTimelineItems when the item leaves the
                // timeline.
                imagePresenter.ItemSelectedEvent += OnItemSelectionChanged;
                imagePresenter.TotalSelectionResetRequieredEvent += OnImagePresenterTotalSelectionResetRequiered;

                DateTime date = imagePresenter.DateTimeToSortBy.Date;

                if (ItemsDataStructure.ContainsKey(date))
                {
                    ItemsDataStructure[date].Add(imagePresenter);
                }
                else
                {
                    ItemsDataStructure.Add(date, new List<TimelineItemViewModelBase> { imagePresenter });
                }
            }
        }
        protected override void FinishGenerateDataStructure()
        {
            // Kept for the next comparison in IsNecessaryToGenerateDataStructrue. Nulling
            // _itemsList means GenerateSpecificDataStructure has nothing to read until a new
            // snapshot is taken.
            _itemsSinceLastRefresh = _itemsList;
            _itemsList = null;
        }

        /// <summary>
        /// Updates the state of the media item.
        /// </summary>
        private void UpdateMediaItemState()
        {
            List<int> mediaIdCopy;
            lock (_mediaIdToUpdate)
            {
                // Copying and clearing inside the lock means keys that arrive during the remaining
                // work stay queued for the next run instead of being lost.
                mediaIdCopy = _mediaIdToUpdate.ToList();
                _mediaIdToUpdate.Clear();
            }

            List<Guid> mediaGuidCopy;
            lock (_mediaGuidsToUpdate)
            {
                mediaGuidCopy = _mediaGuidsToUpdate.ToList();
                _mediaGuidsToUpdate.Clear();
            }

            // Finding ids become guids and join the media guids. Distinct drops a guid that was
            // queued by both routes.
            var totalList = _mediaManager.GetGuidsByKeys(mediaIdCopy).Concat(mediaGuidCopy).Distinct();

            var guidsList = totalList.ToList();

            UpdateMediaItemStateByGuids(guidsList);
        }

        #region Event Handler

        /// <summary>
        /// Filters the items changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="notifyCollectionChangedEventArgs">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void FilterItemsChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Nothing happens while the flag is set. Otherwise the visualization is rebuilt and
            // bindings on MediaClassificationFilter are notified.
            if (!_isFilterSyncDisabled)
            {
                UpdateVisualizationDataStructure();
                RaisePropertyChanged(() => MediaClassificationFilter);
            }
        }
        #endregion Event Handler
        /// <summary>
        /// Removes the time line items.
        /// </summary>
        /// <param name="newItemsList">The new items list.</param>
        private void RemoveTimelineItems(IList<IMediaSummaryContainer> newItemsList)
        {
            // Walks the date buckets and their items from the end, so removing an entry does not
            // shift the indices still to be visited.
            for (int i = ItemsDataStructure.Count - 1; i >= 0; i--)
            {
                var item = ItemsDataStructure.ElementAt(i);

                for (int j = item.Value.Count - 1; j >= 0; j--)
                {
                    var timelineItemViewModel = item.Value[j];

                    // An item survives only if a new container matches both its Id and its Guid.
                    if (!newItemsList.Any(
                        newItem => newItem.Info.Id == timelineItemViewModel.Key && newItem.Info.Guid == timelineItemViewModel.AttachedDataGuid)
                        )
                    {
                        // Deselects before removal, so the item does not leave the timeline still
                        // selected.
                        if (timelineItemViewModel.IsSelected)
                        {
                            timelineItemViewModel.IsSelected = false;
                        }

                        // Detaching these handlers stops a removed item from reporting selection
                        // changes to this view model.
                        timelineItemViewModel.ItemSelectedEvent -= OnItemSelectionChanged;
                        timelineItemViewModel.TotalSelectionResetRequieredEvent -= OnImagePresenterTotalSelectionResetRequiered;

                        item.Value.Remove(timelineItemViewModel);
                    }
                }

                // Drops date buckets that lost all their items, so empty days do not remain in
                // ItemsDataStructure.
                if (item.Value.Count == 0)
                {
                    ItemsDataStructure.Remove(item.Key);
                }
            }
        }


        /// <summary>
        /// Updates the state of the media items by their guids.
        /// </summary>
        /// <param name="guidList">The media guids.</param>
        private void UpdateMediaItemStateByGuids(IEnumerable<Guid> guidList)
        {
            List<TimelineItemViewModelBase> imagePresenters;

            // The presenters are copied under the lock, and the rest of the method works on that
            // copy.
            lock (ItemsDataStructure)
            {
                imagePresenters = ItemsDataStructure.Values.SelectMany(it => it).ToList();
            }

            // Keeps only guids of media currently on the timeline. Queued guids for media that are
            // not shown cause no fetch.
            var tempGuidList = imagePresenters.Select(it => it.AttachedDataGuid).Intersect(guidList).ToList();

            // When none of the queued media is shown, no summaries are requested and no UI work is
            // queued.
            if (!tempGuidList.Any()) return;

            // we need them on the UI-Thread
            var mediaSummarySet = _mediaSummaryGateway.GetSummarySet(tempGuidList);

            // Summaries are fetched and built on the calling thread. Only applying them to the
            // view models runs on the dispatcher.
            var container = _mediaSummaryContainerBuilder.BuildContainer(mediaSummarySet, true).ToList();

            _dispatcherContext.BeginInvoke(new Action(() =>
            {
                bool somethingChanged = false;

                foreach (var imageViewModel in imagePresenters)
                {
                    // Looks up the rebuilt container for each presenter by guid. Presenters
                    // without a container are left untouched.
                    var datum = container.FirstOrDefault(it => it.Info.Guid == imageViewModel.AttachedDataGuid);

                    if (datum != null)
                    {
                        // Only TimelineMediaItemViewModel receives the new data. Any matched
                        // presenter is still flagged for a brush update.
                        var imagePresenter = imageViewModel as TimelineMediaItemViewModel;
                        if (imagePresenter != null) imagePresenter.AttachData(datum);
                        imageViewModel.BrushUpdateRequired = true;
                        somethingChanged = true;
                    }
                }

                // Raised once per batch, and only when at least one presenter matched.
                if (somethingChanged)
                    BrushesUpdated(this, EventArgs.Empty);
            }));
        }

        /// <summary>
        /// Updates the state of the lock.
        /// </summary>
        private void UpdateLockState()
        {
            foreach (var attachments in ItemsDataStructure.Values)
            {
                foreach (var attachment in attachments)
                {
                    // A media counts as locked when the pool locks all media or lists its guid.
                    // This is the same rule used when an item is created.
                    bool isMediaLocked = _mediaLockPool.AllMediaLocked || _mediaLockPool.LockedMedia.Contains(attachment.AttachedDataGuid);

                    // Brushes are rebuilt only for items whose lock flag actually flipped, so
                    // unchanged items do not reload their preview image.
                    if (attachment.IsLocked != isMediaLocked)
                    {
                        attachment.IsLocked = isMediaLocked;
                        BitmapImage bitmapImageSource = null;

                        bitmapImageSource = ImageRepository.GetPreviewImage(attachment.PreviewImagePath);
                        var brushes = TimelineBrushGenerator.Generate(attachment, bitmapImageSource, false);
                        attachment.SetBrushes(brushes);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the displayable media classifications.
        /// </summary>
        /// <returns>A list of <see cref="MediaClassificationToDisplay"/>.</returns>
        private ObservableCollection<MediaClassificationToDisplay> GetDisplayableMediaClassifications()
        {
            // Each entry pairs a localized label with the classifications it stands for. Selecting
            // several entries unions their classifications in GetFilteredItems.
            return new ObservableCollection<MediaClassificationToDisplay>()
            {
                new MediaClassificationToDisplay()
                {
                     LocalizedName = Resources.Timeline_ClassificationLabel_3D,
                     MappedMediaClassifications = new List<MediaClassification>()
                     {
                         MediaClassification.Model
                     }
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Pan,
                    MappedMediaClassifications = new List<MediaClassification>(){MediaClassification.ExtraoralXRayOPG}
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_IO,
                    MappedMediaClassifications = MediaClassificationSets.GetIntraoralXRaySet()
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Ceph,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.ExtraoralXRayCephLateral,
                        MediaClassification.ExtraoralXRayCephAP,
                        MediaClassification.CephVolume,
                        MediaClassification.ExtraoralXRayCephPA
                    }
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Photo,
                    MappedMediaClassifications = MediaClassificationSets.GetPhotoSet()
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Plan,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.FindingBase
                    }
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_ViewSet,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.ViewSet
                    }
                },
                new MediaClassificationToDisplay()
                {
                    LocalizedName = Resources.Timeline_ClassificationLabel_Other,
                    MappedMediaClassifications = new List<MediaClassification>()
                    {
                        MediaClassification.File,
                        MediaClassification.PatientPicture,
                        MediaClassification.Document,
                        MediaClassification.Virtuo,
                        MediaClassification.PanoramaOverview,
                        MediaClassification.AWS,
                        MediaClassification.Evvovik,
                        MediaClassification.Video,
                        MediaClassification.ClinCheck,
                        MediaClassification.PanoramaSplitScreen,
                        MediaClassification.Dolphin3DReport,
                        MediaClassification.StructuredLight,
                        MediaClassification.RayXarm,
                        MediaClassification.MediaTag,
                        MediaClassification.Void
                    }
                }
            };
        }

        #endregion Methods
    }
}
