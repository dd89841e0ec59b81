/*
 * Holds the step registrar that a wizard engine is configured with, so the registered step
 * sequence can be passed around as one configuration object.
 */
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public class WizardEngineConfiguration<TExecutionContext>
    {
        public WizardEngineConfiguration(WizardStepRegistrar<TExecutionContext> wizardStepRegistrar)
        {
            WizardStepRegistrar = wizardStepRegistrar;
        }

        public WizardStepRegistrar<TExecutionContext> WizardStepRegistrar { get; }
    }
}
