/*
 * Connects global shell events to the diagnosis panel. It shows or hides the panel as the active
 * workspace changes, and it keeps the shared IDiagnosisModel pointed at the media root of the
 * current frame. Media changes are handled on the publisher thread. DiagnosisViewModel's Refresh
 * marshals its work onto the UI dispatcher.
 */
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Presentation.Diagnosis.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Tools.Context;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary />
    public class DiagnosisUiIntegration
    {
        readonly IDiagnosisModel _model;
        readonly ILayoutManager _layoutManager;
        readonly IPatientManager _patientManager;
        readonly IFenterixEventAggregator _eventAggregator;
        readonly IMediaSessionManager _mediaSessionManager;

        /// <summary>
        /// Created lazily and reused across workspace switches; reset only when no patient is
        /// loaded.
        /// </summary>
        LayoutableView _view;
        /// <summary>
        /// Last applied visibility, used to skip repeated register or unregister calls for the same
        /// state.
        /// </summary>
        bool _isCurrentlyVisible;

        /// <summary />
        public DiagnosisUiIntegration(IFenterixEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, ILayoutManager layoutManager, IPatientManager patientManager, IDiagnosisModel model)
        {
            _eventAggregator = eventAggregator;
            _mediaSessionManager = mediaSessionManager;
            _layoutManager = layoutManager;
            _patientManager = patientManager;
            _model = model;
        }

        /// <summary />
        public void AdaptEventsToDiagnosis()
        {
            // Must be called once after construction; nothing is subscribed until then.
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(UpdatePanelVisibility, FenterixThreadOption.UIThread);

            // All three media events ignore their arguments and recompute the media root from the
            // session, so a frame, workspace or session change converges on the same result.
            _eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaFrameChangedEvent>().Subscribe(CurrentMediaFrameChangedEventArgs => UpdateCurrentMediaBaseModel(), threadOption: FenterixThreadOption.PublisherThread, true);
            _eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>().Subscribe(CurrentMediaWorkspaceChangedEventArgs => UpdateCurrentMediaBaseModel(), threadOption: FenterixThreadOption.PublisherThread, true);
            _eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Subscribe(CurrentMediaSessionChangedEventArgs => UpdateCurrentMediaBaseModel(), threadOption: FenterixThreadOption.PublisherThread, true);
        }

        void UpdatePanelVisibility(LayoutableView layoutableView)
        {
            // An empty workspace leaves the panel in whatever state it already has.
            if (layoutableView.Description == "EmptyWorkspace") return;

            // Despite its name, this is true when the new view supports diagnosis, meaning the
            // panel should be shown.
            var viewHasChanged = layoutableView.View is IViewSupportsDiagnosis;
            // Acts only on a transition, so switching between two diagnosis-capable views does not
            // re-register the panel.
            if (_isCurrentlyVisible == viewHasChanged) return;

            if (viewHasChanged)
            {
                if (_view == null) _view = _layoutManager.CreateLayoutableView<IDiagnosisView, IDiagnosisViewModel, IDiagnosisModel>(ContextCategory.Diagnosis, _model);
                _layoutManager.TryRegisterView(_view);
            }
            else
            {
                // Before unregistering, the selected finding is committed so pending edits are
                // saved while the panel is hidden.
                if (_view != null)
                {
                    ((IDiagnosisView)_view.View).ViewModel.CommitCurrentItem();
                    _layoutManager.TryUnregisterView(_view);
                }

                // With a patient still loaded the view is kept, so its view model and items
                // survive being hidden and shown again.
                if (_patientManager.CurrentPatientModel == null) _view = null;
            }

            _isCurrentlyVisible = viewHasChanged;
        }

        void UpdateCurrentMediaBaseModel()
        {
            _model.CurrentMediaBaseModel = CollectCurrentMediaBaseModelFromSession();
        }

        /// <summary>
        /// Walks session to workspace to frame to MediaRoot; a null at any step yields null, which
        /// the view model treats as no media selected.
        /// </summary>
        IMediaBaseModel CollectCurrentMediaBaseModelFromSession()
        {
            var mediaSession = _mediaSessionManager.CurrentMediaSession;
            var mediaWorkspaceModel = mediaSession?.CurrentMediaWorkspace;
            var mediaFrameModel = mediaWorkspaceModel?.CurrentMediaFrame;
            return mediaFrameModel?.MediaRoot;
        }
    }
}
