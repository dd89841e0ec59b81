using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    /// <summary>
    /// View model of the phase bar in the workflow's top area; its model is the main workflow phase model. It offers
    /// the phases in the workflow's order and marks the active one whenever the model refreshes it (on the UI thread).
    /// </summary>
    public class PhaseBarViewModel : ViewModelBase<IMainWorkflowPhaseModel>, IPhaseBarViewModel
    {
        private readonly IUIDispatcherContext _dispatcherContext;

        public PhaseBarViewModel(IUIDispatcherContext dispatcherContext)
        {
            _dispatcherContext = dispatcherContext;
        }

        public IList<PhaseItem> Phases { get; } = new[]
        {
            MainWorkflowPhases.HOME_PHASE, MainWorkflowPhases.PATIENTS_PHASE, MainWorkflowPhases.EXPOSURE_PHASE,
            MainWorkflowPhases.EXAMINATION_PHASE, MainWorkflowPhases.PLAN_AND_TREAT_PHASE, MainWorkflowPhases.OUTPUT_PHASE
        }.Select(phase => new PhaseItem(phase)).ToList();

        protected override void ModelChanged(IMainWorkflowPhaseModel oldModel, IMainWorkflowPhaseModel newModel)
        {
            if (oldModel is IMainWorkflowPhaseControl oldControl)
                oldControl.ActiveMainWorkflowPhaseRefreshed -= OnActiveMainWorkflowPhaseRefreshed;
            if (newModel is IMainWorkflowPhaseControl newControl)
                newControl.ActiveMainWorkflowPhaseRefreshed += OnActiveMainWorkflowPhaseRefreshed;
            MarkActivePhase(newModel?.ActiveMainWorkflowPhase);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Model is IMainWorkflowPhaseControl control)
                control.ActiveMainWorkflowPhaseRefreshed -= OnActiveMainWorkflowPhaseRefreshed;
        }

        private void OnActiveMainWorkflowPhaseRefreshed(MainWorkflowPhases phase)
        {
            _dispatcherContext.Invoke(() => MarkActivePhase(phase));
        }

        private void MarkActivePhase(MainWorkflowPhases? activePhase)
        {
            foreach (var item in Phases)
                item.IsActive = item.Phase == activePhase;
        }

        /// <summary>
        /// One phase of the bar; the view marks the active one.
        /// </summary>
        public class PhaseItem : NotifyPropertyChangedBase
        {
            private bool _isActive;

            public PhaseItem(MainWorkflowPhases phase)
            {
                Phase = phase;
            }

            public MainWorkflowPhases Phase { get; }

            public bool IsActive
            {
                get { return _isActive; }
                set { CompareSetRaiseProperty(ref _isActive, value); }
            }
        }
    }
}
