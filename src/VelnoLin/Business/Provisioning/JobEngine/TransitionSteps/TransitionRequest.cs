/*
 * Carries the state data and wizard step that a transition works on. The parameterless constructor
 * fills both with Unknown placeholders instead of leaving them null.
 */
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public class TransitionRequest : ITransitionRequest
    {
        public TransitionRequest()
        {
            StateData = UnknownStateData.Instance;
            WizardStep = WizardStepDescriptor.Unknown;
        }

        public TransitionRequest(IStateData stateData, WizardStepDescriptor stepDescriptor)
        {
            StateData = stateData;
            WizardStep = stepDescriptor;
        }

        public IStateData StateData { get; private set; }

        public WizardStepDescriptor WizardStep { get; private set; }

        /// <summary>
        /// Virtual and returns an empty string here, so derived requests can supply their own log
        /// text.
        /// </summary>
        public virtual string ToLogMessageInternal()
        {
            return string.Empty;
        }
    }
}
