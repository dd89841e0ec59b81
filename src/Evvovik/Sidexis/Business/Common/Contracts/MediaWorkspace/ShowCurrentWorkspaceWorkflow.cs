using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// Brings the workflow to the step that shows the current workspace of the current media session:
    /// the examination step for a workspace of the category "Evvovik", the plan-and-treat step, where
    /// one is registered, for any other. Callers set the current workspace first.
    /// </summary>
    public class ShowCurrentWorkspaceWorkflow
    {
        private const string EXAMINATION_WORKSPACE_CATEGORY = "Evvovik";
        private readonly IWorkflowManager _workflowManager;
        private readonly IMediaSessionManager _mediaSessionManager;

        public ShowCurrentWorkspaceWorkflow(IWorkflowManager workflowManager, IMediaSessionManager mediaSessionManager)
        {
            _workflowManager = workflowManager;
            _mediaSessionManager = mediaSessionManager;
        }

        /// <summary>
        /// False when there is no current workspace or its step refuses; true when its step is active
        /// afterwards.
        /// </summary>
        public bool TryExecute()
        {
            var currentSession = _mediaSessionManager.CurrentMediaSession;
            var currentWorkspace = currentSession != null ? currentSession.CurrentMediaWorkspace : null;
            if (currentWorkspace == null)
            {
                return false;
            }

            if (currentWorkspace.LogicalCategoryName == EXAMINATION_WORKSPACE_CATEGORY)
            {
                return TryActivate<ExaminationWorkflowStep>();
            }
            return _workflowManager.TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>() != null && TryActivate<IPlanAndTreatWorkflowStep>();
        }

        /// <summary>
        /// For callers that took a workspace out of the session (hiding, erasing or moving its media): when it was the
        /// current one and others stay open, the first of them becomes current and is shown, as closing by shortcut does.
        /// </summary>
        public void TryExecuteNextWhenNoneCurrent()
        {
            var currentSession = _mediaSessionManager.CurrentMediaSession;
            if (currentSession != null && currentSession.CurrentMediaWorkspace == null && currentSession.OpenMediaWorkspaces.Any)
            {
                currentSession.CurrentMediaWorkspace = currentSession.OpenMediaWorkspaces[0];
                TryExecute();
            }
        }

        /// <summary>
        /// An active step is not performed again: the now-current workspace is shown in it.
        /// </summary>
        private bool TryActivate<TStep>() where TStep : IWorkflowStep
        {
            if (_workflowManager.ActiveWorkflowStep is TStep)
            {
                (_mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace as IMediaWorkspaceModelInternal)?.Show();
                return true;
            }
            if (!_workflowManager.CanPerformWorkflowStep<TStep>())
            {
                return false;
            }
            _workflowManager.PerformWorkflowStep<TStep>();
            return true;
        }
    }
}
