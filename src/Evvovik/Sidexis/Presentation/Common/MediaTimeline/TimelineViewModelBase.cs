using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using VelnoLin.Business.FindingManagement.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// The base implementation of a timeline view model.
    /// </summary>
    public abstract class TimelineViewModelBase : NotifyPropertyChangedBase, ITimelineViewModelBase
    {
        private readonly INotificationClient _notificationClient;
        private readonly ObservableCollection<IWorkstationItemViewModel> _workstationItems = new ObservableCollection<IWorkstationItemViewModel>();
        private readonly ObservableCollection<ITimelineItemViewModelBase> _selectedItems = new ObservableCollection<ITimelineItemViewModelBase>();
        private readonly ChangeActionList<ICoverflowViewModel> _coverflows;
        private readonly Dictionary<DateTime, List<TimelineItemViewModelBase>> _itemsDataStructure = new Dictionary<DateTime, List<TimelineItemViewModelBase>>();
        private readonly IFindingManager _findingManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IFenterixFeatureInfo _fenterixFeatureInfo;
        private readonly IImageRepository _imageRepository;
        private OpenMediaViewModel _openMediaViewModel;
        private bool _isGenerating;

        /// <summary>
        /// Is raised when the coverflow structure changes.
        /// </summary>
        public event Action CoverflowStructureChanged = () => { };

        /// <summary>
        /// Empty constructor for setter injection.
        /// </summary>
        protected TimelineViewModelBase()
        {
        }

        /// <summary>
        /// The constructor of the base timeline view model.
        /// </summary>
        /// <param name="imageRepository"></param>
        /// <param name="fenterixFeatureInfo">Provides information about the runntimeEnvironment which was determined by the environment initializer.</param>
        /// <param name="notificationClient"></param>
        /// <param name="findingManager">The client accessing the sidexis server..</param>
        /// <param name="mediaDescriptorNameResolver"></param>
        protected TimelineViewModelBase(IImageRepository imageRepository, IFenterixFeatureInfo fenterixFeatureInfo, INotificationClient notificationClient, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver) : this()
        {
            _imageRepository = imageRepository;
            _fenterixFeatureInfo = fenterixFeatureInfo;
            _findingManager = findingManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _notificationClient = notificationClient;
            // Every add, remove or clear on the list raises CoverflowStructureChanged; inside a
            // bulk change it is raised once for the whole batch.
            _coverflows = new ChangeActionList<ICoverflowViewModel>(() => CoverflowStructureChanged());
            _isGenerating = false;
        }

        /// <summary>
        /// A list of the selected timeline items, independent of the timeline item IsPreviewed state.
        /// </summary>
        public ObservableCollection<ITimelineItemViewModelBase> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>
        /// The OpenMediaUC view model.
        /// This view model is used to load data into specific workspaces.
        /// </summary>
        public OpenMediaViewModel OpenMediaViewModel
        {
            get { return _openMediaViewModel; }
            set
            {
                if (_openMediaViewModel != value)
                {
                    _openMediaViewModel = value;
                    RaisePropertyChanged(() => OpenMediaViewModel);
                }
            }
        }

        /// <summary>
        /// Builds a customized openText for the current selction of timeline items.
        /// </summary>
        public string OpenButtonText
        {
            get
            {
                if (OpenMediaViewModel == null)
                    return string.Empty;

                // get name of default worksapce
                var matchingWorkspace = OpenMediaViewModel.Phases.First().NewWorkspaces.FirstOrDefault(it => it.IsDefault);

                return BasicResources.Open + " " + (matchingWorkspace == null ? string.Empty : matchingWorkspace.Name);
            }
        }

        /// <summary>
        /// Builds a customized openIcon for the current selction of timeline items.
        /// </summary>
        public Uri OpenButtonIcon
        {
            get
            {
                if (OpenMediaViewModel == null)
                    return null;

                // get icon of default workspace
                var matchingWorkspace = OpenMediaViewModel.Phases.First().NewWorkspaces.FirstOrDefault(it => it.IsDefault);

                // IconResourceKey must be an absolute URI string, or the Uri constructor throws.
                return matchingWorkspace != null ? new Uri(matchingWorkspace.IconResourceKey) : null;
            }
        }

        /// <summary>
        /// Collection of items for the workstation visualization.
        /// </summary>
        public ObservableCollection<IWorkstationItemViewModel> WorkstationItems
        {
            get { return _workstationItems; }
        }

        /// <summary>
        /// The current set of visualized coverflows.
        /// <remarks>
        /// The control related to this view model should bind to the IList, not the IEnumerable!
        /// This avoids the unneccessary <see cref="ChangeActionList{T}"/>-override
        /// <see cref="ChangeActionList{T}.IndexOf(T)"/>.
        /// </remarks>
        /// </summary>
        public IEnumerable<ICoverflowViewModel> Coverflows
        {
            get { return _coverflows; }
        }

        /// <summary>
        /// The count of the current set of visualized coverflows.
        /// </summary>
        public int CoverflowsCount
        {
            get { return _coverflows.Count; }
        }

        /// <summary>
        /// The client accessing the sidexis image repository.
        /// </summary>
        public IImageRepository ImageRepository
        {
            get { return _imageRepository; }
        }

        /// <summary>
        /// The client accessing the sidexis server.
        /// </summary>
        protected IFindingManager FindingManager
        {
            get { return _findingManager; }
        }

        /// <summary>
        /// Service to resolve name of a media intance
        /// </summary>
        protected IMediaDescriptorNameResolver MediaDescriptorNameResolver
        {
            get { return _mediaDescriptorNameResolver; }
        }

        /// <summary>
        /// Provides information about the runntimeEnvironment which was determined by the environment initializer.
        /// </summary>
        protected IFenterixFeatureInfo FenterixFeatureInfo
        {
            get { return _fenterixFeatureInfo; }
        }

        protected INotificationClient NotificationClient
        {
            get { return _notificationClient; }
        }

        /// <summary>
        /// Data structure which maps all visible items bysed on dates.
        /// </summary>
        protected Dictionary<DateTime, List<TimelineItemViewModelBase>> ItemsDataStructure
        {
            get { return _itemsDataStructure; }
        }

        /// <summary>
        /// Accessor to the inner coverflow list.
        /// </summary>
        /// <param name="index">The current index.</param>
        /// <returns>The coverflow at specific index.</returns>
        public ICoverflowViewModel GetCoverflowAt(int index)
        {
            return _coverflows[index];
        }

        /// <summary>
        /// Method to get coverflow at index relative to a 'currentCoverflow'.
        /// </summary>
        /// <param name="currentCoverflow"></param>
        /// <param name="multiplier"></param>
        /// <returns></returns>
        public ICoverflowViewModel TryGetCoverflowRelativeTo(ICoverflowViewModel currentCoverflow, int multiplier)
        {
            // IndexOf gives -1 for an unknown coverflow, so -1 + 1 would wrongly land on index 0;
            // the Contains check below rules that out. Example: current at index 2, multiplier -1,
            // result is index 1.
            var index = _coverflows.IndexOf(currentCoverflow) + multiplier;

            // overflow check
            if (_coverflows.Contains(currentCoverflow) && index >= 0 && CoverflowsCount > index)
                return _coverflows[index];

            return null;
        }

        /// <summary>
        /// Generates the timeline structure of this view model.
        /// </summary>
        public void GenerateDataStructure()
        {
            // Subclasses decide here whether a rebuild is needed at all; the guard below only
            // blocks re-entrant calls made from inside GenerateSpecificDataStructure.
            if (!IsNecessaryToGenerateDataStructrue())
                return;

            // if the generation was currently started - do nothing
            if (_isGenerating)
                return;

            _isGenerating = true;

            // generate data structure
            GenerateSpecificDataStructure();

            _isGenerating = false;

            // generate Visualization Structure
            UpdateVisualizationDataStructure();

            FinishGenerateDataStructure();
        }

        /// <summary>
        /// Deselects all selected items.
        /// </summary>
        public void DeselectAll()
        {
            foreach (var coverflow in _coverflows)
                foreach (var item in coverflow.Items)
                    item.IsPreviewed = false;

            // Passing a null value means no item is exempt, so every selected item is deselected.
            OnImagePresenterTotalSelectionResetRequiered(null, new FenterixValueEventArgs<TimelineItemViewModelBase>(null));
        }

        /// <summary>
        /// Handler to react on selection reset causes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnImagePresenterTotalSelectionResetRequiered(object sender, FenterixValueEventArgs<TimelineItemViewModelBase> e)
        {
            // ToList copies the collection first, because setting IsSelected to false can call
            // OnItemSelectionChanged, which removes from _selectedItems during the loop.
            foreach (var selectedItem in _selectedItems.ToList())
                // if the selectedItem is not the item belonging to the ImagePresenter that was just selected, set IsSelected to false
                if (e.Value != selectedItem)
                    selectedItem.IsSelected = false;
        }

        /// <summary>
        /// Keeps WorkstationItems and _selectedItems in step, one workstation item per selected
        /// item. A duplicate selected event adds a second entry, while a deselect removes only the
        /// first matching workstation item.
        /// </summary>
        protected void OnItemSelectionChanged(object sender, FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            // if the item is selected, create a mapping item for the workstation icons and save the item in the selectedItemList
            if (e.IsSelected)
            {
                WorkstationItems.Add(new WorkstationItemViewModel(e.Item));
                _selectedItems.Add(e.Item);
            }
            // if the item is deselected, remove the mapping item from the workstation and remove it from the selectedItemList
            else
            {
                IWorkstationItemViewModel workstationItem = null;
                foreach (var potentialWorkstationItem in WorkstationItems)
                    if (potentialWorkstationItem.Data == e.Item)
                    {
                        workstationItem = potentialWorkstationItem;
                        break;
                    }
                // Deselecting an item that never had a workstation item is tolerated and only
                // removes it from the selection.
                if (workstationItem != null)
                    WorkstationItems.Remove(workstationItem);
                _selectedItems.Remove(e.Item);
            }
            // Text and icon depend only on the default workspace, but both are refreshed on every
            // selection change.
            RaisePropertyChanged(() => OpenButtonText);
            RaisePropertyChanged(() => OpenButtonIcon);
        }

        /// <summary>
        /// Updates the visualized data structure when the data structure is changed.
        /// </summary>
        protected void UpdateVisualizationDataStructure()
        {
            var filteredItems = GetFilteredItems();
            var dateKeys = filteredItems.Keys.ToList();

            // sorts the dictionary keys, so that the dictionary is always in descending temporal order
            dateKeys.Sort((dateTime1, dateTime2) => -dateTime1.CompareTo(dateTime2));

            // The bulk change collapses the clear and all adds into one structure change
            // notification instead of one per coverflow.
            using (_coverflows.BeginBulkChange())
            {
                _coverflows.Clear();

                var uniqueDates = new List<string>();
                var cfIndex = 0;

                foreach (var item in dateKeys)
                {
                    // cfIndex is the coverflow's position in the descending order, with 0 for the
                    // newest date.
                    var cf = new CoverflowViewModel(filteredItems[item], item, cfIndex);
                    _coverflows.Add(cf);
                    cfIndex++;

                    var dateDeltaText = GetTimeDifference(cf.Date);

                    // if the new created coverflow has another date title than the existing ones, save the new date title, otherwise replace the date title with empty string
                    if (uniqueDates.All(uniqueDate => !uniqueDate.Equals(dateDeltaText)))
                    {
                        cf.DateDeltaLocalizedText = dateDeltaText;
                        uniqueDates.Add(dateDeltaText);
                    }
                    else
                    {
                        cf.DateDeltaLocalizedText = string.Empty;
                    }
                }
            }
        }

        protected abstract bool IsNecessaryToGenerateDataStructrue();

        protected abstract void GenerateSpecificDataStructure();

        protected abstract void FinishGenerateDataStructure();

        protected abstract Dictionary<DateTime, List<TimelineItemViewModelBase>> GetFilteredItems();

        /// <summary>
        /// The text is relative to the current time, so it changes when the visualization is
        /// rebuilt later.
        /// </summary>
        private static string GetTimeDifference(DateTime dateTime)
        {
            return dateTime.GetPeriodUntilNow();
        }
    }
}
