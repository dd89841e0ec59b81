using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// The plan-and-treat step of the workflow: it shows a workspace of a planning plug-in, the current workspace
    /// when it is one, else the first one open; without one it cannot be performed. Its title is that workspace's;
    /// the plug-ins name no icon of the step.
    /// </summary>
    internal class PlanAndTreatWorkflowStep : WorkspaceAndPhaseWorkflowStepBase, IPlanAndTreatWorkflowStep
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        public PlanAndTreatWorkflowStep(IMediaSessionManager mediaSessionManager) : base(mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
        }

        public Uri IconUri => null;

        public string Title => TryGetWorkspaceToShow(_mediaSessionManager.CurrentMediaSession)?.Title;

        protected override IMediaWorkspaceModelInternal TryGetWorkspaceToShow(IMediaSessionModel currentSession)
        {
            if (currentSession == null)
            {
                return null;
            }

            return currentSession.CurrentMediaWorkspace as WrappingWorkspaceModel
                   ?? currentSession.OpenMediaWorkspaces.OfType<WrappingWorkspaceModel>().FirstOrDefault();
        }
    }
}
