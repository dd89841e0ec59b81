/*
 * Bundles the services and state that a wizard step needs while it runs: logger, dialog service,
 * the active step's view model, localized info, step controller, transition step provider and the
 * wizard's own state data. The constructor is internal, so callers outside the assembly receive a
 * ready context rather than building one. All members are get-only and set once in the
 * constructor.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Business.Provisioning.WizardEngine.InfoProviders;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public class WizardStepExecutionContext<TWizardStateData>
    {
        internal WizardStepExecutionContext(ILogger logger, IDialogService dialogService, IWizardStepViewModel currentlyActiveWizardStepViewModel, WizardLocalizedInfoProvider wizardLocalizedInfoProvider, IWizardStepController wizardStepController, TWizardStateData wizardStateData, ITransitionStepProvider transitionStepProvider)
        {
            Logger = logger;
            DialogService = dialogService;
            CurrentlyActiveWizardStepViewModel = currentlyActiveWizardStepViewModel;
            WizardLocalizedInfoProvider = wizardLocalizedInfoProvider;
            WizardStepController = wizardStepController;
            WizardStateData = wizardStateData;
            TransitionStepProvider = transitionStepProvider;
        }

        public ILogger Logger { get; }
        public IDialogService DialogService { get; }
        public IWizardStepViewModel CurrentlyActiveWizardStepViewModel { get; }
        public WizardLocalizedInfoProvider WizardLocalizedInfoProvider { get; }
        public IWizardStepController WizardStepController { get; }
        public TWizardStateData WizardStateData { get; }
        public ITransitionStepProvider TransitionStepProvider { get; }
    }
}
