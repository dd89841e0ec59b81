/*
 * Runs one volume adjustment session for a volume. While the session lives it holds a lock on the
 * volume, keeps workflow phase changes disabled and hides the bottom dock view. The session ends
 * on confirm, on cancel, on loss of the lock or on a switch to another workspace. Each ending goes
 * through ResetView, which releases the lock, removes the screen, unsubscribes from layout events,
 * restores the saved views and re-enables the workflow; the processing token is then completed and
 * set to null. The tilt head step shows a toolbar, and the panorama curve step applies the chosen
 * tilt to both editor frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.VolumeAdjustment.Resources.Properties;

namespace Evvovik.Business.VolumeAdjustment
{
    internal class VolumeAdjustmentScreenModel : NotifyPropertyChangedBase, IVolumeAdjustmentScreenModel
    {
        private readonly IMediaLockHelper _mediaLockHelper;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private readonly IMediaLockHelperLease _volumeLockLease;
        /// <summary>
        /// Created in the constructor but registered only by SwitchToTiltHead;
        /// _toolbarLayoutableViewRegistred tracks whether it is currently shown.
        /// </summary>
        private readonly LayoutableView _toolbarLayoutableView;
        private IVolumeModel _volume;
        /// <summary>
        /// Serializes the lock-out handler so two lock-out notifications cannot both run the reset.
        /// </summary>
        private object _key = new object();
        //nullable in case of draw over releasing lock
        private ProcessingToken<PanoramaRegionEditorResult> _processingToken;
        private bool _toolbarLayoutableViewRegistred;
        /// <summary>
        /// The workspace that was current when the session began; ResetView registers it again
        /// unless OnViewActivated has cleared it.
        /// </summary>
        private LayoutableView _restoreView;
        private IFenterixSubscriptionToken _onViewActivatedToken;
        private IFenterixSubscriptionToken _onViewRegisteredToken;
        private IWorkflowManager _workflowManager;
        private ILockManager _lockManager;
        private LayoutableView _bottomDockView;

        public VolumeAdjustmentScreenModel(ILoggerService loggerService,
            ILayoutManager layoutManager,
            IWorkflowManager workflowManager,
            IFenterixCategorizedConfiguration configuration,
            ISidexisMediaFrameFactory mediaFrameFactory,
            IFenterixEventAggregator eventAggregator,
            IVolumeModel volume,
            ProcessingToken<PanoramaRegionEditorResult> processingToken,
            ILockManager lockManager,
            IMediaLockHelper mediaLockHelper)
        {
            _eventAggregator = eventAggregator;
            _volume = volume;
            _processingToken = processingToken;
            _lockManager = lockManager;
            _mediaLockHelper = mediaLockHelper;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _restoreView = _layoutManager
                .GetValueOrDefault(layout => layout.CurrentWorkspace, null);
            // Each subscription keeps its own token so that ResetView can unsubscribe both.
            _onViewActivatedToken = _eventAggregator
                .GetEvent<LayoutEvents.WorkspaceChangedEvent>()
                .Subscribe((obj)=> OnViewActivated(obj), FenterixThreadOption.UIThread);
            _onViewRegisteredToken = _eventAggregator
                .GetEvent<LayoutEvents.ViewRegisteredEvent>()
                .Subscribe((obj)=> OnViewActivated(obj), FenterixThreadOption.UIThread);
            PanoramaCurveEditorModel = new PanoramaCurveEditorModel(mediaFrameFactory,
                volume,
                configuration,
                loggerService.GetLogger(typeof(PanoramaCurveEditorModel)));

            TiltHeadModel = new TiltHeadModel(mediaFrameFactory, volume);
            _toolbarLayoutableView = _layoutManager
                .CreateLayoutableView<IVolumeAdjustmentToolbarView, IVolumeAdjustmentToolbarViewModel, ITiltHeadModel>(
                    ContextCategory.VolumeAdjustment,
                    TiltHeadModel);
            _lockManager.HandleLockedOut += LockManagerOnHandleLockedOut;

            // If the volume cannot be locked, the token is cancelled at once, but construction
            // still finishes and the screen is set up.
            _volumeLockLease = _mediaLockHelper.TryLockMedia(volume, false);
            if (!_volumeLockLease.WasSuccessful)
            {
                _processingToken.OnCancellation();
            }

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug();
            }

            // Only the first Dock2 view is removed; it is kept in _bottomDockView so ResetView can
            // register it again.
            _bottomDockView = _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Dock2).FirstOrDefault();
            if (_bottomDockView != null)
            {
                _layoutManager.UnregisterView(_bottomDockView);
            }

            // Phase changes stay disabled until ResetView calls EnablePhaseChange.
            DisablePhaseChange();
        }

        public IPanoramaCurveEditorModel PanoramaCurveEditorModel { get; }
        public ITiltHeadModel TiltHeadModel { get; }

        /// <summary>
        /// Registers the toolbar view once; further calls while it is shown do nothing.
        /// </summary>
        public void SwitchToTiltHead()
        {
            if (_toolbarLayoutableViewRegistred)
            {
                return;
            }

            _layoutManager.RegisterView(_toolbarLayoutableView);
            _toolbarLayoutableViewRegistred = true;
        }

        /// <summary>
        /// Replaces both frames' view transforms, including the inverse patient pose set by the
        /// editor model, with the tilt chosen in the tilt head step, then removes the toolbar.
        /// </summary>
        public void SwitchToPanoramaCurve()
        {
            PanoramaCurveEditorModel.MediaFramePanoramaModel.CustomVolumeViewTransformation =
                TiltHeadModel.TiltCorrection;
            PanoramaCurveEditorModel.MediaFrameVolumeAxialModel.CustomVolumeViewTransformation =
                TiltHeadModel.TiltCorrection;
            HideToolbar();
        }

        public void OnConfirmCommand()
        {
            if (_processingToken != null)
            //could be null because of releaselock
            {
                // The result carries the region as shown and the inverse of the tilt correction.
                // Here the token is completed before the view is reset, whereas cancel resets
                // first.
                _processingToken.OnSuccess(new PanoramaRegionEditorResult(
                    PanoramaCurveEditorModel.MediaFramePanoramaModel.EffectivePanoramaRegion,
                    TiltHeadModel.TiltCorrection.Inverse()));
            }

            ResetView();
            _processingToken = null;
        }

        public void OnCancelCommand()
        {
            ResetView();
            if (_processingToken != null)
            {
                _processingToken.OnCancellation();
            }

            _processingToken = null;
        }

        private void LockManagerOnHandleLockedOut(IEnumerable<DeprivedLockInfo> deprivedLocks)
        {
            // Lock-outs that do not include this volume's GUID are ignored.
            if (deprivedLocks.All(it => it.Resource != _volume.Guid))
            {
                return;
            }

            //protect against double locking as a lock could be released using draw over
            lock (_key)
            {
                // A null subscription token means ResetView has already run, so another path has
                // ended the session.
                if (_onViewActivatedToken == null)
                {
                    return;
                }
                ResetView();

                if (_processingToken != null)
                //could be null because of releaselock
                {
                    _processingToken.OnCancellation();
                }

                _processingToken = null;
            }
        }

        private void OnViewActivated(LayoutableView obj)
        {
            // A workspace change to the adjustment screen itself is ignored, as is any event after
            // ResetView, which sets _volume to null.
            if (_layoutManager.CurrentWorkspace.View is IVolumeAdjustmentScreenView || _volume == null)
            {
                return;
            }

            // The user has moved to another workspace, so the saved workspace is dropped and
            // ResetView does not register it again.
            _restoreView = null;
            ResetView();
            if (_processingToken != null)
            {
                _processingToken.OnCancellation();
            }

            _processingToken = null;
        }

        private void ResetView()
        {
            // Once the handler is unhooked, later lock-outs no longer reach
            // LockManagerOnHandleLockedOut.
            _lockManager.HandleLockedOut -= LockManagerOnHandleLockedOut;
            // The lease is disposed only when the lock was actually taken.
            if (_volumeLockLease.WasSuccessful)
            {
                _volumeLockLease.Dispose();
            }

            // ToList takes a snapshot of the registered PanoramaExam views, so unregistering them
            // does not change the sequence being walked.
            foreach (var layoutableView in _layoutManager.GetRegisteredViewsByCategory(ContextCategory.PanoramaExam)
                .ToList()
                .Where(v => v.View is IVolumeAdjustmentScreenView))
            {
                _layoutManager.UnregisterView(layoutableView);
            }

            _eventAggregator
                .GetEvent<LayoutEvents.WorkspaceChangedEvent>()
                .Unsubscribe(_onViewActivatedToken as FenterixSubscriptionToken);
            _eventAggregator
                .GetEvent<LayoutEvents.ViewRegisteredEvent>()
                .Unsubscribe(_onViewRegisteredToken as FenterixSubscriptionToken);

            // Setting the tokens to null marks the session as reset for
            // LockManagerOnHandleLockedOut.
            _onViewActivatedToken = null;
            _onViewRegisteredToken = null;
            if (_restoreView != null)
            //sometimes we want to put back a the corresponding view 
            {
                _restoreView.InvokeOnInstanceIfNotNull(i =>
                {
                    _layoutManager.RegisterView(i);
                });
            }

            _restoreView = null;

            // With _volume null, OnViewActivated ignores any later layout event.
            _volume = null;
            HideToolbar();

            EnablePhaseChange();
            
            if (_bottomDockView != null)
            {
                _layoutManager.RegisterView(_bottomDockView);
                _bottomDockView = null;
            }
        }

        /// <summary>
        /// Unregisters the toolbar only when SwitchToTiltHead registered it, so a second call does
        /// nothing.
        /// </summary>
        private void HideToolbar()
        {
            if (!_toolbarLayoutableViewRegistred)
            {
                return;
            }

            _layoutManager.TryUnregisterView(_toolbarLayoutableView);
            _toolbarLayoutableViewRegistred = false;
        }

        private void EnablePhaseChange()
        {
            _workflowManager.EnableWorkflow();
        }

        private void DisablePhaseChange()
        {
            _workflowManager.DisableWorkflow();
        }
    }
}
