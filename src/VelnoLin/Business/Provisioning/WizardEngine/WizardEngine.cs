/*
 * Drives a multi-step wizard whose steps are prototypes looked up by key in a registrar taken from
 * the configuration. The engine keeps two pieces of mutable state: the descriptor of the current
 * step and the view model last handed to the step controller. Each execution context is built
 * fresh from that state plus the injected services. Moving forward or back first asks the current
 * prototype to leave. Only if leaving succeeded and was not redirected does the engine switch the
 * current descriptor, display the new view model, acquire state data and enter the new step.
 * ExecuteStep and ContinueExecutionWithStep jump straight to a key without leaving the current
 * step.
 */
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Business.Provisioning.WizardEngine.InfoProviders;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// Engine class that controls the execution of the wizard. It keeps track of the wizard state - currently
    /// displayed view model, state data, provides wizard controls - can execute the next step, previous step
    /// or execute a certain step or start execution all over.
    /// </summary>
    public class WizardEngine<TWizardStateData> : IWizardEngine
    {
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;
        private readonly ITransitionStepProvider _transitionStepProvider;
        private readonly WizardLocalizedInfoProvider _wizardLocalizedInfoProvider;
        private readonly TWizardStateData _wizardStateData;
        private readonly IWizardStepController _wizardStepController;
        private readonly WizardStepRegistrar<WizardStepExecutionContext<TWizardStateData>> _wizardStepRegistrar;
        /// <summary>
        /// Assigned only in DisplayStep, so it is null until the first step is displayed, and any
        /// context built before that carries a null view model.
        /// </summary>
        private IWizardStepViewModel _currentlyDisplayedViewModel;
        /// <summary>
        /// All relative navigation resolves its keys from this descriptor, and it is passed to
        /// EnterStep as the step being come from.
        /// </summary>
        private WizardStepDescriptor _currentWizardStepDescriptor;

        public WizardEngine(
            ILogger logger,
            IDialogService dialogService,
            WizardEngineConfiguration<WizardStepExecutionContext<TWizardStateData>> configuration,
            WizardLocalizedInfoProvider wizardLocalizedInfoProvider,
            TWizardStateData wizardStateData,
            ITransitionStepProvider transitionStepProvider,
            IWizardStepController wizardStepController)
        {
            // Starting at Initial gives navigation a defined origin, and Initial is what the first
            // entered step receives as its previous descriptor.
            _currentWizardStepDescriptor = WizardStepDescriptor.Initial;

            _logger = logger;
            _dialogService = dialogService;
            // Only the registrar is kept from the configuration.
            _wizardStepRegistrar = configuration.WizardStepRegistrar;
            _wizardLocalizedInfoProvider = wizardLocalizedInfoProvider;
            _wizardStateData = wizardStateData;
            _transitionStepProvider = transitionStepProvider;
            _wizardStepController = wizardStepController;
        }

        public async Task<Response> ExecuteFirstStep()
        {
            var firstStepPrototype = _wizardStepRegistrar.GetNext(WizardStepDescriptor.Initial.Key);

            // Going through ExecuteStep means the first step is entered without any LeaveStep
            // call.
            return await ExecuteStep(firstStepPrototype.Descriptor.Key);
        }

        /// <summary>
        /// Executes the next step in the wizard.
        /// </summary>
        public async Task<Response> ExecuteNextStep()
        {
            // Snapshot taken because the field is overwritten before EnterStep, which still needs
            // the step being left.
            var currentStepDescriptor = _currentWizardStepDescriptor;

            var nextStepPrototype = _wizardStepRegistrar.GetNext(currentStepDescriptor.Key);

            // No registered successor: a failed Response is returned and neither the current
            // descriptor nor the displayed view model changes.
            if (nextStepPrototype == null)
            {
                _logger.LogRegisteredPrototypeNotFound(currentStepDescriptor.Name);

                var rv = new Response
                {
                    Succeeded = false
                };
                return rv.AppendError("Prototype not found " + currentStepDescriptor.Name);
            }

            var currentStepPrototype = _wizardStepRegistrar.Get(currentStepDescriptor.Key);

            _logger.LogLeavingWizardStep(currentStepPrototype.Descriptor.Name);

            // The leave context still carries the current step's view model, and the step is told
            // which descriptor it is leaving towards.
            var leavingCurrentStepResult = await currentStepPrototype.LeaveStep(ProvideExecutionContext(), nextStepPrototype.Descriptor);

            // A redirect or a failed leave aborts the move and returns the leave response as is,
            // leaving engine state untouched; the redirected log entry is written only for a
            // failure, not for a successful redirect.
            if (leavingCurrentStepResult.StepWasRedirected || !leavingCurrentStepResult.StepResponse.Succeeded)
            {
                if (!leavingCurrentStepResult.StepResponse.Succeeded)
                {
                    _logger.LogLeavingWizardStepRedirected(currentStepPrototype.Descriptor.Name);
                }

                return leavingCurrentStepResult.StepResponse;
            }

            // The descriptor is switched before display and entry, so if EnterStep then fails, the
            // engine still treats the new step as current.
            _currentWizardStepDescriptor = nextStepPrototype.Descriptor;

            // The factory receives a context that still holds the old view model; DisplayStep then
            // replaces it.
            DisplayStepVerbosed(CreateViewModel(nextStepPrototype), nextStepPrototype);

            _logger.LogEnteringWizardStepIsStarting(nextStepPrototype.Descriptor.Name);

            // Built after DisplayStep, so this context carries the newly displayed view model.
            var executionContext = ProvideExecutionContext();
            var stateDataFunc = nextStepPrototype.AcquireStateData(executionContext);
            return await nextStepPrototype.EnterStep(executionContext, stateDataFunc, currentStepDescriptor);
        }

        /// <summary>
        /// Mirrors ExecuteNextStep, with GetPrevious choosing the target instead of GetNext.
        /// </summary>
        public async Task<Response> ExecutePreviousStep()
        {
            var currentStepDescriptor = _currentWizardStepDescriptor;

            var previousStepPrototype = _wizardStepRegistrar.GetPrevious(currentStepDescriptor.Key);

            if (previousStepPrototype == null)
            {
                _logger.LogRegisteredPrototypeNotFound(currentStepDescriptor.Name);

                var rv = new Response
                {
                    Succeeded = false
                };
                return rv.AppendError("Prototype not found " + currentStepDescriptor.Name);
            }

            var currentStepPrototype = _wizardStepRegistrar.Get(currentStepDescriptor.Key);

            _logger.LogLeavingWizardStep(currentStepPrototype.Descriptor.Name);

            var leavingCurrentStepResult = await currentStepPrototype.LeaveStep(ProvideExecutionContext(), previousStepPrototype.Descriptor);

            if (leavingCurrentStepResult.StepWasRedirected || !leavingCurrentStepResult.StepResponse.Succeeded)
            {
                if (!leavingCurrentStepResult.StepResponse.Succeeded)
                {
                    _logger.LogLeavingWizardStepRedirected(currentStepPrototype.Descriptor.Name);
                }

                return leavingCurrentStepResult.StepResponse;
            }

            _currentWizardStepDescriptor = previousStepPrototype.Descriptor;

            DisplayStepVerbosed(CreateViewModel(previousStepPrototype), previousStepPrototype);

            _logger.LogEnteringWizardStepIsStarting(previousStepPrototype.Descriptor.Name);

            var executionContext = ProvideExecutionContext();
            var stateDataFunc = previousStepPrototype.AcquireStateData(executionContext);
            return await previousStepPrototype.EnterStep(executionContext, stateDataFunc, currentStepDescriptor);
        }

        /// <summary>
        /// Unlike the relative moves, this never calls LeaveStep on the current step; it enters the
        /// keyed step directly, passing the step that was current as the previous descriptor.
        /// </summary>
        public async Task<Response> ExecuteStep(string key)
        {
            var stepPrototype = _wizardStepRegistrar.Get(key);

            if (stepPrototype == null)
            {
                _logger.LogRegisteredPrototypeNotFound(key);

                var rv = new Response
                {
                    Succeeded = false
                };
                return rv.AppendError("Prototype not found " + key);
            }

            _logger.LogEnteringWizardStepIsStarting(stepPrototype.Descriptor.Name);

            var viewModel = CreateViewModel(stepPrototype);

            DisplayStepVerbosed(viewModel, stepPrototype);

            // The context is built after DisplayStep so that it carries the newly displayed view
            // model.
            var executionContext = ProvideExecutionContext();
            var stateDataFunc = stepPrototype.AcquireStateData(executionContext);
            var stepIsNotRedirectedResponse = await stepPrototype.EnterStep(executionContext, stateDataFunc, _currentWizardStepDescriptor);

            // Updated only after EnterStep completes, so if EnterStep throws, the new view model
            // is already displayed while the descriptor still names the old step.
            _currentWizardStepDescriptor = stepPrototype.Descriptor;

            return stepIsNotRedirectedResponse;
        }

        /// <summary>
        /// The factory gets a context holding whatever view model was displayed before this step,
        /// which is null on the very first display.
        /// </summary>
        private IWizardStepViewModel CreateViewModel(WizardStepPrototype<WizardStepExecutionContext<TWizardStateData>> wizardStepPrototype)
        {
            var viewModelFactory = wizardStepPrototype.ViewModelFactory;
            return viewModelFactory(ProvideExecutionContext());
        }

        private void DisplayStepVerbosed(IWizardStepViewModel stepViewModel, WizardStepPrototype<WizardStepExecutionContext<TWizardStateData>> wizardStepPrototype)
        {
            _logger.LogDisplayingWizardStep(wizardStepPrototype.Descriptor.Name);
            DisplayStep(stepViewModel);
        }

        /// <summary>
        /// Records the view model before handing it to the controller, so contexts built afterwards
        /// carry it.
        /// </summary>
        protected void DisplayStep(IWizardStepViewModel wizardStepViewModel)
        {
            _currentlyDisplayedViewModel = wizardStepViewModel;
            _wizardStepController.DisplayStep(wizardStepViewModel);
        }

        /// <summary>
        /// A new context on each call, snapshotting the current view model reference; contexts
        /// created earlier keep the one they were built with.
        /// </summary>
        private WizardStepExecutionContext<TWizardStateData> ProvideExecutionContext()
        {
            return new WizardStepExecutionContext<TWizardStateData>(
                _logger,
                _dialogService,
                _currentlyDisplayedViewModel,
                _wizardLocalizedInfoProvider,
                _wizardStepController,
                _wizardStateData,
                _transitionStepProvider);
        }

        /// <summary>
        /// Like ExecuteStep, this enters a step without leaving the current one, and the context
        /// used by AcquireStateData and EnterStep carries the new view model.
        /// </summary>
        public async Task<Response> ContinueExecutionWithStep(string key)
        {
            // Same lookup and failure response as ExecuteStep: an unknown key leaves all state
            // unchanged.
            var stepPrototype = _wizardStepRegistrar.Get(key);

            if (stepPrototype == null)
            {
                _logger.LogRegisteredPrototypeNotFound(key);

                var rv = new Response
                {
                    Succeeded = false
                };
                return rv.AppendError("Prototype not found " + key);
            }

            DisplayStepVerbosed(CreateViewModel(stepPrototype), stepPrototype);

            _logger.LogEnteringWizardStepIsStarting(stepPrototype.Descriptor.Name);

            var executionContext = ProvideExecutionContext();
            var stateDataFunc = stepPrototype.AcquireStateData(executionContext);

            // The finally block sets the descriptor even when EnterStep throws, so the displayed
            // step and the current descriptor stay in step, which ExecuteStep does not guarantee.
            try
            {
                return await stepPrototype.EnterStep(executionContext, stateDataFunc, _currentWizardStepDescriptor);
            }
            finally
            {
                _currentWizardStepDescriptor = stepPrototype.Descriptor;
            }
        }

    }
}
