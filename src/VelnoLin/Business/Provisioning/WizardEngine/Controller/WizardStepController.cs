/*
 * Wraps a wizard engine, built by a factory that receives this controller, and forwards step
 * navigation calls to it and termination calls to a separate provider. The engine is handed the
 * controller, and DisplayStep passes each step's view model to the display action and records it
 * as current. Unattended execution moves forward until a step fails or a displayed view model can
 * run itself.
 */
using System;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.Lifetime;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine.Controller
{
    public class WizardStepController : IWizardStepController, IProvideTermination
    {
        private readonly IWizardEngine _wizardEngine;
        private readonly IProvideTermination _terminationProvider;
        private readonly Action<object> _displayAction;
        private readonly Action<bool> _reportJobExecutionState;

        private IWizardStepViewModel _currentlyActiveViewmodel;

        public WizardStepController(Func<IWizardStepController, IWizardEngine> wizardEngineFactory,
            IProvideTermination terminationProvider,
            Action<object> displayAction,
            Action<bool> reportJobExecutionState)
        {
            // The engine is built before the other fields are assigned, so neither the factory nor
            // the engine's construction may call DisplayStep or read ReportJobExecutionState yet.
            _wizardEngine = wizardEngineFactory(this);
            _terminationProvider = terminationProvider;
            _displayAction = displayAction;
            _reportJobExecutionState = reportJobExecutionState;
        }

        public Action<bool> ReportJobExecutionState => _reportJobExecutionState;

        public IWizardStepViewModel CurrentlyActiveViewmodel
        {
            get => _currentlyActiveViewmodel;
            private set => _currentlyActiveViewmodel = value;
        }

        public async Task<Response> ExecuteManual()
        {
            // Only the first step runs here; the caller moves on through ExecuteNextStep,
            // ExecuteStep or ExecutePreviousStep.
            return await _wizardEngine.ExecuteFirstStep();
        }

        public async Task<Response> ExecuteUnattended()
        {
            var stepResult = await _wizardEngine.ExecuteFirstStep();
            // The loop ends on the first failed step, returning that failed response.
            while (stepResult.Succeeded)
            {
                // The view model is set by DisplayStep while a step runs, so it is checked only
                // after the step succeeded, the first step included.
                if (CurrentlyActiveViewmodel is IAsyncExecutable executableViewmodel)
                {
                    // The view model's own result is returned as is, and no further steps are run
                    // by this loop.
                    return await executableViewmodel.ExecuteAsync();
                }
                stepResult = await ExecuteNextStep();
            }

            return stepResult;
        }

        public async Task<Response> ExecuteNextStep()
        {
            return await _wizardEngine.ExecuteNextStep();
        }

        public async Task<Response> ExecuteStep(string key)
        {
            return await _wizardEngine.ExecuteStep(key);
        }

        public async Task<Response> ContinueExecutionWithStep(string key)
        {
            return await _wizardEngine.ContinueExecutionWithStep(key);
        }

        public async Task<Response> ExecutePreviousStep()
        {
            return await _wizardEngine.ExecutePreviousStep();
        }

        public void DisplayStep(IWizardStepViewModel viewModel)
        {
            _displayAction(viewModel);
            // The property still holds the previous view model while the display action runs.
            CurrentlyActiveViewmodel = viewModel;
        }

        public void Terminate()
        {
            _terminationProvider.Terminate();
        }

        public void Terminate(ProcessExitCode exitCode)
        {
            _terminationProvider.Terminate(exitCode);
        }
    }
}
