/*
 * View model behind a media import screen: it holds the list of candidate items, lets the user
 * assign patients and acknowledge duplicates, and hands the final selection to ImportController.
 * Incoming IMediaImportItem objects are wrapped in MediaImportItemViewModel instances by
 * UpdateImportItems, which then reruns the duplicate check and refreshes each item's issue state.
 * Task runner state events open and close a progress sequence, and after each run the duplicate
 * check runs again. The import command's CanExecute check also refreshes the limit and warning
 * texts, so those texts follow every command requery. StartImport and CancelImport both empty
 * MediaImportItems, leaving the list ready for a new selection.
 */
namespace Evvovik.ImportModule
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    using Business.Import.Contracts;
    using Business.Import.Contracts.Events;
    using Evvovik.ImportModule.MediaImport;
    using Evvovik.ImportModule.SelectFiles;
    using Evvovik.ImportModule.StateMachine;

    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Resources;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;

    using Resources.Properties;

    using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

    public class ImportViewModel : ViewModelBase
    {
        /// <summary>
        /// Creates a fresh progress sequence for each operation; callers own and dispose what it
        /// returns.
        /// </summary>
        private readonly Func<IProgressSequence> progressSequenceFactory;
        private readonly IFenterixEventAggregator eventAggregator;
        private readonly IDuplicateChecker duplicateChecker;
        private readonly IImageRepository imageRepository;
        /// <summary>
        /// Backing field read by the patient reassignment and duplicate acknowledgement methods to
        /// find the current item when a change applies to one item only.
        /// </summary>
        private MediaImportItemViewModel selectedMediaImportItem;
        private ObservableCollection<MediaImportItemViewModel> mediaImportItems;
        private readonly IGrayScaleAdjusterCapability grayScaleAdjuster;
        private ISelectFilesModel selectFilesModel;
        private readonly IMediaFactory mediaFactory;
        private readonly IUserInputController userInputController;
        private ILayoutManager layoutManager;
        private string maximumNumberOfFilesReachedText;
        private Visibility maximumNumberOfFilesReachedTextVisibility;
        private IUIDispatcherContext dispatcherContext;
        private ImportController controller;
        /// <summary>
        /// Only non-null while the task runner reports it is running; OnTaskRunnerStateChanged
        /// creates it and later ends, disposes and clears it.
        /// </summary>
        private IProgressSequence progressPublisher;
        private Visibility limitationWarningTextVisibility;
        private string importLimitationWarningText;


        /// <summary>
        /// Initializes a new instance of the <see cref="ImportViewModel"/> class.
        /// </summary>
        public ImportViewModel(
            ImportController controller,
            IFenterixEventAggregator eventAggregator,
            IDuplicateChecker duplicateChecker,
            Func<IProgressSequence> progressSequenceFactory,
            IImageRepository imageRepository,
            IGrayScaleAdjusterCapability grayScaleAdjusterCapability,
            ISelectFilesModel selectFilesModel,
            ILayoutManager layoutManager,
            IMediaFactory mediaFactory,
            IUserInputController userInputController,
            IUIDispatcherContext dispatcherContext)
        {
            this.controller = controller;
            this.dispatcherContext = dispatcherContext;
            this.eventAggregator = eventAggregator;
            this.duplicateChecker = duplicateChecker;
            this.progressSequenceFactory = progressSequenceFactory;
            this.imageRepository = imageRepository;
            this.selectFilesModel = selectFilesModel;
            this.mediaFactory = mediaFactory;
            this.userInputController = userInputController;
            this.grayScaleAdjuster = grayScaleAdjusterCapability;
            this.layoutManager = layoutManager;

            // Each command pairs an action with a guard; RequeryCommands makes the UI re-evaluate
            // the import and cancel guards.
            ImportCommand = new FenterixUICommand(StartImport, CanStartImport);
            CancelCommand = new FenterixUICommand(CancelImport, CanCancelImport);
            SelectMoreItemsCommand = new FenterixUICommand(this.SelectMoreItems, this.CanSelectMoreItems);

            // Both handlers are marshalled to the UI thread because they update bound properties
            // and the observable collection.
            eventAggregator.GetEvent<TaskRunnerStateChanged>().Subscribe(OnTaskRunnerStateChanged, FenterixThreadOption.UIThread);
            eventAggregator.GetEvent<RaiseFileSelectionDialogEvent>().Subscribe(RaiseFileSelectionDialog, FenterixThreadOption.UIThread);

            // Assigned through the property so the binding gets a change notification; the empty
            // array gives SelectedMediaItems a non-null start.
            MediaImportItems = new ObservableCollection<MediaImportItemViewModel>();
            SelectedMediaItems = new object[0];
        }

        /// <summary>
        /// Gets the import command.
        /// </summary>
        /// <value>The import command.</value>
        public FenterixUICommand ImportCommand { get; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public FenterixUICommand CancelCommand { get; }

        /// <summary>
        /// Gets the select more items command.
        /// </summary>
        /// <value>The select more items command.</value>
        public FenterixUICommand SelectMoreItemsCommand { get; private set; }

        /// <summary>
        /// Gets the media import items property.
        /// </summary>
        /// <value>The media import items.</value>
        public ObservableCollection<MediaImportItemViewModel> MediaImportItems
        {
            get => mediaImportItems;
            set
            {
                mediaImportItems = value;
                RaisePropertyChanged(nameof(MediaImportItems));
            }
        }

        public IList SelectedMediaItems { get; set; }

        /// <summary>
        /// Gets or sets the selected media import item.
        /// </summary>
        /// <value>The selected media import item.</value>
        public MediaImportItemViewModel SelectedMediaImportItem
        {
            get => selectedMediaImportItem;
            set
            {
                // Clearing the field before the compare-and-set call means any non-null value
                // differs from the stored one, so reselecting the same item still raises the
                // notification and refreshes its issue state.
                selectedMediaImportItem = null;
                CompareSetRaiseProperty(ref selectedMediaImportItem, value, () => SelectedMediaImportItem);
                value?.UpdateImportItemIssueState();
            }
        }

        public ImportController Controller => controller;

        /// <summary>
        /// Gets a value indicating whether to import duplicates or not.
        /// </summary>
        /// <value><c>true</c> if [import duplicates]; otherwise, <c>false</c>.</value>
        public bool ImportDuplicates => Controller.ImportDuplicatesDefault;

        /// <summary>
        /// Gets a value indicating whether to delete the files or not.
        /// </summary>
        /// <value><c>true</c> if [delete files]; otherwise, <c>false</c>.</value>
        public bool DeleteFiles =>
            Controller.DeleteFilesDefault;

        public string MaximumNumberOfFilesReachedText
        {
            get => maximumNumberOfFilesReachedText;
            set => CompareSetRaiseProperty(ref maximumNumberOfFilesReachedText, value, () => MaximumNumberOfFilesReachedText);
        }

        public Visibility MaximumNumberOfFilesReachedTextVisibility
        {
            get => maximumNumberOfFilesReachedTextVisibility;
            set => CompareSetRaiseProperty(ref maximumNumberOfFilesReachedTextVisibility, value, () => MaximumNumberOfFilesReachedTextVisibility);
        }

        public string ImportLimitationWarningText
        {
            get => importLimitationWarningText;
            set => CompareSetRaiseProperty(ref importLimitationWarningText, value, () => ImportLimitationWarningText);
        }

        public Visibility LimitationWarningTextVisibility
        {
            get => limitationWarningTextVisibility;
            set => CompareSetRaiseProperty(ref limitationWarningTextVisibility, value, () => LimitationWarningTextVisibility);
        }

        public IPatientModel GetCurrentPatientModel()
        {
            return controller.GetCurrentPatientModel();
        }

        /// <summary>
        /// Records how many files are already open before showing the dialog, so the dialog can
        /// take that count into account.
        /// </summary>
        public void RaiseFileSelectionDialog(RaiseFileSelectionDialogEventArgs eventArgs)
        {
            selectFilesModel.NrOfAlreadyOpenedFiles = eventArgs.AlreadyOpenedFiles;
            selectFilesModel.OpenDialog(eventArgs.PreviousView);
        }

        /// <summary>
        /// Assigns the logged-in patient to matching items. With no original patient, every item
        /// matches; otherwise an item matches only if its media patient info has the same last
        /// name, first name and birth date. When applyForAllMedia is false, only items whose file
        /// path equals the selected item's path change. That comparison reads
        /// selectedMediaImportItem, so a selection must exist.
        /// </summary>
        public void ReassignMediaForOriginalPatient(PatientImportInfo? originalPatient, bool applyForAllMedia)
        {
            var loggedIn = GetCurrentPatientModel();
            if (originalPatient == null)
            {
                MediaImportItems?.ForEach(
                    x =>
                    {
                        if (!applyForAllMedia)
                        {
                            // Items with no file path are skipped in single-item mode, because
                            // they cannot be matched by path.
                            if (x.MediaInfo.Filepath == null || !x.MediaInfo.Filepath.Equals(selectedMediaImportItem.MediaInfo.Filepath))
                            {
                                return;
                            }
                        }
                        x.AssignedPatient = loggedIn;
                    });
                return;
            }

            MediaImportItems?.ForEach(
                x =>
                {
                    // Items whose media carries no patient info can never match a given original
                    // patient, so they keep their assignment.
                    if (!x.MediaInfo.PatientInfo.HasValue)
                    {
                        return;
                    }

                    var currentPatient = x.MediaInfo.PatientInfo.Value;
                    if (currentPatient.LastName != originalPatient.Value.LastName)
                    {
                        return;
                    }

                    if (currentPatient.FirstName != originalPatient.Value.FirstName)
                    {
                        return;
                    }

                    if (currentPatient.BirthDate != originalPatient.Value.BirthDate)
                    {
                        return;
                    }

                    if (!applyForAllMedia)
                    {
                        if (x.MediaInfo.Filepath == null || !x.MediaInfo.Filepath.Equals(selectedMediaImportItem.MediaInfo.Filepath))
                        {
                            return;
                        }
                    }
                    x.AssignedPatient = loggedIn;
                });
        }

        /// <summary>
        /// New items are appended to the existing list, not used to replace it. The duplicate check
        /// then runs over the whole list, and every item's issue state is refreshed, including
        /// older items. A newly added file can make an earlier item a duplicate.
        /// </summary>
        public void UpdateImportItems(IList<IMediaImportItem> newItems)
        {
            var itemViewModels = newItems
                .Select(ToMediaImportItemViewModel);
            MediaImportItems.AddRange(itemViewModels);

            UpdateDuplicationState();

            foreach (var mediaImportItem in MediaImportItems)
            {
                mediaImportItem.UpdateImportItemIssueState();
            }
        }

        /// <summary>
        /// Follows the same matching rules as ReassignMediaForOriginalPatient. Instead of changing
        /// the patient, it marks matching items as accepted duplicates and recomputes their issue
        /// state so the UI updates right away.
        /// </summary>
        public void AcknowledgeDuplicateState(PatientImportInfo? originalPatient, bool applyForAllMedia)
        {
            if (originalPatient == null)
            {
                MediaImportItems?.ForEach(
                    x =>
                    {
                        if (!applyForAllMedia)
                        {
                            if (x.MediaInfo.Filepath == null || !x.MediaInfo.Filepath.Equals(selectedMediaImportItem.MediaInfo.Filepath))
                            {
                                return;
                            }
                        }
                        x.SetMediaDuplicationOverride();
                        x.UpdateImportItemIssueState();
                    });
                return;
            }

            MediaImportItems?.ForEach(
                x =>
                {
                    if (!x.MediaInfo.PatientInfo.HasValue)
                    {
                        return;
                    }

                    var currentPatient = x.MediaInfo.PatientInfo.Value;
                    if (currentPatient.LastName != originalPatient.Value.LastName)
                    {
                        return;
                    }

                    if (currentPatient.FirstName != originalPatient.Value.FirstName)
                    {
                        return;
                    }

                    if (currentPatient.BirthDate != originalPatient.Value.BirthDate)
                    {
                        return;
                    }

                    if (!applyForAllMedia)
                    {
                        if (x.MediaInfo.Filepath == null || !x.MediaInfo.Filepath.Equals(selectedMediaImportItem.MediaInfo.Filepath))
                        {
                            return;
                        }
                    }
                    x.SetMediaDuplicationOverride();
                    x.UpdateImportItemIssueState();
                });
        }

        /// <summary>
        /// Wraps one full duplicate check in its own progress sequence. The using block disposes
        /// the sequence even if the checker throws, but in that case PublishEnd is skipped.
        /// </summary>
        public void UpdateDuplicationState()
        {
            using (var progressPublisher = progressSequenceFactory())
            {
                progressPublisher.PublishStart(Evvovik.ImportModule.Resources.Properties.Resources.CheckDuplicatesProgressShortText);

                this.duplicateChecker.PerformCompleteCheck(AsDuplicationCheckable(MediaImportItems));

                progressPublisher.PublishEnd();
            }
        }

        /// <summary>
        /// Returns null for a null input. Otherwise only items with CanImport set are passed on, so
        /// items that cannot be imported never take part in duplicate detection.
        /// </summary>
        private static IMediaImportItem[] AsDuplicationCheckable(IEnumerable<MediaImportItemViewModel> mediaImportItemViewModels)
        {
            if (mediaImportItemViewModels == null)
            {
                return null;
            }

            return (from mediaImportItemViewModel in mediaImportItemViewModels
                    where mediaImportItemViewModel.CanImport
                    select mediaImportItemViewModel).Cast<IMediaImportItem>().ToArray();
        }

        /// <summary>
        /// An item counts as selected only when it can be imported and the user has also ticked it
        /// for import.
        /// </summary>
        private static bool IsSelected(MediaImportItemViewModel item)
        {
            return item.CanImport && item.DoImport;
        }

        private void StartImport()
        {
            // The guard is repeated here because the command can be executed without a prior
            // CanExecute check, and CanStartImport also refreshes the warning texts.
            if (!CanStartImport())
            {
                return;
            }

            RequeryCommands();

            // The original import items are collected into a list before the collection is
            // cleared; afterwards the view models would no longer be reachable.
            var selectedItems = MediaImportItems?
                .Where(IsSelected)
                .Select(mediaImportItemViewModel => mediaImportItemViewModel.MediaImportItemOriginal)
                .ToList();

            MediaImportItems?.Clear();
            Controller.ConfirmImport(selectedItems, DeleteFiles, ImportDuplicates);
        }

        /// <summary>
        /// Serves as the import command's guard and also updates the limit and file-count warnings.
        /// Selected items are flattened to their leaf MediaInfo entries, and names are upper-cased
        /// and filtered. Example: with limits of 1 volume and 10 others, two leaves named
        /// XRAY3D.VOLUME… plus five others give 2 &gt; 1, so the limit warning is shown.
        /// </summary>
        private bool CanStartImport()
        {
            var selectedItems = (from mediaImportItemViewModel in MediaImportItems
                                 where IsSelected(mediaImportItemViewModel)
                                 select mediaImportItemViewModel).ToList();

            // Names containing SCAN are dropped before counting, so they count toward neither
            // limit.
            var descriptorLogicalNameList = (from mediaInfo in
                                                 (from mediaImportItemViewModel in selectedItems
                                                     select mediaImportItemViewModel.MediaImportItemOriginal.MediaInfo).SelectMany(Flatten)
                                             select mediaInfo.DescriptorLogicalName.ToUpper()
                                             into descriptorLogicalName
                                             where !descriptorLogicalName.Contains("SCAN")
                                             select descriptorLogicalName).ToArray();

            var volumeItemsCount = descriptorLogicalNameList
                .Count(it => it.StartsWith("XRAY3D.VOLUME") || it.StartsWith("XRAY3D.MAINVOLUME"));

            var nonVolumeItemsCount = descriptorLogicalNameList
                .Count() - volumeItemsCount;

            var exceedsImportLimits = (volumeItemsCount > Controller.ImportLimitConfiguration.MaxVolumeItemsCount) ||
                (nonVolumeItemsCount > Controller.ImportLimitConfiguration.MaxNonVolumeItemsCount);

            LimitationWarningTextVisibility = exceedsImportLimits ? Visibility.Visible : Visibility.Hidden;
            ImportLimitationWarningText = exceedsImportLimits
                ? string.Format(Evvovik.ImportModule.Resources.Properties.Resources.ImportLimitWarning,
                    Controller.ImportLimitConfiguration.MaxVolumeItemsCount,
                    Controller.ImportLimitConfiguration.MaxNonVolumeItemsCount)
                : string.Empty;

            var selectMoreItemsAllowed = CanSelectMoreItems();
            // The maximum-files text is always set; only its visibility depends on whether more
            // items may be added.
            MaximumNumberOfFilesReachedTextVisibility = selectMoreItemsAllowed ? Visibility.Hidden : Visibility.Visible;
            MaximumNumberOfFilesReachedText = Resources.Properties.Resources.MaximumNumberOfFilesReachedText;

            // Import needs three things: the controller allows it, at least one item is selected,
            // and every selected item resolves to a valid patient. Any item without a valid
            // patient blocks the whole import.
            var result = Controller.CanImport && selectedItems.Count > 0 && selectedItems.All(HasValidPatient);

            if (result == false)
            {
                // When import is blocked and items exist, this message replaces the limit warning
                // set above. A third-party volume issue on any item, selected or not, takes
                // priority over the generic disabled message.
                if (MediaImportItems?.Count > 0)
                {
                    if (MediaImportItems.Any(item => item.CurrentImportItemIssues == ImportItemIssues.IsThirdPartyVolume))
                    {
                        ImportLimitationWarningText = Evvovik.ImportModule.Resources.Properties.Resources.GrayscaleAdjustmentRequired;
                        LimitationWarningTextVisibility = Visibility.Visible;
                    }
                    else
                    {
                        ImportLimitationWarningText = Evvovik.ImportModule.Resources.Properties.Resources.ImportDisabled;
                        LimitationWarningTextVisibility = Visibility.Visible;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An explicitly assigned patient is enough. Otherwise the patient info carried by the
        /// media must exist and pass IsValidForImport; missing info counts as invalid.
        /// </summary>
        private static bool HasValidPatient(MediaImportItemViewModel it)
        {
            if (it.AssignedPatient != null)
            {
                return true;
            }

            var mediaImporItem = it.MediaImportItemOriginal;
            return mediaImporItem.MediaInfo.PatientInfo?.IsValidForImport() ?? false;
        }

        private void CancelImport()
        {
            // Each item view model is disposed before the list is cleared, so no item is left
            // undisposed once it drops out of the collection.
            foreach (var mediaImportItemViewModel in MediaImportItems)
            {
                mediaImportItemViewModel.Dispose();
            }

            this.MediaImportItems.Clear();
            // Tells the controller the selection was abandoned; the commands are then requeried
            // because the empty list changes the import guard.
            this.Controller.CancelItemSelection();
            RequeryCommands();
        }

        /// <summary>
        /// Cancelling is only offered while no import is running in the controller.
        /// </summary>
        private bool CanCancelImport()
        {
            return !Controller.IsImportRunning;
        }

        private MediaImportItemViewModel ToMediaImportItemViewModel(IMediaImportItem mediaImportItem)
        {
            var mediaImportItemViewModel = new MediaImportItemViewModel(mediaImportItem, this, imageRepository, grayScaleAdjuster, mediaFactory, this.progressSequenceFactory, this.userInputController, this.dispatcherContext);

            // Items with neither an assigned patient nor an original patient from the media
            // default to the logged-in patient. Items that carry their own patient keep it, so the
            // user must reassign them explicitly.
            if (mediaImportItemViewModel.AssignedPatient == null && !mediaImportItemViewModel.RealOriginalPatient.HasValue)
            {
                mediaImportItemViewModel.AssignedPatient = this.GetCurrentPatientModel();
            }

            return mediaImportItemViewModel;
        }

        private void OnTaskRunnerStateChanged(bool isRunning)
        {
            // The null check keeps repeated running events from opening a second progress sequence
            // while one is still active.
            if (isRunning)
            {
                if (progressPublisher == null)
                {
                    progressPublisher = this.progressSequenceFactory();
                    progressPublisher.PublishStart(Resources.Properties.Resources.ReadingMediaInformationProgressShortText);
                }
            }
            else
            {
                // The stop event ends and disposes the sequence and clears the field, so the next
                // run starts a new one. Even if no sequence was open, the duplicate state is
                // recomputed for the items read during the run.
                if (progressPublisher != null)
                {
                    progressPublisher.PublishEnd();
                    progressPublisher.Dispose();
                    progressPublisher = null;
                }

                UpdateDuplicationState();
            }

            // Requeried in both branches, so the import guard and its warning texts are
            // re-evaluated once the running state changes.
            RequeryCommands();
        }

        /// <summary>
        /// SelectMoreItemsCommand is not requeried here, so its enabled state is only refreshed by
        /// the UI's own requery.
        /// </summary>
        private void RequeryCommands()
        {
            ImportCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Recursively yields an item and all its descendants, then drops containers. Example: a
        /// container with two leaf children yields just the two children, so only real media count
        /// toward the import limits.
        /// </summary>
        private static IEnumerable<MediaInfo> Flatten(MediaInfo selectedItem)
        {
            return new[] { selectedItem }.Concat(selectedItem.Children.SelectMany(Flatten)).Where(it => !it.IsContainer);
        }

        private bool CanSelectMoreItems()
        {
            // A null collection makes the lifted comparison false, so no more items can be
            // selected. Example: 29 items allow more, 30 do not.
            return MediaImportItems?.Count < 30;
        }

        private void SelectMoreItems()
        {
            // The current workspace is passed as the dialog's previous view, and the item count (0
            // when the list is null) serves as the number of already opened files.
            var layoutableView = this.layoutManager.CurrentWorkspace;
            this.RaiseFileSelectionDialog(new RaiseFileSelectionDialogEventArgs(this.MediaImportItems?.Count ?? 0, layoutableView));
        }

        /// <summary>
        /// Dispose the specified <see cref="IDisposable" />.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            // Handlers are removed from the event aggregator before base disposal, so this
            // instance stops reacting to task runner events once disposed.
            this.eventAggregator.GetEvent<UpdateImportItemsEvent>().Unsubscribe(UpdateImportItems);
            this.eventAggregator.GetEvent<TaskRunnerStateChanged>().Unsubscribe(OnTaskRunnerStateChanged);

            base.Dispose(isDisposing);
        }
    }
}
