/*
 * Describes how to build and run one registered wizard step. It holds delegates, each given the
 * wizard's execution context, to create the view model, acquire state data, enter the step and
 * leave it. Only the registrar's assembly can construct one.
 */
using System;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public class WizardStepPrototype<TWizardStateData>
    {
        internal WizardStepPrototype()
        {
        }

        public WizardStepDescriptor Descriptor { get; set; }
        public Func<TWizardStateData, IWizardStepViewModel> ViewModelFactory { get; set; }
        public Func<TWizardStateData, Func<IStateData>> AcquireStateData { get; set; }
        public Func<TWizardStateData, Func<IStateData>, WizardStepDescriptor, Task<Response>> EnterStep { get; set; }
        public Func<TWizardStateData, WizardStepDescriptor, Task<WizardEngine.StepRedirectionInfo>> LeaveStep { get; set; }
    }
}
