using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Void = Evvovik.Sidexis.Business.Common.Contracts.Workflow.Void;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The client's workflow as the SLIDA tokens move it: each step is performed only where the workflow allows it,
    /// and the result tells whether it was.
    /// </summary>
    public class TokenProcessingWorkflow : ITokenProcessingWorkflow
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryTreeBuilder _mediaSummaryTreeBuilder;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly IMediaSessionManager _mediaSessionManager;

        public TokenProcessingWorkflow(IWorkflowManager workflowManager, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryTreeBuilder mediaSummaryTreeBuilder,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, IMediaSessionManager mediaSessionManager)
        {
            _workflowManager = workflowManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryTreeBuilder = mediaSummaryTreeBuilder;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaSessionManager = mediaSessionManager;
        }

        public bool PerformWorkflowStepPatientRegistration(Guid patientGuid)
        {
            return TryPerform<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(patientGuid));
        }

        /// <summary>
        /// Shows the media selection of the registered patient; an unknown medium (Guid.Empty) leaves the choice to
        /// the user.
        /// </summary>
        public bool PerformWorkflowStepMediaSelection(Guid mediaGuid)
        {
            return TryPerform<MediaSelectionWorkflowStep, Void>(null);
        }

        public bool PerformWorkflowStepDisplayMedia(Guid mediaGuid)
        {
            return PerformWorkflowStepDisplayMediaList(new List<Guid> { mediaGuid });
        }

        public bool PerformWorkflowStepDisplayMediaList(List<Guid> mediaGuidList)
        {
            var summaries = _mediaSummaryGateway.GetSummarySet(mediaGuidList);
            var media = _mediaSummaryTreeBuilder.BuildTypedTree(summaries).SelectMany(_mediaSummaryContainerBuilder.BuildContainer).ToList();
            return media.Any() && TryPerform<DisplayMediaWorkflowStep, DisplayMediaPayload>(new DisplayMediaPayload(media));
        }

        /// <summary>
        /// Registers the patient of the token and shows the patient selection with it.
        /// </summary>
        public bool PerformWorkflowStepPatientSelection(Guid patientGuid)
        {
            return PerformWorkflowStepPatientRegistration(patientGuid) && TryPerform<PatientSelectionWorkflowStep, PatientSelectionParameter>(null);
        }

        public bool IsMediaAlreadyOpenedInAnyMediaWorkspace(Guid mediaGuid)
        {
            var session = _mediaSessionManager.CurrentMediaSession;
            return session != null && session.OpenMediaWorkspaces.Any(workspace => workspace.Media.Any(medium => medium.Guid == mediaGuid));
        }

        private bool TryPerform<TStep, TPayload>(TPayload payload) where TStep : IWorkflowStep<TPayload>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep, TPayload>(payload))
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep, TPayload>(payload);
            return true;
        }
    }
}
