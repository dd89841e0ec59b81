/*
 * Decides whether the session gallery dock view is shown and refreshes its data on every
 * visibility change. The view is created lazily on first access and cached. Visibility requires an
 * enabled workflow, an open patient and an active exposure or examination phase.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaManagement
{
    public class SessionGalleryVisibilityController : DockableViewVisibiltyControllerBase, ISessionGalleryVisibilityController
    {
        private LayoutableView _sessionGalleryView;
        private readonly ISessionGalleryModel _sessionGalleryModel;
        private readonly IPatientManager _patientManager;
        private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;
        private IWorkflowManager _workflowManager;

        protected override LayoutableView LayoutableView
        {
            // The view is built on the first access and reused afterwards, bound to the shared
            // session gallery model.
            get { return _sessionGalleryView ?? (_sessionGalleryView = LayoutManager.CreateLayoutableView<ISessionGallery, ISessionGalleryViewModel, ISessionGalleryModel>(ContextCategory.SessionGallery, _sessionGalleryModel)); }
        }


        public SessionGalleryVisibilityController(
            ISessionGalleryModel sessionGalleryModel,
            IFenterixEventAggregator eventAggregator,
            ILayoutManager layoutManager,
            IPatientManager patientManager,
            IMainWorkflowPhaseModel mainWorkflowPhaseModel,
            IWorkflowManager workflowManager)
            : base(eventAggregator, layoutManager)
        {
            _mainWorkflowPhaseModel = mainWorkflowPhaseModel;
            _sessionGalleryModel = sessionGalleryModel;
            _patientManager = patientManager;
            _workflowManager = workflowManager;
        }

        protected override bool IsVisible(LayoutableView layoutableView)
        {
            var isPatientExamAcquisitionActive = false;
            // A disabled workflow hides the gallery before the phase or patient is checked.
            if (!_workflowManager.IsWorkflowEnabled)
                return false;
            // Without a phase model the flag stays false, so the gallery is hidden even when a
            // patient is open.
            if (_mainWorkflowPhaseModel != null)
                isPatientExamAcquisitionActive = _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.EXPOSURE_PHASE || _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.EXAMINATION_PHASE;
            // Both conditions are required: a patient must be open and the acquisition or the
            // examination phase must be active.
            return _patientManager.CurrentPatientModel != null && isPatientExamAcquisitionActive;
        }

        protected override void VisibilityChanged(bool isVisible)
        {
            base.VisibilityChanged(isVisible);

            // Sessions are reloaded on both showing and hiding, after the base handling has run.
            _sessionGalleryModel.UpdateSessions();
        }
    }
}
