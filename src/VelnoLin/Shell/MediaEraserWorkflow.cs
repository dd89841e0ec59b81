using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common;

namespace VelnoLin.Shell
{
    /// <summary>
    /// Workflow that handles the SIDEXIS-part of deleting media, including notifications and showing dialogs.
    /// </summary>
    public class MediaEraserWorkflow : IMediaEraserWorkflow
    {
        readonly IMediaSessionManager _sessionManager;
        readonly IMediaManagerInternal _mediaManager;
        readonly IDialogService _dialogService;
        readonly INotificationClient _notificationClient;
        readonly IFenterixEventAggregator _eventAggregator;
        readonly IViewsetQueryService _viewsetQueryService;
        readonly ILogger _logger;
        readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;

        public MediaEraserWorkflow(
            ILoggerService loggerService, 
            IMediaSessionManager sessionManager,
            IMediaManagerInternal mediaManager,
            IDialogService dialogService,
            INotificationClient notificationClient,
            IFenterixEventAggregator eventAggregator,
            IViewsetQueryService viewsetQueryService,
            ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow)
        {
            _sessionManager = sessionManager;
            _mediaManager = mediaManager;
            _dialogService = dialogService;
            _notificationClient = notificationClient;
            _eventAggregator = eventAggregator;
            _viewsetQueryService = viewsetQueryService;
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;

            _logger = loggerService.GetLogger(GetType());

            // Only Deleted notifications are handled here; Restored notifications published by
            // RestoreMedia pass through without touching any workspace.
            notificationClient.RegisterFor<MediaDeleteNotification>(n =>
                                                              {
                                                                  if (n.Action == MediaDeleteAction.Deleted)
                                                                  {
                                                                      OnMediaDeleted(n.MediaList);
                                                                  }
                                                              });
        }

        /// <summary>
        /// Determines whether the media with the given guid can be deleted.
        /// </summary>
        public IEnumerable<QueryObjection> CanDeleteMedia(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel.IsDeleted)
                return new QueryRejection(WidgetResources.MediaDeleteDialog_CannotDeleteDueToAlreadyDeleted).AsEnumerable();

            // Media whose guid is among the root guids of its viewset is rejected before any
            // workspace lookup, so such media is never removed frame by frame.
            if (_viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(mediaBaseModel).Contains(mediaBaseModel.Guid))
                return new QueryRejection(WidgetResources.MediaDeleteDialog_CannotDeleteDueToBeingPartOfAFMXSeries).AsEnumerable();

            // The check covers the whole deletion root and all its children, not only the given
            // model, because deleting one item removes its dependents too.
            var mediaList = _mediaManager.GetRoot(mediaBaseModel).GetSelfAndAllChildrenModels().ToList();
            // With no current session the list is empty, giving a count of 0 and a rejection
            // instead of a null dereference.
            var eligibleWorkspaces = (_sessionManager.CurrentMediaSession?.OpenMediaWorkspaces.Where(openWorkspace => openWorkspace.Media.Intersect(mediaList).Any()).ToList() ?? new List<IMediaWorkspaceModel>());
            // Exactly one open workspace may hold the affected media; with 0 or 2 or more the
            // count is formatted into the rejection text, e.g. "2".
            if (eligibleWorkspaces.Count != 1)
                return new QueryRejection(string.Format(WidgetResources.MediaDeleteDialog_CannotDeleteDueToInvalidOpenCount, eligibleWorkspaces.Count)).AsEnumerable();

            var openWorkspace = eligibleWorkspaces.Single();
            // Frames are matched by their media root, so a frame showing any item of the deletion
            // tree counts.
            var eligibleFrames = openWorkspace.MediaFrames.Where(frame => mediaList.Contains(frame.MediaRoot));
            // The workspace's own objections become the result; an empty sequence means deletion
            // is allowed.
            return openWorkspace.CanRemoveQuery(eligibleFrames);
        }

        public IEnumerable<QueryObjection> CanRestoreMedia(IMediaBaseModel mediaBaseModel)
        {
            // Restore is the mirror of delete: an empty objection list means allowed, which holds
            // only for media already marked deleted.
            if (mediaBaseModel.IsDeleted)
                return Enumerable.Empty<QueryObjection>();

            return new QueryRejection(WidgetResources.MediaEraser_MediaNotDeleted).AsEnumerable();
        }

        /// <summary>
        /// Tries to delete the media with the given guid (and all its dependents recursively). If any permission errors
        /// are detected, a message will be shown to the user instead of attempting the removal.
        /// </summary>
        public void DeleteMedia(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false)
        {
            // Confirmation comes before validation, so the user may be asked and then still see a
            // rejection message.
            if (!suppressUserMessage)
            {
                var optYes = new Option(BasicResources.Yes, new Uri(@"pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconApply.png"));
                var optNo = new Option(BasicResources.No, new Uri(@"pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconCancel.png"));
                var dlgResult = _dialogService.ShowOptionsDialog(new OptionsDialogData(BasicResources.DeleteMediaTitle, BasicResources.DeleteMediaDescription, new[] { optYes, optNo }.ToList()));
                // Only an explicit Yes continues with the deletion; any other dialog result,
                // including one that matches neither option, cancels.
                if (dlgResult != optYes)
                {
                    return;
                }
            }

            var removalValidationResult = CanDeleteMedia(mediaBaseModel).ToList();
            if (removalValidationResult.IsRejected())
            {
                // Without a user to inform, rejections surface as an exception whose message joins
                // all objection descriptions with CRLF.
                if (suppressUserMessage)
                {
                    throw new Exception("Media cannot be deleted: " + removalValidationResult.Select(it => it.Description).Aggregate((a, b) => a + "\r\n" + b));
                }
                _eventAggregator.GetEvent<ConfirmMessageEvent>()
                    .Publish(new ConfirmMessage(removalValidationResult.Select(c => c.Description)));
                return;
            }
            try
            {
                // The notification carries the guids the manager reports as deleted, which can
                // include dependents beyond the passed model; the same client's registration then
                // runs OnMediaDeleted with them.
                _mediaManager.DeleteMedia(mediaBaseModel, out var deletedGuids);
                _notificationClient.Inform(new MediaDeleteNotification(deletedGuids, MediaDeleteAction.Deleted));
            }
            catch (FenterixLockMediaException)
            {
                // A lock failure is rethrown unchanged when messages are suppressed, so callers
                // can tell it apart from a validation rejection.
                if (suppressUserMessage)
                {
                    throw;
                }
                _eventAggregator.GetEvent<ConfirmMessageEvent>()
                .Publish(new ConfirmMessage(WidgetResources.MediaDeleteDialog_CannotDeleteDueToFailedLock));
            }
        }

        /// <summary>
        /// Tries to restore a media including it's dependences and re-establish its position in the media tree
        /// </summary>
        public void RestoreMedia(IMediaBaseModel mediaBaseModel)
        {
            //Ask User
            var optYes = new Option(BasicResources.Yes, new Uri(@"pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconApply.png"));
            var optNo = new Option(BasicResources.No, new Uri(@"pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconCancel.png"));
            var dlgResult = _dialogService.ShowOptionsDialog(new OptionsDialogData(WidgetResources.MediaRestoreDialog_RestoreMedia, WidgetResources.MediaRestoreDialog_QuestionRestoreMedia, new[] { optYes, optNo }.ToList()));
            // As with deletion, only an explicit Yes continues with the restore.
            if (dlgResult != optYes)
            {
                return;
            }

            var restoreValidationResult = CanRestoreMedia(mediaBaseModel).ToList();
            if (restoreValidationResult.IsRejected())
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>()
                    .Publish(new ConfirmMessage(restoreValidationResult.Select(c => c.Description)));
                return;
            }
            try
            {
                // Restored guids go out with the Restored action, which the constructor's handler
                // ignores, so open workspaces are left as they are.
                _mediaManager.RestoreMedia(mediaBaseModel, out var restoredGuids);
                _notificationClient.Inform(new MediaDeleteNotification(restoredGuids, MediaDeleteAction.Restored));
            }
            catch (FenterixLockMediaException)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>()
                .Publish(new ConfirmMessage(WidgetResources.MediaRestoreDialog_MediaRestoreNotPossible));
            }
        }

        /// <summary>
        /// Event handler for notifications that the given media GUIDs have been deleted in the session.
        /// Removes all frames displaying these media from ALL workspaces. If any of ImageProcessingWorkspaces would need to close
        /// closes the ENTIRE workspace.
        /// </summary>
        /// <param name="mediaGuids">Guids of medias that have been deleted.</param>
        private void OnMediaDeleted(IEnumerable<Guid> mediaGuids)
        {
            // Materialised once because the sequence is scanned for every workspace and every
            // frame.
            var mediaGuidsArray = mediaGuids as Guid[] ?? mediaGuids.ToArray();
            var currentSession = _sessionManager.CurrentMediaSession;
            if (currentSession == null)
            {
                return;
            }

            // ToList snapshots the workspaces so that currentSession.Remove below does not modify
            // the collection being enumerated.
            foreach (var workspace in currentSession.OpenMediaWorkspaces.Where(w => w.Media.Any(m => mediaGuidsArray.Contains(m.Guid))).ToList())
            // iterate through all open workspaces that contain at least one of the media entries deleted
            {
                var framesShowingDeletedMedia = new List<IMediaFrameModel>();
                foreach (Guid mbm in mediaGuidsArray)
                {
                    // find frames displaying any of the media guids
                    framesShowingDeletedMedia.AddRange(workspace.MediaFrames.Where(e => e.MediaRoot.Guid == mbm).ToList());
                }

                // no frames within the workspace are displaying deleted media. Therefore we do not have to do anything
                if (!framesShowingDeletedMedia.Any())
                {
                    // Reaching here means the workspace's media list and its frames disagree; only
                    // a warning is logged and the workspace is left as it is.
                    _logger.WarnFormat("Media that was contained in the media list of a workspace (type {0}) didn't have any frames in that workspace.", workspace.LogicalTypeName);
                    continue;
                }

                // try to remove all affected frames from workspace
                var queryObjections = workspace.CanRemoveQuery(framesShowingDeletedMedia).ToList();

                if (queryObjections.IsUnobjected())
                {
                    // All affected frames are removed together, only after the workspace raised no
                    // objection to the whole set.
                    workspace.Remove(framesShowingDeletedMedia);
                }
                else
                // removing the affected frames is not possible (e.g. because it's a read-only workspace). Try to close the whole workspace
                {
                    _logger.WarnFormat("Removal of frame which shows deleted media failed. Reason: {0}. Trying to close entire workspace instead.", string.Join(",", queryObjections));
                    var canCloseQuery = workspace.CanCloseQuery().ToList();
                    if (canCloseQuery.IsUnobjected())
                    {
                        // Closing the workspace is the fallback when its frames cannot be dropped
                        // individually.
                        currentSession.Remove(workspace);
                    }
                    else
                    {
                        // When both removal and closing are objected to, the workspace stays open
                        // showing deleted media and only an error is logged.
                        _logger.ErrorFormat("Closing of Workspace {0} which contains deleted media failed. Reason: {1}", workspace, string.Join(",", canCloseQuery));
                    }
                }
            }

            _showCurrentWorkspaceWorkflow.TryExecuteNextWhenNoneCurrent();
        }
    }
}
