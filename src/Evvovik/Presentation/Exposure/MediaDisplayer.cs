/*
 * Sends media for display through the workflow manager, one examination at a time. Each public
 * entry point takes items tagged with an exam Guid and groups them by that Guid. It turns each
 * group's media into summary containers and picks a workspace selection strategy: the open
 * workspace whose Guid equals the exam Guid if it can take the summaries, otherwise a catalog
 * workspace of the proposed type. It then builds a payload, skips that exam if the workflow step
 * may not run, and otherwise performs the step and calls WaitFor before moving on. When no media
 * session is obtained, nothing is displayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using MediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Exposure
{
    public class MediaDisplayer : IMediaDisplayer
    {

        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        /// <summary>
        /// Converts media base models into summary containers; it is used both to build summaries
        /// and inside frame payloads.
        /// </summary>
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;

        public MediaDisplayer(IMediaSessionManager mediaSessionManager, IWorkflowManager workflowManager, IMediaWorkspaceManager mediaWorkspaceManager, IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper)
        {
            this._mediaSessionManager = mediaSessionManager;
            this._workflowManager = workflowManager;
            this._mediaWorkspaceManager = mediaWorkspaceManager;
            this._baseToSummaryHelper = mediaBaseModelToSummaryHelper;
        }

        /// <summary>
        /// proposedWorkspaceType is consulted for an exam only when no open workspace with that
        /// exam's Guid accepts its summaries; if it is null as well, the payload is built with a
        /// null strategy.
        /// </summary>
        public void AddMediaToWorkspace(IList<Tuple<IMediaBaseModel, Guid>> models, string proposedWorkspaceType = null)
        {
            IMediaSessionModel session = _mediaSessionManager.GetOrCreateCurrentMediaSession();
            // A null session ends the call before any grouping, so no exam is displayed.
            if (session == null)
                return;

            // Example: inputs (A,g1), (B,g2), (C,g1) give g1 -> [A,C] and g2 -> [B], so at most
            // two payloads are sent.
            var myDictionary = BuildDictionary(models);

            foreach (var examGuid in myDictionary.Keys)
            {
                IList<MediaSummaryContainer.Types.IMediaSummaryContainer> summariesForThisExamID = GetSummariesForThisExamGuid(myDictionary, examGuid);

                // The matching open workspace takes precedence; the catalog lookup runs only when
                // that attempt yields null.
                IMediaWorkspaceSelectionStrategy mediaWorkspaceSelectionStrategy = TryGetExisitingOrNewWorkspaceStrategy(session, examGuid, summariesForThisExamID) ??
                                                                                   TryGetStrategyForProposedWorkspace(proposedWorkspaceType, myDictionary[examGuid]);

                var payload = new DisplayMediaPayload(summariesForThisExamID, mediaWorkspaceSelectionStrategy);
                // A refused step skips only this exam; the remaining exam groups are still tried.
                if (!_workflowManager.CanPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload))
                    continue;

                _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload);
                // WaitFor is called before the loop advances, so this method does not start the
                // next exam's payload until it returns.
                payload.WaitFor();
            }


        }

        /// <summary>
        /// The flow matches the other overload, but the fallback workspace type is fixed to
        /// Lightdesk and the payload carries frame models; here the summaries serve only the CanAdd
        /// check against an existing workspace.
        /// </summary>
        public void AddMediaToWorkspace(IList<IConvertedDdToFenterixData> convertedDdToFenterixDatas)
        {
            IMediaSessionModel session = _mediaSessionManager.GetOrCreateCurrentMediaSession();
            if (session == null)
                return;

            var myDictionary = BuildDictionary(convertedDdToFenterixDatas);

            foreach (var examGuid in myDictionary.Keys)
            {
                IList<MediaSummaryContainer.Types.IMediaSummaryContainer> summariesForThisExamID = GetSummariesForThisExamGuid(myDictionary, examGuid);

                IMediaWorkspaceSelectionStrategy mediaWorkspaceSelectionStrategy = TryGetExisitingOrNewWorkspaceStrategy(session, examGuid, summariesForThisExamID) ??
                                                                                   TryGetStrategyForProposedWorkspace("Lightdesk", myDictionary[examGuid]);


                // Frames come from the original input filtered by exam Guid and keep input order;
                // the grouped dictionary holds only base models, not frames.
                var myAddFrameContext = new AddFramesContext(convertedDdToFenterixDatas.Where(data => data.ExamGuid == examGuid).Select(data => data.MediaFrameModel).ToList());
                var payload = new DisplayFramePayload(_baseToSummaryHelper, myAddFrameContext, mediaWorkspaceSelectionStrategy);
                if (!_workflowManager.CanPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayFramePayload>(payload))
                    continue;

                _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayFramePayload>(payload);
                payload.WaitFor();
            }
        }

        /// <summary>
        /// Each model is mapped to its representative container, and null results are dropped, so
        /// three models with one null result yield two summaries. An empty list can result and is
        /// still passed on.
        /// </summary>
        private List<MediaSummaryContainer.Types.IMediaSummaryContainer> GetSummariesForThisExamGuid(Dictionary<Guid, List<IMediaBaseModel>> myDictionary, Guid examGuid)
        {
            return myDictionary[examGuid].Select(b => _baseToSummaryHelper.GetMediaContainerForRepresentative(b)).Where(s => s != null).ToList();
        }

        /// <summary>
        /// Groups by Item2, the exam Guid, keeping Item1; a model listed twice under the same Guid
        /// appears twice in its list.
        /// </summary>
        private static Dictionary<Guid, List<IMediaBaseModel>> BuildDictionary(IEnumerable<Tuple<IMediaBaseModel, Guid>> models)
        {
            return models.GroupBy(key => key.Item2, value => value.Item1).ToDictionary(key => key.Key, value => value.ToList());
        }

        /// <summary>
        /// Uses the same grouping, keyed by ExamGuid, over each item's MediaBaseModel.
        /// </summary>
        private static Dictionary<Guid, List<IMediaBaseModel>> BuildDictionary(IEnumerable<IConvertedDdToFenterixData> convertedDdToFenterixDatas)
        {
            return convertedDdToFenterixDatas.GroupBy(data => data.ExamGuid, value => value.MediaBaseModel).ToDictionary(key => key.Key, value => value.ToList());
        }

        /// <summary>
        /// Returns null when no open workspace has the exam's Guid or when CanAdd rejects the
        /// summaries; a null result lets the caller fall back to a proposed workspace type.
        /// </summary>
        private static IMediaWorkspaceSelectionStrategy TryGetExisitingOrNewWorkspaceStrategy(IMediaSessionModel session, Guid examGuid, IEnumerable<MediaSummaryContainer.Types.IMediaSummaryContainer> summariesForThisExamID)
        {
            var currentWorkspace = session.OpenMediaWorkspaces.FirstOrDefault(mediaWorkspaceModel => mediaWorkspaceModel.Guid == examGuid);
            if (currentWorkspace == null)
                return null;

            if (!currentWorkspace.CanAdd(summariesForThisExamID))
                return null;

            return currentWorkspace.AsSelection();
        }

        private IMediaWorkspaceSelectionStrategy TryGetStrategyForProposedWorkspace(string proposedWorkspaceType, IList<IMediaBaseModel> modelsForExamID)
        {
            // With no proposed type there is no fallback, and the caller passes a null strategy
            // into its payload.
            if (proposedWorkspaceType == null)
                return null;

            // When no catalog entry has this LogicalTypeName, null is returned and the
            // remaining examinations are still displayed.
            var prototype = _mediaWorkspaceManager.MediaWorkspaceCatalog.FirstOrDefault(candidate => candidate.LogicalTypeName == proposedWorkspaceType);
            if (prototype == null)
                return null;

            return prototype.AsSelection();
        }
    }
}
