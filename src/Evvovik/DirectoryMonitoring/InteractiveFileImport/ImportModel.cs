/*
 * Runs one interactive import session. AddItems opens the session on its first call, then gathers
 * import items in a cancelable background task, gives them a fallback patient and publishes them.
 * ConfirmImport locks the UI with progress and queues the items for storage, passing
 * EndInteraction as the completion callback. CancelItemSelection ends the session and shows the
 * previous workspace again. Both endings share ResetInteractionState, which clears the session
 * fields (_interactionStarted, _importView, _uiLock), re-enables the workflow and cancels pending
 * gathers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.Import;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    public class ImportModel : IImportModel, IFileImportList, IClosable
    {
        private readonly IPatientManager _patientManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;
        private readonly ImportConfiguration _importConfiguration;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IImportWorkerInternal _importWorker;
        private readonly IUserInputController _userInputController;
        private readonly IPatientClosable _patientClosable;
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        /// <summary>
        /// Runs the gather tasks started by AddItems; while any is running CanImport is false, and
        /// ResetInteractionState cancels all of them.
        /// </summary>
        private readonly CancelableSignallingTaskRunner _gatherRunner;
        /// <summary>
        /// The same objection instance is returned by every CanCloseQuery call; this model is
        /// attached as a patient-closing stakeholder only during a session.
        /// </summary>
        private readonly QueryObjection _closeObjection;
        private LayoutableView _importView;
        private LayoutableView _lastView;
        private bool _interactionStarted;
        private bool _canDragDropToList;
        /// <summary>
        /// Assigned only in StartInteraction; the gather task in AddItems publishes through it,
        /// which works because AddItems calls StartInteraction before queuing that task.
        /// </summary>
        private UpdateImportItemsEvent _updateImportItemsEvent;
        /// <summary>
        /// Progress lock taken in ConfirmImport, held until ResetInteractionState disposes it and
        /// sets it back to null.
        /// </summary>
        private IDisposable _uiLock;
        /// <summary>
        /// Cache for Configuration; stays null until the first access.
        /// </summary>
        private ImportLimitConfiguration _configuration;

        public ImportModel(
            ILoggerService loggerService,
            IFenterixEventAggregator eventAggregator,
            IWorkflowManager workflowManager,
            IPatientManager patientManager,
            ILayoutManager layoutManager,
            ImportConfiguration importConfiguration,
            IImportWorkerInternal importWorker,
            IUserInputController userInputController,
            IPatientClosable patientClosable,
            IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _eventAggregator = eventAggregator;
            _workflowManager = workflowManager;
            _patientManager = patientManager;
            _layoutManager = layoutManager;
            _importConfiguration = importConfiguration;
            _importWorker = importWorker;
            _userInputController = userInputController;
            _patientClosable = patientClosable;
            _categorizedConfiguration = categorizedConfiguration;
            _interactionStarted = false;
            IsImportRunning = false;
            CanDragDropToList = true;

            // Gives CancelInteraction a view to restore even if no session was ever started;
            // StartInteraction overwrites it with the workspace current at that moment.
            _lastView = _layoutManager.CurrentWorkspace;

            _gatherRunner = new CancelableSignallingTaskRunner(_eventAggregator, loggerService);

            _closeObjection = new QueryObjection(string.Empty);
        }

        public bool CanImport => !IsImportRunning && !_gatherRunner.HasRunningTasks;
        public bool IsImportRunning { get; private set; }
        public bool ImportDuplicatesDefault { get; private set; }
        public bool DeleteFilesDefault { get; private set; }

        public bool CanDragDropToList
        {
            get
            {
                // StartInteraction disables the workflow, so _interactionStarted is what keeps
                // dropping allowed for the rest of the session.
                return _canDragDropToList && (_interactionStarted || _workflowManager.IsWorkflowEnabled);
            }
            set
            {
                _canDragDropToList = value;
            }
        }

        ImportLimitConfiguration IImportModel.Configuration => Configuration;

        /// <summary>
        /// Station-specific settings are loaded on first access and reused afterwards.
        /// </summary>
        public ImportLimitConfiguration Configuration => _configuration ?? (_configuration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>());

        public void CancelItemSelection()
        {
            CancelInteraction();
        }

        public void ConfirmImport(IList<IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplikates)
        {
            // Makes CanImport false until ResetInteractionState clears the flag.
            IsImportRunning = true;

            _uiLock = _userInputController.LockWithProgress();

            // EndInteraction is the completion callback, and it releases the UI lock through
            // ResetInteractionState.
            _importWorker.QueueForStorage(itemsToImport, deleteFilesAfterImport, importDuplikates, EndInteraction);
        }

        public void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride)
        {
            // Does nothing if a session is already open, so later calls add to it and keep the
            // delete default set by the first call's deleteOverride.
            StartInteraction(deleteOverride);

            Func<object, IImportResult> gatherImportItems = par =>
            {
                // The runner passes the token as the object argument; checking before and after
                // gathering keeps a cancelled session from publishing items.
                var ct = (CancellationToken)par;
                ct.ThrowIfCancellationRequested();

                var mediaImportItems = _importWorker.GatherAllImportItems(streamProviders.ToArray(), false, ct);

                ct.ThrowIfCancellationRequested();

                // The current patient is read when the task runs, not when AddItems was called.
                SetFallbackPatient(mediaImportItems, _patientManager.CurrentPatientModel);

                _updateImportItemsEvent.Publish(mediaImportItems);

                return new ImportResult();
            };

            _gatherRunner.AddAndExecute(gatherImportItems);
        }

        /// <summary>
        /// Example: an item with no assigned patient and no PatientInfo gets patientModel; an item
        /// whose PatientInfo passes IsValidForImport keeps AssignedPatient null; an item that
        /// already has a patient is left unchanged.
        /// </summary>
        public static void SetFallbackPatient(IEnumerable<IMediaImportItem> mediaImportItems, IPatientModel patientModel)
        {
            foreach (var mediaImportItem in mediaImportItems.Where(ValidPatientMissing))
            {
                mediaImportItem.AssignedPatient = patientModel;
            }
        }

        private static bool ValidPatientMissing(IMediaImportItem it)
        {
            // PatientInfo.Value is read only after HasValue is confirmed, because the || stops at
            // a missing value.
            return (it.AssignedPatient == null) && (!it.MediaInfo.PatientInfo.HasValue || !it.MediaInfo.PatientInfo.Value.IsValidForImport());
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _closeObjection.AsEnumerable();
        }

        public void OnClosing()
        {
        }

        public void OnClosed()
        {
        }

        private static IList<string> GetAllImportErrors(IImportResult result)
        {
            // Files that failed with errors come first, then skipped duplicates; EndInteraction
            // treats both as failures.
            return result.NotImportedFilesDueToImportError.Concat(result.NotImportedDuplicates).ToList();
        }

        private void StartInteraction(bool? deleteOverride)
        {
            if (_interactionStarted)
            {
                return;
            }

            _lastView = _layoutManager.CurrentWorkspace;
            _updateImportItemsEvent = _eventAggregator.GetEvent<UpdateImportItemsEvent>();
            // Example: deleteOverride null uses the configured DeleteFiles; deleteOverride false
            // gives false whatever the configuration says.
            DeleteFilesDefault = deleteOverride.HasValue ? deleteOverride.Value : _importConfiguration.DeleteFiles;
            ImportDuplicatesDefault = _importConfiguration.ImportDuplicates;
            _interactionStarted = true;
            // Patient closing now queries this model and gets _closeObjection until
            // ResetInteractionState detaches it.
            _patientClosable.AttachPatientClosingStakeholder(this);
            _workflowManager.DisableWorkflow();
            // The view is built with this instance as its IImportModel, so the view model works on
            // this session's state.
            _importView = _layoutManager.CreateLayoutableView<IImportView, IImportViewModel, IImportModel>(ContextCategory.All, this, null);
            _importView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Evvovik.ImportModule.Resources.Properties.Resources.HelpTitle, "");

            _layoutManager.RegisterView(_importView);
        }

        private void EndInteraction(IImportResult result)
        {
            // Reset comes first so the progress lock is released and the view removed before the
            // failure message is published.
            ResetInteractionState();

            var allImportErrors = GetAllImportErrors(result);
            if (allImportErrors.Any())
            {
                var sb = new StringBuilder();
                // At most 20 files are listed; with 35 failures, only the first 20 appear in the
                // message.
                foreach (var file in allImportErrors.Take(20))
                {
                    sb.AppendLine(file);
                }

                var failed = $"{Evvovik.ImportModule.Resources.Properties.Resources.ImportFailedMessage}:\n{sb}";

                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(failed, null));
            }
        }

        private void CancelInteraction()
        {
            ResetInteractionState();

            // Restores the workspace captured in StartInteraction, or the one captured in the
            // constructor if no session was started.
            _layoutManager.TryRegisterView(_lastView);
        }

        private void ResetInteractionState()
        {
            _interactionStarted = false;
            IsImportRunning = false;
            // Cancelling pending gathers stops a late task from publishing items into a closed
            // session.
            _gatherRunner.CancelAll();
            _patientClosable.DetachPatientClosingStakeholder(this);
            _workflowManager.EnableWorkflow();

            // The null checks let this run more than once without unregistering or disposing
            // twice.
            if (_importView != null)
            {
                _layoutManager.TryUnregisterView(_importView);
                _importView = null;
            }

            if (_uiLock != null)
            {
                _uiLock.Dispose();
                _uiLock = null;
            }
        }
    }
}
