using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// Defines the request that a transition step executes: the state data of the wizard and the
    /// wizard step that the transition belongs to.
    /// </summary>
    public interface ITransitionRequest : IRequest
    {
        /// <summary>
        /// Gets the state data of the wizard.
        /// </summary>
        IStateData StateData { get; }

        /// <summary>
        /// Gets the wizard step that the transition belongs to.
        /// </summary>
        WizardStepDescriptor WizardStep { get; }
    }
}
