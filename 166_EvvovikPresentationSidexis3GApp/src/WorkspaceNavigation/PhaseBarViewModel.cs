using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    /// <summary>
    /// View model of the phase bar: the main workflow phases in their order, and the one that is active in the model.
    /// </summary>
    public class PhaseBarViewModel : ViewModelBase<IMainWorkflowPhaseModel>, IPhaseBarViewModel
    {
        public IEnumerable<MainWorkflowPhases> Phases { get; } = Enum.GetValues(typeof(MainWorkflowPhases)).Cast<MainWorkflowPhases>().ToList();

        public MainWorkflowPhases? ActivePhase => Model?.ActiveMainWorkflowPhase;

        protected override void ModelChanged(IMainWorkflowPhaseModel oldModel, IMainWorkflowPhaseModel newModel)
        {
            if (oldModel is INotifyPropertyChanged oldNotifier)
                oldNotifier.PropertyChanged -= OnModelPropertyChanged;
            if (newModel is INotifyPropertyChanged newNotifier)
                newNotifier.PropertyChanged += OnModelPropertyChanged;
            RaisePropertyChanged(() => ActivePhase);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => ActivePhase);
        }
    }
}
