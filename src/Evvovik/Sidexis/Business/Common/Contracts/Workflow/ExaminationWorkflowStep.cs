/*
 * Provides the workflow step for the examination workspace, found through its logical category.
 * The step can be performed only while the current media session has such a workspace. Termination
 * can be vetoed by an optional interruptor.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Step for the examination workspace, whose logical category is "Evvovik".
    /// </summary>
    public class ExaminationWorkflowStep : WorkspaceAndPhaseWorkflowStepBase
    {
        private const string WORKSPACE_CATEGORY = "Evvovik";
        private readonly IMediaSessionManager _mediaSessionManager;
        /// <summary>
        /// May be null, in which case termination is always allowed.
        /// </summary>
        private IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> _interruptor;

        public ExaminationWorkflowStep(IMediaSessionManager mediaSessionManager, IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> interruptor) : base(mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
            _interruptor = interruptor;
        }


        public override bool CanPerform()
        {
            return TryGetWorkspaceToShow(_mediaSessionManager.CurrentMediaSession) != null;
        }
        public override bool CanTerminate()
        {
            return _interruptor == null || _interruptor.CanTerminate();
        }

        /// <summary>
        /// Prefers the session's current workspace if it has the examination category. Otherwise it
        /// takes the first open workspace of that category, and it returns null when there is no
        /// session or no match.
        /// </summary>
        protected override IMediaWorkspaceModelInternal TryGetWorkspaceToShow(IMediaSessionModel currentSession)
        {
            if (currentSession == null)
            {
                return null;
            }

            IMediaWorkspaceModelInternal selectedWorkspaceModel;
            var currentWorkspace = currentSession.CurrentMediaWorkspace as IMediaWorkspaceModelInternal;
            if (currentWorkspace != null && currentWorkspace.LogicalCategoryName == WORKSPACE_CATEGORY)
            {
                selectedWorkspaceModel = currentWorkspace;
            }
            else
            {
                selectedWorkspaceModel = currentSession.OpenMediaWorkspaces.OfType<IMediaWorkspaceModelInternal>().FirstOrDefault(it => it.LogicalCategoryName == WORKSPACE_CATEGORY);
            }
            return selectedWorkspaceModel;
        }
    }
}
