using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.Business.Import.Utils;
using Evvovik.ImportModule.Configuration;
using Evvovik.ImportModule.Helper;
using Evvovik.ImportModule.InternalWorkflow;
using Evvovik.ImportModule.SelectFiles;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Runs one interactive import at a time. Files added by the file dialog, by dropping or pasting, or by the command
    /// line are gathered into import items by the internal workflow (which asks for a patient when none is open); the
    /// items it hands back are shown in the import view, and the items the user confirms there are stored. The
    /// interaction ends when the storing has finished or the user cancels.
    /// </summary>
    public class ImportController : IFileImportList, IObserver<IEnumerable<IMediaImportItem>>
    {
        private readonly IFenterixContainer _container;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IImportWorkerInternal _importWorker;
        private readonly IPatientManager _patientManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUserInputController _userInputController;
        private readonly IInternalWorkflowHandler _internalWorkflowHandler;
        private readonly ISelectFilesModel _selectFilesModel;
        private readonly ImportConfigurationModel _importConfigurationModel;
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        private readonly IFenterixFeatureInfo _featureInfo;
        private readonly IHelpManager _helpManager;
        private ImportLimitConfiguration _importLimitConfiguration;
        private bool _canDragDropToList = true;
        private bool _interactionStarted;
        private int _runningGatherings;
        private LayoutableView _lastView;
        private LayoutableView _volumeOrFilesDialog;
        private LayoutableView _viewBeforeVolumeOrFilesDialog;
        private LayoutableView _importView;
        private ImportViewModel _importViewModel;
        private IDisposable _uiLock;

        public ImportController(
            IFenterixContainer container,
            IFenterixEventAggregator eventAggregator,
            IImportWorkerInternal importWorker,
            IPatientManager patientManager,
            ILayoutManager layoutManager,
            IWorkflowManager workflowManager,
            IUserInputController userInputController,
            IInternalWorkflowHandler internalWorkflowHandler,
            ISelectFilesModel selectFilesModel,
            ImportConfigurationModel importConfigurationModel,
            IFenterixCategorizedConfiguration categorizedConfiguration,
            IFenterixFeatureInfo featureInfo,
            IHelpManager helpManager)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            _importWorker = importWorker;
            _patientManager = patientManager;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _userInputController = userInputController;
            _internalWorkflowHandler = internalWorkflowHandler;
            _selectFilesModel = selectFilesModel;
            _importConfigurationModel = importConfigurationModel;
            _categorizedConfiguration = categorizedConfiguration;
            _featureInfo = featureInfo;
            _helpManager = helpManager;

            _internalWorkflowHandler.Subscribe(this);
            _eventAggregator.GetEvent<FilesSelectedEvent>().Subscribe(files => AddItems(files.BuildStreamProviders()), FenterixThreadOption.UIThread, true);
            _eventAggregator.GetEvent<RaiseFileSelectionDialogEvent>().Subscribe(OpenFileSelectionDialog, FenterixThreadOption.UIThread, true);
        }

        /// <summary>
        /// False while the confirmed items are stored and while items are still being gathered.
        /// </summary>
        public bool CanImport => !IsImportRunning && _runningGatherings == 0;

        public bool IsImportRunning { get; private set; }

        public bool ImportDuplicatesDefault { get; private set; }

        public bool DeleteFilesDefault { get; private set; }

        /// <summary>
        /// Dropping is refused while the workflow is disabled by another step, but not while the import itself
        /// disabled it.
        /// </summary>
        public bool CanDragDropToList
        {
            get => _canDragDropToList && (_interactionStarted || _workflowManager.IsWorkflowEnabled);
            set => _canDragDropToList = value;
        }

        /// <summary>
        /// Loaded on first use and kept for the lifetime of the controller.
        /// </summary>
        public ImportLimitConfiguration ImportLimitConfiguration =>
            _importLimitConfiguration ?? (_importLimitConfiguration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>());

        public IPatientModel GetCurrentPatientModel()
        {
            return _patientManager.CurrentPatientModel;
        }

        /// <summary>
        /// The first call of an interaction fixes whether the imported files are deleted: the override when given,
        /// else the configured default.
        /// </summary>
        public void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride = null)
        {
            StartInteraction(deleteOverride);

            _eventAggregator.GetEvent<RequestStreamProviderEvaluationEvent>().Publish(
                new StreamProviderEvaluationEventArgs(GatherImportItems, streamProviders.ToList()));
        }

        public void StartImportFromFileDialog(IEnumerable<IStreamProvider> streamProviders)
        {
            AddItems(streamProviders);
        }

        /// <summary>
        /// Lets the user choose whether the files of a folder are one volume or single files.
        /// </summary>
        public void ShowVolumeOrMultipleFileSelectionDialog(List<string> files, LayoutableView previousView)
        {
            _viewBeforeVolumeOrFilesDialog = previousView ?? _layoutManager.CurrentWorkspace;
            var viewModel = new VolumeOrMultipleFileSelectionViewModel(_internalWorkflowHandler, _workflowManager, files,
                _viewBeforeVolumeOrFilesDialog, _featureInfo);
            var view = _volumeOrFilesDialog = new LayoutableView(new VolumeOrMultipleFileSelectionDialog(viewModel), ContextCategory.All, _helpManager);
            view.RegisterContextHelp(Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Resources.Properties.Resources.HelpTitle);
            _layoutManager.TryRegisterView(view);
        }

        /// <summary>
        /// Stores the items; the interaction ends when the worker reports the result. Input stays locked meanwhile.
        /// </summary>
        public void ConfirmImport(IList<IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplicates)
        {
            IsImportRunning = true;
            _uiLock = _userInputController.LockWithProgress();
            _importWorker.QueueForStorage(itemsToImport, deleteFilesAfterImport, importDuplicates, EndInteraction);
        }

        /// <summary>
        /// Drops the gathered items and returns to the view shown before the import.
        /// </summary>
        public void CancelItemSelection()
        {
            ResetInteraction();
            if (_lastView != null)
            {
                _layoutManager.TryRegisterView(_lastView);
            }
        }

        /// <summary>
        /// The items that the internal workflow gathered, with a patient open; they are shown in the import view.
        /// </summary>
        public void OnNext(IEnumerable<IMediaImportItem> mediaImportItems)
        {
            if (mediaImportItems == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(ShowImportView));
            _eventAggregator.GetEvent<UpdateImportItemsEvent>().Publish(mediaImportItems.ToList());
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        private IEnumerable<IMediaImportItem> GatherImportItems(IEnumerable<IStreamProvider> streamProviders)
        {
            Interlocked.Increment(ref _runningGatherings);
            _eventAggregator.GetEvent<TaskRunnerStateChanged>().Publish(true);
            try
            {
                return _importWorker.GatherAllImportItems(streamProviders.ToList(), false, CancellationToken.None);
            }
            finally
            {
                Interlocked.Decrement(ref _runningGatherings);
                _eventAggregator.GetEvent<TaskRunnerStateChanged>().Publish(false);
            }
        }

        /// <summary>
        /// While the import view is shown, its view model opens the file dialog itself.
        /// </summary>
        private void OpenFileSelectionDialog(RaiseFileSelectionDialogEventArgs eventArgs)
        {
            if (_importView != null)
            {
                return;
            }

            _selectFilesModel.NrOfAlreadyOpenedFiles = eventArgs.AlreadyOpenedFiles;
            _selectFilesModel.OpenDialog(eventArgs.PreviousView);
        }

        private void ShowImportView()
        {
            if (_importView == null)
            {
                StartInteraction(null);
                _importViewModel = _container.Resolve<ImportViewModel>();
                // The view model takes the items of this and of later gatherings until it is disposed.
                _eventAggregator.GetEvent<UpdateImportItemsEvent>().Subscribe(_importViewModel.UpdateImportItems, FenterixThreadOption.UIThread);
                _importView = new LayoutableView(new ImportView(_importViewModel, _workflowManager), ContextCategory.All, _helpManager);
                _importView.RegisterContextHelp(Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Resources.Properties.Resources.HelpTitle);
            }

            _layoutManager.TryRegisterView(_importView);
        }

        private void StartInteraction(bool? deleteOverride)
        {
            if (_interactionStarted)
            {
                return;
            }

            var configuration = _importConfigurationModel.ConfigImportOptions;
            DeleteFilesDefault = deleteOverride ?? configuration.DeleteFiles;
            ImportDuplicatesDefault = configuration.ImportDuplicates;
            // A choice in the volume-or-files dialog starts the interaction while the dialog is still shown.
            _lastView = _layoutManager.CurrentWorkspace == _volumeOrFilesDialog ? _viewBeforeVolumeOrFilesDialog : _layoutManager.CurrentWorkspace;
            _interactionStarted = true;
        }

        private void EndInteraction(IImportResult result)
        {
            Application.Current.Dispatcher.Invoke(new Action(ResetInteraction));

            var message = FileImportHelper.BuildImportFailedMessage(result);
            if (message != null)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(message, null));
            }
        }

        private void ResetInteraction()
        {
            _interactionStarted = false;
            IsImportRunning = false;
            _workflowManager.EnableWorkflow();

            if (_importView != null)
            {
                _layoutManager.TryUnregisterView(_importView);
                _importView = null;
                _importViewModel = null;
            }

            if (_uiLock != null)
            {
                _uiLock.Dispose();
                _uiLock = null;
            }
        }
    }
}
