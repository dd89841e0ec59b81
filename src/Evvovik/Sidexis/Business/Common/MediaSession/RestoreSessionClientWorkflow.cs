/*
 * Restores a saved media session for its patient, keeping the user interface locked behind a
 * progress display while it runs. A call passes the patient registration step check, sets the
 * re-entry flag, takes the input lock and registers the patient synchronously. It then runs the
 * session restore on a background task. A continuation turns each reported restoration issue into
 * a confirmation message, shows the current workspace, and finally clears the flag and releases
 * the lock. The flag and the lock handle are shared between the calling thread and that
 * continuation.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.MediaSession
{
    /// <summary>
    /// This controller executes the restore session workflow
    /// </summary>
    public class RestoreSessionClientWorkflow
    {
        /// <summary>
        /// Maps each restoration issue to the text shown to the user; issues with no entry fall
        /// back to the enum name in the continuation below.
        /// </summary>
        private static readonly IDictionary<WorkspaceRestorationIssue, string> _restorationNotificationDictionary = new Dictionary<WorkspaceRestorationIssue, string>();
        private readonly IUserInputController _userInputController;
        private readonly IWorkflowManager _workflowManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private readonly ILogger _logger;

        // Used to prevent double calls
        private bool _isRestoring;

        /// <summary>
        /// Runs once before the type is first used; Dictionary.Add throws on a repeated key, so
        /// each issue may appear only once here.
        /// </summary>
        static RestoreSessionClientWorkflow()
        {
            // A frame or a workspace that could not be restored share one message.
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.FrameRestoreException, BasicResources.ConfirmPartialRestoreDueToErrors);
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.WorkspaceTypeNotFound, BasicResources.ConfirmPartialRestoreDueToErrors);
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.MediaDeleted, BasicResources.ConfirmPartialRestoreDueToDeletedMedia);
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.CannotLockMedia, BasicResources.ConfirmPartialRestoreDueToNoLockAcquired);
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.CannotAllocateMemory, BasicResources.ConfirmPartialRestoreDueToInsufficientMemory);
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.MediaExcluded, BasicResources.ConfirmPartialRestoreDueToExcludedMedia);
            _restorationNotificationDictionary.Add(WorkspaceRestorationIssue.MediaMoved, BasicResources.ConfirmPartialRestoreDueToMovedMedia);
        }

        /// <summary>
        /// The constructor for the restore session controller.
        /// </summary>
        /// <param name="userInputController">To lock the user interface</param>
        /// <param name="workflowManager">To execute the workflow steps</param>
        /// <param name="mediaSessionManager">To restore the session</param>
        /// <param name="eventAggregator">To publish the notification event</param>
        /// <param name="loggerService">To create a logger</param>
        /// <param name="dispatcherContext">To publish the exception in an asnyc call on the UI thread</param>
        /// <param name="showCurrentWorkspaceWorkflow">To show current workspace in case of new media session id was created</param>
        public RestoreSessionClientWorkflow(IUserInputController userInputController, IWorkflowManager workflowManager, IMediaSessionManager mediaSessionManager, IFenterixEventAggregator eventAggregator, ILoggerService loggerService, IUIDispatcherContext dispatcherContext, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow)
        {
            _userInputController = userInputController;
            _workflowManager = workflowManager;
            _mediaSessionManager = mediaSessionManager;
            _eventAggregator = eventAggregator;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            // The logger is created for the runtime type, so a subclass would log under its own
            // name.
            _logger = loggerService.GetLogger(GetType());
            _dispatcherContext = dispatcherContext;
        }

        /// <summary>
        /// Restores the given media session for its patient
        /// </summary>
        /// <param name="sessionToRestore">The session to restore</param>
        public void RestoreLastSession(MediaSessionSummary sessionToRestore)
        {
            // Set before any work starts and cleared only by the failure catch, the continuation's
            // finally or ResetRestoreSessionLock, so a second call while a restore is pending
            // returns silently.
            if (_isRestoring)
            {
                // Already processing restoration, do nothing
                return;
            }

            // Checked before the flag or the lock is taken, so a refused step leaves nothing to
            // undo.
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(sessionToRestore.PatientGuid)))
            {
                // You may not acquire the lock
                return;
            }

            _isRestoring = true;
            // This handle must be disposed exactly once on every path: in the catch below if setup
            // fails, otherwise in the continuation's finally.
            var userInputLockHandle = _userInputController.LockWithProgress();
            System.Threading.Tasks.Task<WorkspaceRestorationResult> restorationTask;

            // Patient registration runs on the calling thread; only RestoreMediaSession is moved
            // to the thread pool by StartNew.
            try
            {
                _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(sessionToRestore.PatientGuid));
                // Success
                restorationTask = System.Threading.Tasks.Task.Factory
                    .StartNew(() => _mediaSessionManager.RestoreMediaSession(sessionToRestore.Guid));
            }
            catch (Exception exception)
            {
                // No continuation gets attached on this path, so the flag and lock are released
                // here before the exception is reported and rethrown to the caller.
                _isRestoring = false;
                userInputLockHandle.Dispose();
                HandleUnexpectedRestorationException(exception);
                throw;
            }

            // ContinueWith is given no options, so this runs whether the restore completed or
            // faulted.
            restorationTask
                .ContinueWith(task =>
                    {
                        try
                        {
                            // If the restore faulted, reading Result throws an AggregateException,
                            // which skips the messages and the workspace display and lands in the
                            // catch.
                            foreach (var restorationIssue in task.Result.Issues)
                            {
                                string userInformationText;

                                // One message is published per issue, so two issues sharing a
                                // text, for example FrameRestoreException and
                                // WorkspaceTypeNotFound, publish the same message twice.
                                if (_restorationNotificationDictionary.TryGetValue(restorationIssue, out userInformationText))
                                {
                                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(userInformationText));
                                }
                                else
                                {
                                    _logger.Warn("Restoration issue found without user notification test, using ToString(): " + restorationIssue);
                                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(restorationIssue.ToString()));
                                }
                            }
                            // Runs only after every issue message has been published without an
                            // exception.
                            _showCurrentWorkspaceWorkflow.TryExecute();
                        }
                        catch (Exception e)
                        {
                            // Unwraps one level of AggregateException so the log and the user
                            // message carry the inner cause.
                            HandleUnexpectedRestorationException(e is AggregateException ? e.InnerException : e);
                            // The original exception is rethrown on the UI thread, because an
                            // exception left inside the continuation task would not reach any
                            // caller.
                            _dispatcherContext.BeginInvoke(() => { throw e; });
                        }
                        finally
                        {
                            // Runs on the pool thread after the catch, so the UI stays locked
                            // until any error handling above has finished.
                            _isRestoring = false;
                            userInputLockHandle.Dispose();
                        }
                    });
        }

        private void HandleUnexpectedRestorationException(Exception ex)
        {
            // Called from both the synchronous setup failure and the continuation; each call logs
            // the error and publishes the generic partial-restore message.
            _logger.Error("Restoring session failed: Could not create the restoration task.", ex);

            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(BasicResources.ConfirmPartialRestoreDueToErrors));
        }

        /// <summary>
        /// Resets the internal lock
        /// </summary>
        public void ResetRestoreSessionLock()
        {
            // Clears only the flag and does not dispose any pending lock handle, so a new restore
            // may start while an earlier continuation is still running.
            _isRestoring = false;
        }
    }
}
