/*
 * Drives media from selection to the patient it is imported for. Items arrive on two paths: stream
 * providers evaluated on a task after RequestStreamProviderEvaluationEvent, or a folder gathered
 * as a volume on the thread pool. Both paths disable the workflow, fill _mediaImportItems and
 * continue in ProceedAfterMediaItemsLoaded on the UI thread. If a patient is current, the items go
 * to observers at once. Otherwise a patient selection screen lists the match status of each file,
 * and PatientSelectedEvent or CancelPatientSelectionEvent then registers the patient and
 * publishes, or restores the saved workflow step. _mediaImportItems and _preservedWorkflowStep
 * hold one import at a time and are cleared after publishing or restoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Shell;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.IntegrationTesting;
using Evvovik.Business.Import;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.ImportModule.Helper;
using Evvovik.ImportModule.PatientAssignment;
using Evvovik.MediaImExport.FileImport;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ImportModule.InternalWorkflow
{
    public class InternalWorkflowHandler : IInternalWorkflowHandler, IObservable<IEnumerable<IMediaImportItem>>
    {
        /// <summary>
        /// Receivers of each loaded item list. Subscribe adds to this list and hands it to the
        /// returned unsubscriber.
        /// </summary>
        private List<IObserver<IEnumerable<IMediaImportItem>>> _mediaItemsObservers;
        private readonly IPatientManager _patientManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private readonly ILoggerService _loggerService;
        /// <summary>
        /// Items of the import in progress, null between imports. Observers get this reference, and
        /// the field is then set to null, so later imports do not touch lists already handed out.
        /// </summary>
        private IList<IMediaImportItem> _mediaImportItems;
        private readonly IPatientListModel _patientListModel;
        /// <summary>
        /// Step to navigate back to on cancel or failure. Callers set it,
        /// ProceedAfterMediaItemsLoaded overwrites it with the active step, and
        /// RestorePreviousWorkflow clears it.
        /// </summary>
        private IWorkflowStep _preservedWorkflowStep;
        private readonly IUserManager _userManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly FilesSelectedEvent _filesSelectedEvent;
        private readonly SetDragAndDropBehaviorEvent _setDragAndDropBehaviorEvent;
        private PatientSelectionViewModel _patientSelectionViewModel;
        private LayoutableView _patientSelectionScreen;
        /// <summary>
        /// Kept beside the layoutable wrapper so CleanupPatientFilter can reach the search box.
        /// Both are replaced each time a selection screen is built.
        /// </summary>
        private PatientSelectionScreen _patientSelectionScreenRaw;
        private readonly IUserInputController _userInputController;
        private readonly IThirdPartyImporter _thirdPartyImporter;
        private readonly IUIDispatcherContext _dispatcherContext;

        public InternalWorkflowHandler(IPatientManager patientManager, IPatientRegistrationManager patientRegistrationManager, IPatientListModel patientListModel,
            IFenterixEventAggregator eventAggregator, IUserManager userManager, ILoggerService loggerService,
            ILayoutManager layoutManager, IWorkflowManager workflowManager, IUserInputController userInputController,
            IFenterixContainer container, IUIDispatcherContext dispatcherContext)
        {
            _mediaItemsObservers = new List<IObserver<IEnumerable<IMediaImportItem>>>();

            // The third-party importer is optional, so the field stays null when no implementation
            // is registered. OpenFolderAsVolume restores the previous workflow when gathering fails.
            if (container.IsTypeRegistered<IThirdPartyImporter>())
                _thirdPartyImporter = container.Resolve<IThirdPartyImporter>();

            _patientManager = patientManager;
            _patientRegistrationManager = patientRegistrationManager;
            _patientListModel = patientListModel;
            _eventAggregator = eventAggregator;
            _userManager = userManager;
            _loggerService = loggerService;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _userInputController = userInputController;
            _dispatcherContext = dispatcherContext;

            _setDragAndDropBehaviorEvent = _eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>();

            _filesSelectedEvent = eventAggregator.GetEvent<FilesSelectedEvent>();

            // All three handlers are subscribed on a background thread. That is why UI work below
            // goes through the dispatcher.
            eventAggregator.GetEvent<RequestStreamProviderEvaluationEvent>()
                .Subscribe(EvaluateSelectedStreamProviders, FenterixThreadOption.BackgroundThread);

            eventAggregator.GetEvent<CancelPatientSelectionEvent>().Subscribe(OnPatientSelectionCancelled,
                FenterixThreadOption.BackgroundThread);

            eventAggregator.GetEvent<PatientSelectedEvent>()
                .Subscribe(ProceedWithSelectedPatient, FenterixThreadOption.BackgroundThread);
        }

        /// <summary>
        /// The event's bool payload is ignored; any cancellation restores the previous workflow.
        /// </summary>
        private void OnPatientSelectionCancelled(bool obj)
        {
            CancelPatientSelection();
        }

        /// <summary>
        /// If the dialog was opened over the import view, that view is shown again and the workflow
        /// state is left alone. Otherwise the given step becomes the return point and the full
        /// restore runs.
        /// </summary>
        public void AbortFileSelectionProcess(IWorkflowStep _workflowStepBeforeCall,
            LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog)
        {
            if ((screenBeforeVolumeOrMultipleFileSelectionDialog != null) &&
                (screenBeforeVolumeOrMultipleFileSelectionDialog.View != null) &&
                (screenBeforeVolumeOrMultipleFileSelectionDialog.View is ImportView))
            {
                _layoutManager.TryRegisterView(screenBeforeVolumeOrMultipleFileSelectionDialog);
                return;
            }

            _preservedWorkflowStep = _workflowStepBeforeCall;
            RestorePreviousWorkflow();
        }

        public void CancelPatientSelection()
        {
            RestorePreviousWorkflow();
        }

        /// <summary>
        /// Re-enables the workflow, then moves to the step whose type matches the saved one, but
        /// only where the manager allows it. A null or unmatched saved step falls back to Home.
        /// Afterwards it clears the patient filter, drops the saved step and the pending items, and
        /// turns drag and drop back on.
        /// </summary>
        private void RestorePreviousWorkflow()
        {
            _workflowManager.EnableWorkflow();

            if (_preservedWorkflowStep is PatientRegistrationWorkflowStep)
            {
                // For a saved registration step, Home is the fallback. RegisterPatient(null) is
                // called only after one of the two moves succeeds.
                if (_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep>();

                    _patientRegistrationManager.RegisterPatient(null);
                }
                else
                {
                    if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
                    {
                        _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();

                        _patientRegistrationManager.RegisterPatient(null);
                    }
                }
            }
            else if (_preservedWorkflowStep is DeviceSelectionWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep>())
                    _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
            }
            else if (_preservedWorkflowStep is MediaSelectionWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<MediaSelectionWorkflowStep>())
                    _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
            }
            else if (_preservedWorkflowStep is HomeWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
                    _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
            }
            else if (_preservedWorkflowStep is OutputOverviewWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>())
                    _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
            }
            else if (_preservedWorkflowStep is ExaminationWorkflowStep)
            {
                if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
                    _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
            }
            else
            {
                if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
                    _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
            }

            // Run through the dispatcher because this method is reached from background event
            // handlers and thread-pool work.
            _dispatcherContext.Invoke(CleanupPatientFilter);

            _preservedWorkflowStep = null;
            _mediaImportItems = null;
            // Undoes the disabling done when the selection screen is shown.
            _setDragAndDropBehaviorEvent.Publish(true);
        }

        /// <summary>
        /// Does not disable the workflow or use _mediaImportItems. It only records the return step
        /// and publishes the file list from FlattenDirectories for the selected paths, then
        /// re-shows the import view if the dialog was opened over it.
        /// </summary>
        public void OpenFolderAsMultipleFiles(IEnumerable<string> selectedItems,
            IWorkflowStep _workflowStepBeforeCall, LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog)
        {
            _preservedWorkflowStep = _workflowStepBeforeCall;
            _filesSelectedEvent.Publish(FileImportHelper.FlattenDirectories(selectedItems.ToArray()).ToList());

            if ((screenBeforeVolumeOrMultipleFileSelectionDialog != null) &&
                (screenBeforeVolumeOrMultipleFileSelectionDialog.View != null) &&
                (screenBeforeVolumeOrMultipleFileSelectionDialog.View is ImportView))
            {
                _layoutManager.TryRegisterView(screenBeforeVolumeOrMultipleFileSelectionDialog);
            }
        }

        /// <summary>
        /// Order matters: the return step is saved, the patient list refreshed and the workflow
        /// disabled before the input lock goes up. A fresh item list is created for the thread-pool
        /// work to fill.
        /// </summary>
        public void OpenFolderAsVolume(IEnumerable<string> selectedItems, IWorkflowStep _workflowStepBeforeCall,
            LayoutableView screenBeforeVolumeOrMultipleFileSelectionDialog)
        {
            _preservedWorkflowStep = _workflowStepBeforeCall;
            _patientListModel.UpdateData();
            _workflowManager.DisableWorkflow();
            _mediaImportItems = new List<IMediaImportItem>();

            var screenLock = _userInputController.LockWithProgress();
            // If gathering fails, screenLock is disposed and the previous workflow is restored.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    foreach (var mediaInfo in _thirdPartyImporter.GatherThirdPartyVolume(selectedItems.ToArray()))
                    {
                        // Every item gathered this way is marked as self-contained.
                        var mediaImportItem = new MediaImportItemSlim(mediaInfo) {IsSelfContained = true};

                        _mediaImportItems.Add(mediaImportItem);
                    }
                }
                catch (Exception)
                {
                    screenLock.Dispose();
                    RestorePreviousWorkflow();
                    return;
                }

                // The lock is released on both the failure and success paths before the next step
                // runs.
                screenLock.Dispose();

                // ProceedAfterMediaItemsLoaded marshals to the UI thread with a blocking Invoke.
                // The import view is therefore re-registered only after the items were published
                // or the selection screen registered.
                ProceedAfterMediaItemsLoaded();

                if (screenBeforeVolumeOrMultipleFileSelectionDialog?.View is ImportView)
                    _layoutManager.TryRegisterView(screenBeforeVolumeOrMultipleFileSelectionDialog);
            });
        }

        /// <summary>
        /// Runs on a background thread for PatientSelectedEvent. The filter is cleared and the list
        /// refreshed before the patient is registered, and the pending items are published last.
        /// </summary>
        public void ProceedWithSelectedPatient(IPatientModel selectedPatient)
        {
            _dispatcherContext.Invoke(CleanupPatientFilter);
            _patientListModel.UpdateData();
            _patientRegistrationManager.RegisterPatient(selectedPatient);
            _setDragAndDropBehaviorEvent.Publish(true);

            PublishAndClearMediaItems();
        }

        /// <summary>
        /// The search control's text box is written on the UI thread.
        /// </summary>
        private void CleanupPatientFilter() => _patientSelectionScreenRaw?.CleanupPatientFilter();

        /// <summary>
        /// Each observer receives the same list instance. If this runs again without a new load,
        /// observers receive null.
        /// </summary>
        private void PublishAndClearMediaItems()
        {
            foreach (var observer in _mediaItemsObservers)
            {
                observer.OnNext(_mediaImportItems);
            }

            _mediaImportItems = null;
        }

        /// <summary>
        /// Fails fast when the arguments, their evaluation method or their providers are null,
        /// before the workflow is touched.
        /// </summary>
        private void EvaluateSelectedStreamProviders(StreamProviderEvaluationEventArgs args)
        {
            args.AssertNotNull();
            args.EvaluationMethod.AssertNotNull();
            args.StreamProviders.AssertNotNull();

            _patientListModel.UpdateData();

            RetrieveMediaImportItems(args.EvaluationMethod, args.StreamProviders);
        }

        /// <summary>
        /// Dispatcher.Invoke needs a concrete delegate type to call this method back on the UI
        /// thread.
        /// </summary>
        private delegate void ProceedAfterMediaItemsLoadedInvoker();

        private void ProceedAfterMediaItemsLoaded()
        {
            // Called from thread-pool and task continuations. This re-enters the same method on
            // the UI thread and returns once it has finished there.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new ProceedAfterMediaItemsLoadedInvoker(ProceedAfterMediaItemsLoaded));
                return;
            }          

            // From here on, cancelling returns to the step active when loading finished.
            _preservedWorkflowStep = _workflowManager.ActiveWorkflowStep;
            // With a patient already current, no selection is needed and the items go out
            // directly.
            if (_patientManager.CurrentPatientModel != null)
            {
                PublishAndClearMediaItems();
                return;
            }

            // ToList runs the lazy lookup once, here on the UI thread, instead of on every
            // enumeration by the view model.
            var itemsWithPatientStatus = RetrievePatientInformationFromMediaImportItem(_mediaImportItems).ToList();

            // Drag and drop stays off until the selection is made or cancelled.
            _setDragAndDropBehaviorEvent.Publish(false);

            _patientSelectionViewModel = new PatientSelectionViewModel(_patientManager, _userManager, _loggerService, _eventAggregator)
                {
                    PatientListModel = _patientListModel, ImportItemStatus = itemsWithPatientStatus
                };
            _patientSelectionScreenRaw = new PatientSelectionScreen(_patientSelectionViewModel);
            _patientSelectionScreen = new LayoutableView(_patientSelectionScreenRaw, VelnoLin.Tools.Context.ContextCategory.All);
            
            _patientSelectionScreen.RegisterContextHelp(Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Resources.Properties.Resources.HelpTitle);

            _layoutManager.TryRegisterView(_patientSelectionScreen);
        }

        private void RetrieveMediaImportItems(
            Func<IEnumerable<IStreamProvider>, IEnumerable<IMediaImportItem>> evaluateStreamProviders,
            IEnumerable<IStreamProvider> streamProviders)
        {
            // The workflow stays disabled on success until the selection is resolved. Only a
            // faulted evaluation re-enables it here.
            _workflowManager.DisableWorkflow();

            var retrieveTask = Task.Run(() => { return evaluateStreamProviders(streamProviders); });

            // The continuation runs whether the evaluation succeeded or faulted, so it checks for
            // an exception before reading Result.
            retrieveTask.ContinueWith(result =>
            {
                // If evaluation faulted, the workflow is enabled again and nothing is loaded.
                if (result.Exception != null)
                {
                    _workflowManager.EnableWorkflow();
                    return;
                }

                _mediaImportItems = retrieveTask.Result.ToList();

                ProceedAfterMediaItemsLoaded();
            });
        }

        /// <summary>
        /// Lazy iterator producing one status per item. An item with no patient info, or with empty
        /// patient info, gets default patient info and PatientState.Undefined. For example, a file
        /// without embedded patient data produces a status holding only its path.
        /// </summary>
        private IEnumerable<ImportItemStatus> RetrievePatientInformationFromMediaImportItem(
            IEnumerable<IMediaImportItem> mediaImportItems)
        {
            foreach (var mediaImportItem in mediaImportItems)
            {
                #region get PatientInformation of File from MediaImportItem

                var file = mediaImportItem.MediaInfo.Filepath;
                PatientImportInfo patientInfo = default(PatientImportInfo);
                PatientState patientState = PatientState.Undefined;
                if (mediaImportItem.MediaInfo.PatientInfo != null)
                {
                    if (mediaImportItem.MediaInfo.PatientInfo.Value.IsNotEmpty())
                    {
                        patientInfo = mediaImportItem.MediaInfo.PatientInfo.Value;
                        // InDatabase means a unique match, InDatabasePotentialDuplicate means
                        // several matches, and NotInDataBase means no match.
                        bool isAmbiguous;
                        patientState = _patientManager.TryFindPatientForImport(patientInfo, out isAmbiguous) != null
                            ? PatientState.InDatabase
                            : (isAmbiguous ? PatientState.InDatabasePotentialDuplicate : PatientState.NotInDataBase);
                    }
                }

                #endregion

                yield return new ImportItemStatus(patientInfo, file, patientState);
            }
        }

        /// <summary>
        /// Subscribing the same observer twice adds it once, but each call still returns a new
        /// unsubscriber for it.
        /// </summary>
        public IDisposable Subscribe(IObserver<IEnumerable<IMediaImportItem>> observer)
        {
            if (!_mediaItemsObservers.Contains(observer))
            {
                _mediaItemsObservers.Add(observer);
            }

            return new GenericUnsubscriberClass<IEnumerable<IMediaImportItem>>(_mediaItemsObservers, observer);
        }
    }
}
