/*
 * Decides whether a selected media item can be moved and, if so, opens a move dialog while user
 * input is locked. CanMoveMedia expands the selection to every root linked through its viewset and
 * collects those roots with all their children. It allows the move only when exactly one open
 * workspace shows any of that media and that workspace does not object to removing the matching
 * frames. MoveMedia locks user input with the view and keeps the lock handle until the view model
 * calls back to close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.ActionQuery;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;

// ReSharper disable once CheckNamespace
namespace Evvovik.Presentation.PatientManagement
{
    public class MoveMediaWorkflow : IMoveMediaWorkflow
    {
        private IUserInputController _userInputController;
        private IMoveMediaView _view;
        /// <summary>
        /// Lock handle from the user input controller; non-null only while the move view is shown.
        /// </summary>
        private IDisposable _closeHandle;

        private readonly IMediaSessionManager _sessionManager;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly IMediaManager _mediaManager;

        public MoveMediaWorkflow(IUserInputController userInputController, IMoveMediaView view, IMediaSessionManager sessionManager, IViewsetQueryService viewsetQueryService, IMediaManager mediaManager)
        {
            _userInputController = userInputController;
            _view = view;
            _sessionManager = sessionManager;
            _viewsetQueryService = viewsetQueryService;
            _mediaManager = mediaManager;
        }

        public bool CanMoveMedia(IMediaBaseModel selectedMedia)
        {
            // Roots linked by the viewset, or just the selection's own root when none are found.
            var allMediaRoots = GetAllRelevantRoots(selectedMedia.RootNode).ToList();
            var completeMediaList = allMediaRoots.SelectMany(it => it.GetSelfAndAllChildrenModels()).ToList();

            var openWorkspaceContainingMedia = _sessionManager.CurrentMediaSession != null ?
                _sessionManager.CurrentMediaSession.OpenMediaWorkspaces.Where(w => w.Media.Intersect(completeMediaList).Any())
                    .ToList() : new List<IMediaWorkspaceModel>();

            // No current session, no matching workspace, or two or more matching workspaces all
            // refuse the move.
            if (openWorkspaceContainingMedia.Count != 1)
            {
                return false;
            }

            var scwsm = openWorkspaceContainingMedia.Single();
            // Workspaces of this logical type allow the move without a removal check.
            if (scwsm.LogicalTypeName == "Examination3D")
            {
                return true;
            }

            // Only frames whose root is in the collected media list are checked for removal.
            var framesFromSameright = scwsm.MediaFrames.Where(f => completeMediaList.Contains(f.MediaRoot));
            return scwsm.CanRemoveQuery(framesFromSameright).IsUnobjected();
        }

        public void MoveMedia(IMediaBaseModel selectedMedia)
        {
            _userInputController.Lock(x =>
            {
                _closeHandle = x;
                // The view model gets HandleClose so it can release the input lock itself when
                // done.
                _view.MoveMediaViewModel.Initialize(HandleClose, selectedMedia);

                return _view;
            }, false, false);
        }

        private void HandleClose()
        {
            // Guarded and cleared so repeated close calls dispose the handle only once.
            if (_closeHandle != null)
            {
                _closeHandle.Dispose();
                _closeHandle = null;
            }
        }

        private IList<IMediaBaseModelRoot> GetAllRelevantRoots(IMediaBaseModelRoot media)
        {
            var allMediaRootGuids = _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(media);

            if (allMediaRootGuids != null && allMediaRootGuids.Any())
            {
                // Several guids may resolve to the same root, so Distinct keeps each root once.
                return allMediaRootGuids.Select(it => _mediaManager.GetMediaModel<IMediaBaseModel>(it).RootNode).Distinct().ToList();
            }
            
            // A null or empty guid list falls back to the given root alone.
            return new List<IMediaBaseModelRoot> { media };
        }
    }
}
