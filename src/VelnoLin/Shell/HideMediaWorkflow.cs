/*
 * Manages hiding and unhiding media items, checking first whether the change is allowed and then
 * asking the media manager to perform it. HideMedia and UnHideMedia ask the user to confirm, run
 * the matching Can query, call the media manager, and broadcast a HideMediaNotification carrying
 * the affected guids. The constructor subscribes to that notification. When a Hidden notification
 * is received, OnHideMedia removes frames, or whole workspaces, that still show the hidden media
 * in the current session. It then lets ShowCurrentWorkspaceWorkflow choose a workspace if none is
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace VelnoLin.Shell
{
    public class HideMediaWorkflow : IHideMediaWorkflow
    {
        private readonly IMediaSessionManager _sessionManager;
        private readonly IMediaManagerInternal _mediaManager;
        private readonly IDialogService _dialogService;
        private readonly INotificationClient _notificationClient;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly ILogger _logger;
        /// <summary>
        /// Used only at the end of OnHideMedia, after workspaces may have been closed.
        /// </summary>
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;

        public HideMediaWorkflow(ILoggerService loggerService, IMediaSessionManager sessionManager, IMediaManagerInternal mediaManager, IDialogService dialogService, INotificationClient notificationClient, IFenterixEventAggregator eventAggregator, IViewsetQueryService viewsetQueryService, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow)
        {
            _sessionManager = sessionManager;
            _mediaManager = mediaManager;
            _dialogService = dialogService;
            _notificationClient = notificationClient;
            _eventAggregator = eventAggregator;
            _viewsetQueryService = viewsetQueryService;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            _logger = loggerService.GetLogger(GetType());

            // The subscription covers notifications of either action, but only Hidden ones start
            // workspace cleanup. UnHidden notifications are received and ignored.
            notificationClient.RegisterFor<HideMediaNotification>(n =>
            {
                if (n.Action == HideMediaAction.Hidden)
                {
                    OnHideMedia(n.MediaList);
                }
            });
        }

        /// <summary>
        /// Returns a single rejection at the first failing check. If every check passes, the result
        /// is whatever the chosen workspace reports about removing its frames.
        /// </summary>
        public IEnumerable<QueryObjection> CanHideMedia(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel.IsDeleted)
            {
                return new QueryRejection(WidgetResources.MediaDeleteDialog_CannotHideDueToAlreadyHidden).AsEnumerable<QueryObjection>();
            }

            // Rejects when the guids collected from the viewset for this media include the media's
            // own guid.
            if (_viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(mediaBaseModel).Contains(mediaBaseModel.Guid))
            {
                return new QueryRejection(WidgetResources.MediaDeleteDialog_CannotHideDueToBeingPartOfAFMXSeries).AsEnumerable<QueryObjection>();
            }

            // Covers the specialized subtree root and all its children, so hiding one item is
            // checked against every related model.
            var mediaList = _mediaManager.GetSpecializedSubtreeRoot(mediaBaseModel).GetSelfAndAllChildrenModels().ToList();
            // With no current session the list is empty, so the count check below rejects with a
            // count of 0.
            var openWorkspaces = _sessionManager.CurrentMediaSession?.OpenMediaWorkspaces.Where(openWorkspace => openWorkspace.Media.Intersect(mediaList).Any()).ToList()
                                 ?? new List<IMediaWorkspaceModel>();
            // Exactly one open workspace may show the media. For example, if two workspaces each
            // display a child of the subtree, the count is 2 and the formatted rejection reports
            // 2.
            if (openWorkspaces.Count != 1)
            {
                return new QueryRejection(string.Format(WidgetResources.MediaDeleteDialog_CannotDeleteDueToInvalidOpenCount, openWorkspaces.Count)).AsEnumerable<QueryObjection>();
            }

            var openWorkspace = openWorkspaces.Single();
            // Lazy sequence of frames whose root model is in the subtree, evaluated when
            // CanRemoveQuery enumerates it.
            var frames = openWorkspace.MediaFrames.Where(frame => mediaList.Contains(frame.MediaRoot));

            return openWorkspace.CanRemoveQuery(frames);
        }

        public IEnumerable<QueryObjection> CanUnHideMedia(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel.IsHidden)
            {
                return Enumerable.Empty<QueryObjection>();
            }

            return new QueryRejection(WidgetResources.MediaEraser_MediaNotHidden).AsEnumerable<QueryObjection>();
        }

        /// <summary>
        /// With suppressUserMessage set, the confirmation dialog is skipped and refusals surface as
        /// exceptions instead of published messages, so callers without a user must handle them.
        /// </summary>
        public void HideMedia(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false)
        {
            if (!suppressUserMessage)
            {
                var ok = new Option(BasicResources.Yes, new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconApply.png"));
                var cancel = new Option(BasicResources.No, new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconCancel.png"));
                var options = new[] { ok, cancel }.ToList();

                var option = _dialogService.ShowOptionsDialog(new OptionsDialogData(BasicResources.HideMediaTitle, BasicResources.HideMediaDescription, options));
                // Any answer other than Yes, including closing the dialog, cancels without side
                // effects.
                if (option != ok)
                {
                    return;
                }
            }

            var querys = CanHideMedia(mediaBaseModel).ToList();
            if (querys.IsRejected())
            {
                if (suppressUserMessage)
                {
                    // Joins every objection description with CRLF into a single exception message.
                    throw new Exception("Media cannot be deleted: " + querys.Select(it => it.Description).Aggregate((a, b) => a + "\r\n" + b));
                }

                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(querys.Select(c => c.Description), null));
                return;
            }

            try
            {
                // The out parameter yields the guids the manager actually hid, which can differ
                // from the passed model alone. These guids are what the notification carries to
                // OnHideMedia.
                _mediaManager.HideMedia(mediaBaseModel, out var hiddenMediaGuids);
                _notificationClient.Inform(new HideMediaNotification(hiddenMediaGuids, HideMediaAction.Hidden));
            }
            catch (FenterixLockMediaException)
            {
                if (suppressUserMessage)
                {
                    // The lock failure is rethrown unchanged so the caller sees the original
                    // exception type.
                    throw;
                }

                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(WidgetResources.MediaDeleteDialog_CannotHideDueToFailedLock, null));
            }
        }

        /// <summary>
        /// Always confirms with the user. Unlike HideMedia, it has no silent variant and never
        /// throws on refusal or lock failure.
        /// </summary>
        public void UnHideMedia(IMediaBaseModel mediaBaseModel)
        {
            var ok = new Option(BasicResources.Yes, new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconApply.png"));
            var cancel = new Option(BasicResources.No, new Uri("pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconCancel.png"));
            var options = new[] { ok, cancel }.ToList();

            var option = _dialogService.ShowOptionsDialog(new OptionsDialogData(WidgetResources.MediaRestoreDialog_RestoreMedia, WidgetResources.MediaRestoreDialog_QuestionRestoreMedia, options));
            if (option != ok)
            {
                return;
            }

            // The only check is that the media is currently hidden.
            var querys = CanUnHideMedia(mediaBaseModel).ToList();
            if (querys.IsRejected())
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(querys.Select(c => c.Description), null));
                return;
            }

            try
            {
                _mediaManager.UnHideMedia(mediaBaseModel, out var unhiddenMediaGuids);
                // Broadcasts UnHidden. The constructor's handler ignores this action, so no
                // workspace changes follow.
                _notificationClient.Inform(new HideMediaNotification(unhiddenMediaGuids, HideMediaAction.UnHidden));
            }
            catch (FenterixLockMediaException)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(WidgetResources.MediaRestoreDialog_QuestionUnHideMedia, null));
            }
        }

        private void OnHideMedia(IEnumerable<Guid> mediaGuids)
        {
            // Materializes the guids once, because they are searched repeatedly inside the nested
            // loops below.
            var mediaGuidsArray = mediaGuids as Guid[] ?? mediaGuids.ToArray();
            // Without a current session there are no open workspaces to clear.
            var mediaSession = _sessionManager.CurrentMediaSession;
            if (mediaSession == null)
            {
                return;
            }

            // Copied into a list so that removing a workspace from the session inside the loop
            // does not change the sequence being iterated.
            var workspacesToClose = mediaSession.OpenMediaWorkspaces.Where(w => w.Media.Any(m => mediaGuidsArray.Contains(m.Guid))).ToList();
            foreach (var workspace in workspacesToClose)
            {
                var affectedFrames = new List<IMediaFrameModel>();
                // Gathers, for each hidden guid, the workspace frames whose root model has that
                // guid.
                foreach (var mbm in mediaGuidsArray)
                {
                    affectedFrames.AddRange(workspace.MediaFrames.Where(e => e.MediaRoot.Guid == mbm).ToList());
                }

                // A workspace that lists the media but has no frame for it is logged and left
                // untouched.
                if (!affectedFrames.Any())
                {
                    _logger.WarnFormat("Media that was contained in the media list of a workspace (type {0}) didn't have any frames in that workspace.", workspace.LogicalTypeName);
                    // This skips only this workspace, so any workspaces still in the list are
                    // processed.
                    continue;
                }

                // Tries the least disruptive step first: remove only the affected frames when the
                // workspace raises no objection.
                var deletionForFramesQuerys = workspace.CanRemoveQuery(affectedFrames).ToList();
                if (deletionForFramesQuerys.IsUnobjected())
                {
                    workspace.Remove(affectedFrames);
                    continue;
                }

                _logger.WarnFormat("Removal of frame which shows deleted media failed. Reason: {0}. Trying to close entire workspace instead.", string.Join(",", deletionForFramesQuerys));
                // Falls back to closing the whole workspace. If that is also objected to, the
                // workspace stays open with the hidden media and only an error is logged.
                var closingForMdiQuerys = workspace.CanCloseQuery().ToList();
                if (closingForMdiQuerys.IsUnobjected())
                {
                    mediaSession.Remove(workspace);
                }
                else
                {
                    _logger.ErrorFormat("Closing of Workspace {0} which contains deleted media failed. Reason: {1}", workspace, string.Join(",", closingForMdiQuerys));
                }
            }

            // Runs once after the loop whenever a session exists, even if no workspace was
            // changed.
            _showCurrentWorkspaceWorkflow.TryExecuteNextWhenNoneCurrent();
        }
    }
}
