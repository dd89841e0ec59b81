/*
 * After media have been moved away, this removes them from the current media session so they no
 * longer appear on screen. For each moved root it collects the Guids of the root and all its
 * children. It then removes the matching frames from dynamic workspaces, and afterwards closes
 * every open workspace whose media list still holds one of those Guids. Each of these steps runs
 * only when the workspace's query raises no objection. The session is read once from the session
 * manager and passed to every step, and a final guard makes sure a workspace is current and shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Presentation.PatientManagement
{
    public class MediaMovedHelper
    {
        private readonly IMediaSessionManager _sessionManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        private readonly ILogger _logger;

        public MediaMovedHelper(IMediaSessionManager sessionManager, ILoggerService loggerService, IMediaWorkspaceSelectionStrategies selectionStrategies, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow)
        {
            _sessionManager = sessionManager;
            _selectionStrategies = selectionStrategies;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Frame removal runs before the closing pass for each root. The closing pass queries the
        /// open workspaces again, so it acts only on workspaces that still list a moved Guid.
        /// </summary>
        public void OnMediaMoved(IEnumerable<IMediaBaseModelRoot> movedMedia)
        {
            var currentSession = _sessionManager.CurrentMediaSession;
            foreach (var media in movedMedia)
            {
                RemoveMediaFromDynamicWorkspaces(currentSession, media);
                RemoveWholeWorkspaces(currentSession, media);
            }

            // The guard runs once, after all roots are processed, and not once per root.
            GuardAtLeastOneWsOpen(_selectionStrategies, _showCurrentWorkspaceWorkflow, currentSession);
        }

        private void RemoveMediaFromDynamicWorkspaces(IMediaSessionModel currentSession, IMediaBaseModelRoot mediaRoot)
        {
            // Guids of the whole tree are used, so a frame showing a child of the moved root is
            // matched as well as one showing the root itself.
            var allMediaGuids = GetAllTreeGuids(mediaRoot);
            foreach (var dynamicWorkspace in GetWorkspacesWithMovedMedia(currentSession, mediaRoot).OfType<IDynamicMediaWorkspaceBase>())
            {
                var framesToRemove = new List<IMediaFrameModel>();
                // Matching frames are copied into their own list, so Remove below gets a fixed set
                // instead of a lazy query over the collection it changes.
                framesToRemove.AddRange(dynamicWorkspace.MediaFrames.Where(e => allMediaGuids.Contains(e.MediaRoot.Guid)).ToList());

                // A workspace can list the media without showing it in any frame. That case is
                // only logged and skipped, which leaves the workspace to the closing pass.
                if (!framesToRemove.Any())
                {
                    _logger.WarnFormat("Media that was contained in the media list of a workspace (type {0}) didn't have any frames in that workspace.", dynamicWorkspace.LogicalTypeName);
                    continue;
                }

                // The objection query is materialised once, so the check and the log message see
                // the same result.
                var canRemove = dynamicWorkspace.CanRemoveQuery(framesToRemove).ToList();
                if (canRemove.IsUnobjected())
                {
                    dynamicWorkspace.Remove(framesToRemove);
                }
                else
                {
                    // On objection the frames stay, and RemoveWholeWorkspaces later tries to close
                    // the whole workspace if it still lists the media.
                    _logger.WarnFormat("Removal of frame which shows moved media failed. Reason: {0}. Trying to close entire workspace instead.", string.Join(",", canRemove));
                }
            }
        }

        private void RemoveWholeWorkspaces(IMediaSessionModel currentSession, IMediaBaseModelRoot mediaGuid)
        {
            // GetWorkspacesWithMovedMedia returns a list copy, so currentSession.Remove inside
            // this loop does not change the sequence being enumerated.
            foreach (var workspace in GetWorkspacesWithMovedMedia(currentSession, mediaGuid))
            {
                var closableQuery = workspace.CanCloseQuery().ToList();
                if (closableQuery.IsUnobjected())
                {
                    currentSession.Remove(workspace);
                }
                else
                {
                    // A workspace that objects to closing stays open with the moved media and is
                    // only logged as an error.
                    _logger.ErrorFormat("Closing of Workspace {0} which contains moved media failed. Reason: {1}", workspace, string.Join(",", closableQuery));
                }
            }
        }

        private static IEnumerable<Guid> GetAllTreeGuids(IMediaBaseModelRoot mediaRoot)
        {
            // GetSelfAndAllChildrenModels includes the root itself. ToList fixes the result, so
            // repeated Contains checks do not re-walk the tree.
            return mediaRoot.GetSelfAndAllChildrenModels().Select(it => it.Guid).ToList();
        }

        private static IEnumerable<IMediaWorkspaceModel> GetWorkspacesWithMovedMedia(IMediaSessionModel currentSession, IMediaBaseModelRoot mediaRoot)
        {
            var allMediaGuids = GetAllTreeGuids(mediaRoot);
            // Matches on a workspace's media list rather than its frames. This makes it find every
            // workspace type, not just dynamic ones.
            return currentSession.OpenMediaWorkspaces
                .Where(w => w.Media
                    .Any(m => allMediaGuids.Contains(m.Guid))).ToList();
        }

        /// <summary>
        /// When no workspace is left, an empty one is opened using the OpenThenCatalog strategy,
        /// made current and shown. If TryAddMedia fails, the session stays with no workspace. When
        /// the current one was closed and others stay open, the first of them is made current and shown.
        /// </summary>
        private static void GuardAtLeastOneWsOpen(IMediaWorkspaceSelectionStrategies selectionStrategies, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow, IMediaSessionModel currentSession)
        {
            if (currentSession.OpenMediaWorkspaces.Any)
            {
                showCurrentWorkspaceWorkflow.TryExecuteNextWhenNoneCurrent();
                return;
            }

            if (currentSession.TryAddMedia(selectionStrategies.OpenThenCatalog, new List<IMediaSummaryContainer>(), out var newWorkspace, out _))
            {
                currentSession.CurrentMediaWorkspace = newWorkspace;
                showCurrentWorkspaceWorkflow.TryExecute();
            }
        }
    }
}
