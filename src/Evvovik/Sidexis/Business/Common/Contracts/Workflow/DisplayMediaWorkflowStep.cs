/*
 * Opens the media in a display payload in the current media session, working on a thread-pool
 * thread. It locks the media, reloads their summaries from the gateway, and checks that they still
 * belong to the current patient. It then makes the media accessible through relocation, locks the
 * media it gets back, and adds either the media or frames to the session. On success it shows the
 * chosen workspace. Callers learn that the work has ended through the payload's Signal.
 * `CouldPerform` is a static precheck for callers that have no current patient yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class DisplayMediaWorkflowStep : IWorkflowStep<DisplayPayload>
    {
        private readonly IPatientManager _patientManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly IMediaRelocationWorkflow _mediaRelocationWorkflow;
        /// <summary>
        /// Run after the session's current workspace has been set, to bring that workspace into
        /// view.
        /// </summary>
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IUserInputController _userInputController;
        private readonly IMediaLockHelper _mediaLockHelper;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly ILogger _logger;

        public DisplayMediaWorkflowStep(
            ILoggerService loggerService,
            IUserInputController userInputController,
            IPatientManager patientManager,
            IMediaSessionManager mediaSessionManager,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            IMediaRelocationWorkflow mediaRelocationWorkflow,
            ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaLockHelper mediaLockHelper,
            IConfirmMessageController confirmMessageController,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder)
        {
            _userInputController = userInputController;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaLockHelper = mediaLockHelper;
            _confirmMessageController = confirmMessageController;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;

            _patientManager = patientManager;
            _mediaSessionManager = mediaSessionManager;
            _selectionStrategies = selectionStrategies;
            _mediaRelocationWorkflow = mediaRelocationWorkflow;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            _logger = loggerService.GetLogger(GetType());
        }

        #region IWorkflowStep<Payload>
        public bool CanTerminate()
        {
            return true;
        }

        /// <summary>
        /// The parameterless variant never performs. Only the payload overloads do real work, and
        /// the parameterless `Perform` is empty.
        /// </summary>
        public bool CanPerform() { return false; }
        
        public void Perform(DisplayPayload displayPayload)
        {
            // `Perform` returns at once. Signal is called before every return below and at the end
            // of the successful path, so a caller waiting on the payload is released whether the
            // display worked or not.
            System.Threading.ThreadPool.QueueUserWorkItem( o =>
            {
                // Locks the root summaries of all requested media; if the lease fails, nothing is
                // shown and the payload is signalled.
                using (var lease = _mediaLockHelper.TryLockMedia(displayPayload.MediaToDisplay.Select(it => it.ContainerContext.ContextRoot), true))
                {
                    if (lease.WasSuccessful)
                    {
                        // The payload's containers are replaced by freshly loaded ones, so that
                        // the patient check and the relocation work on the gateway's present data
                        // and not on the copies the payload was built with.
                        var mediaSummaryContainers = GetUpdatedMediaSummaryContainers(displayPayload.MediaToDisplay.ToList());
                        var currentPatient = _patientManager.CurrentPatientModel;
                        // If there is no current patient, or any media is missing from the
                        // patient's summary set, the user sees the "media has moved" warning and
                        // nothing is opened.
                        if (currentPatient == null || !VerifyMediaPatientAssignment(currentPatient.Guid, mediaSummaryContainers))
                        {
                            _confirmMessageController.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.Warning_MediaHasMoved));
                            displayPayload.Signal();
                            return;
                        }
                        // User input stays blocked, with progress shown, through relocation and
                        // the session update. It is released when this using block ends.
                        using (_userInputController.LockWithProgress())
                        {
                            var accessibleMedia = _mediaRelocationWorkflow.TryMakeMediaAccessible(mediaSummaryContainers);
                            // A null result means the media could not be made accessible; the step
                            // signals the payload and stops.
                            if (accessibleMedia == null)
                            {
                                displayPayload.Signal();
                                return;
                            }
                            // The second lease covers the roots of the containers that relocation
                            // returned. The first lease was taken on the payload's original
                            // containers.
                            var accessibleRootSummaries = accessibleMedia.Select(it => it.ContainerContext.ContextRoot).ToList();

                            using (var lock2 = _mediaLockHelper.TryLockMedia(accessibleRootSummaries))
                            {
                                if (!lock2.WasSuccessful)
                                {
                                    displayPayload.Signal();
                                    return;
                                }
                                // Only `MissingMbmException` is caught here. It is logged and
                                // shown as an open failure, and the payload is still signalled
                                // after it.
                                try
                                {
                                    AddPayloadToSession(displayPayload, accessibleMedia);
                                }
                                catch (MissingMbmException ex)
                                {
                                    _logger.Error("Could not add media to the current session.", ex);
                                    _confirmMessageController.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.Warning_OpenMediaFailed));
                                }
                                displayPayload.Signal();
                            }
                        }
                    }
                    else
                    {
                        displayPayload.Signal();
                    }
                }
            });
        }

        /// <summary>
        /// Without a strategy in the payload, `OpenThenCatalog` is used. A frame payload adds
        /// frames from its own `AddFramesContext` and ignores `accessibleMedia`. Any other payload
        /// adds the accessible containers, and the frames that were added are not used. When adding
        /// fails, the session's current workspace stays as it was and nothing is shown.
        /// </summary>
        private void AddPayloadToSession(DisplayPayload displayPayload, IReadOnlyCollection<IMediaSummaryContainer> accessibleMedia)
        {
            var workspaceSelectionStrategy = displayPayload.WorkspaceSelectionStrategy ?? _selectionStrategies.OpenThenCatalog;

            var currentSession = _mediaSessionManager.GetOrCreateCurrentMediaSession();

            IMediaWorkspaceModel workspaceToShow;
            bool success = false;
            if (displayPayload is DisplayFramePayload)
            {
                success = currentSession.TryAddFrames(
                    workspaceSelectionStrategy,
                    ((DisplayFramePayload) displayPayload).AddFramesContext,
                    out workspaceToShow);
            }
            else
            {
                IEnumerable<IMediaFrameModel> addedFrames;
                success = currentSession.TryAddMedia(workspaceSelectionStrategy, accessibleMedia, out workspaceToShow, out addedFrames);
            }
            if (success)
            {
                // Setting the current workspace must come before `TryExecute`, which shows the
                // session's current workspace.
                currentSession.CurrentMediaWorkspace = workspaceToShow;
                _showCurrentWorkspaceWorkflow.TryExecute();
            }
        }

        /// <summary>
        /// Gathers the GUIDs of every summary inside the given containers and loads them as one
        /// set. It rebuilds containers from that set and maps each input container to the rebuilt
        /// one with the same `Info.Hash`, keeping the input order. For example, inputs with hashes
        /// h1 and h2 give [rebuilt h1, rebuilt h2]. `Single` requires exactly one rebuilt container
        /// per hash and throws on none or several.
        /// </summary>
        private List<IMediaSummaryContainer> GetUpdatedMediaSummaryContainers(IReadOnlyCollection<IMediaSummaryContainer> mediaSummaryContainers)
        {
            var freshSummarySet = _mediaSummaryGateway.GetSummarySet(mediaSummaryContainers.SelectMany(it=>it.GetContainingSummaries()).Select(it=>it.Guid));
            var newContainer = _mediaSummaryContainerBuilder.BuildContainer(freshSummarySet);
            return mediaSummaryContainers.Select(it => newContainer.Single(it2=>it2.Info.Hash==it.Info.Hash)).ToList();
        }

        public void OnTerminated()
        {
        }
        #endregion

        #region IWorkflowStep
        public void Perform() { }
        /// <summary>
        /// Requires a current patient and every media GUID in that patient's summary set. With an
        /// empty `MediaToDisplay`, `All` yields true.
        /// </summary>
        public bool CanPerform(DisplayPayload displayPayload)
        {
            return _patientManager.CurrentPatientModel != null &&
                VerifyMediaPatientAssignment(_patientManager.CurrentPatientModel.Guid, displayPayload.MediaToDisplay);
        }
        #endregion

        #region Staticmethods
        /// <summary>
        /// True when at least one media is given and all of them share one `PatientGuid`. For
        /// example, {p1, p1} forms one group and gives true, while {p1, p2} forms two groups and
        /// gives false. Media that all lack a patient also form a single group.
        /// </summary>
        internal static bool CouldPerform(DisplayPayload displayPayload)
        {
            return displayPayload.MediaToDisplay.Any() && displayPayload.MediaToDisplay.GroupBy(it=>it.Info.PatientGuid).Count() == 1;
        }
        #endregion

        #region internals
        /// <summary>
        /// The patient's summary set is fetched once. `Contains` then scans its GUIDs for each
        /// media GUID, so the cost grows with media count times summary count.
        /// </summary>
        private bool VerifyMediaPatientAssignment(Guid patientGuid, IEnumerable<IMediaSummaryContainer> mediaToDisplay)
        {
            var mediaShouldBeDisplayed = mediaToDisplay.Select(m => m.Info.Guid);
            var currentMediaOfPatientGuids =
                _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid).Summaries.Select(m => m.Guid);

            return mediaShouldBeDisplayed.All(guid => currentMediaOfPatientGuids.Contains(guid));
        }
        #endregion 
    }
}
