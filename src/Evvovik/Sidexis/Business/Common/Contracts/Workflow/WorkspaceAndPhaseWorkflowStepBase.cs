using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// A step that shows a workspace of the current media session; the derived step picks which.
    /// It takes no input: the <see cref="Void"/> payload calls do the same as the calls without one.
    /// </summary>
    public abstract class WorkspaceAndPhaseWorkflowStepBase : IWorkflowStep<Void>
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        protected WorkspaceAndPhaseWorkflowStepBase(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
        }

        public virtual bool CanTerminate()
        {
            return true;
        }

        public virtual bool CanPerform()
        {
            return TryGetWorkspaceToShow(_mediaSessionManager.CurrentMediaSession) != null;
        }

        /// <summary>
        /// Makes the step's workspace the session's current one and shows it.
        /// </summary>
        public virtual void Perform()
        {
            var session = _mediaSessionManager.CurrentMediaSession;
            var workspace = TryGetWorkspaceToShow(session);
            if (workspace != null)
            {
                session.CurrentMediaWorkspace = workspace;
                workspace.Show();
            }
        }

        public virtual void OnTerminated()
        {
        }

        public bool CanPerform(Void input)
        {
            return CanPerform();
        }

        public void Perform(Void input)
        {
            Perform();
        }

        /// <summary>
        /// The workspace of the session that this step shows, or null when it has none.
        /// </summary>
        protected abstract IMediaWorkspaceModelInternal TryGetWorkspaceToShow(IMediaSessionModel currentSession);
    }
}
