/*
 * Turns a creation handle into a live workspace. It gets the prototype registered for the handle's
 * configuration, creates a WrappingWorkspaceModel, wires its controller to the show and close
 * logic here, and adds the workspace to the current media session. Showing makes the workspace
 * current and registers its view. Closing removes it from the session and then moves the workflow
 * on. The registrar must be configured before any handle is used, or the prototype lookup fails.
 */
using System;
using Evvovik.Api.Common.V2.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using IMediaWorkspaceManager = VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceManager;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    internal class WorkspaceFactory : IWorkspaceFactory
    {
        private readonly WorkspaceRegistrar _workspaceRegistrar;
        private readonly IWorkflowManager _workflowManager;
        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaSessionManager _mediaSessionManager;

        public WorkspaceFactory(
            WorkspaceRegistrar workspaceRegistrar, 
            IWorkflowManager workflowManager,
            VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaSessionManager mediaSessionManager)
        {
            _workspaceRegistrar = workspaceRegistrar;
            _workflowManager = workflowManager;
            _mediaSessionManager = mediaSessionManager;
        }

        public IWorkspaceController CreateWorkspaceController(IWorkspaceCreationHandle workspaceCreationHandle)
        {
            // Only handles made by WorkspaceRegistrar.RegisterWorkspaceType pass this check; any
            // other implementation, or null, throws.
            if (!(workspaceCreationHandle is WorkspaceCreationHandle creationHandle))
            {
                throw new Exception("Cannot show workspace because the handle wasn't registered at the system.");
            }

            var workspaceModel = (WrappingWorkspaceModel)_workspaceRegistrar
                .GetPrototypeFor(creationHandle.WorkspaceTypeConfiguration).GetInstance();
            // The lambdas capture this workspace instance, so each controller always acts on the
            // workspace it was created with.
            workspaceModel.WorkspaceController.ShowAction = () => DefaultShowAction(workspaceModel);
            workspaceModel.WorkspaceController.CloseAction = () => DefaultCloseAction(workspaceModel);

            _mediaSessionManager.GetOrCreateCurrentMediaSession().Add(workspaceModel);

            return workspaceModel.WorkspaceController;
        }

        private void DefaultCloseAction(WrappingWorkspaceModel workspaceModel)
        {
            _mediaSessionManager.GetOrCreateCurrentMediaSession().Remove(workspaceModel);

            // After removal the examination step is tried first, and the patient selection step
            // only if that is not possible; if neither can run, nothing more happens.
            if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
            }
            else if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
            }
        }

        private void DefaultShowAction(WrappingWorkspaceModel workspaceModel)
        {
            // WrappingWorkspaceModel.OnClosing sets IsClosed, so a controller cannot show its
            // workspace again once it has closed.
            if (workspaceModel.IsClosed)
            {
                throw new Exception("This workspace instance has already been closed and cannot be shown again.");
            }

            _mediaSessionManager.GetOrCreateCurrentMediaSession().CurrentMediaWorkspace = workspaceModel;
            workspaceModel.Show();
        }

        public void CreateAndShowWorkspace(IWorkspaceCreationHandle workspaceCreationHandle)
        {
            CreateWorkspaceController(workspaceCreationHandle).Show();
        }
    }
}
