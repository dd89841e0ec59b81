/*
 * Turns wizard-step and transition-step results into user-facing responses and hands them to a
 * wizard step view model, logging around each hand-off. Each transition overload that takes a
 * JobStepDescriptor maps it to a UI descriptor through the injected function, then delegates to
 * the matching UI-descriptor overload. Both paths therefore log and notify the same way. Raw
 * responses are converted with UserResponse.Create and the message resolver, and the view model
 * only ever receives the converted result.
 */
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using System;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine.InfoProviders
{
    public class WizardLocalizedInfoProvider
    {
        private readonly ILogger _logger;
        private readonly IMessageResolver _messageResolver;
        /// <summary>
        /// Only the JobStepDescriptor overloads call this, and only for the lookup. Callers that
        /// already hold a UI descriptor skip it.
        /// </summary>
        private readonly Func<JobStepDescriptor, JobStepUIDescriptor> _transitionStepUiDescriptorResolver;

        public WizardLocalizedInfoProvider(ILogger logger,
                                           IMessageResolver messageResolver,
                                           Func<JobStepDescriptor, JobStepUIDescriptor> transitionStepUiDescriptorResolver)
        {
            _logger = logger;
            _messageResolver = messageResolver;
            _transitionStepUiDescriptorResolver = transitionStepUiDescriptorResolver;
        }

        public void NotifyWhenWizardStepEntered(WizardStepDescriptor wizardStepDescriptor, IWizardStepViewModel wizardStepViewModel, IResponse response)
        {
            // The raw response is logged before conversion and the converted one after, so both
            // show up in the log under the same step name.
            _logger.LogEnteringWizardStepYieldedResult(wizardStepDescriptor.Name, response);
            var userResponse = UserResponse.Create(response, _messageResolver);
            _logger.LogEnteringWizardStepIsDone(wizardStepDescriptor.Name, userResponse);
            wizardStepViewModel.NotifyWhenWizardStepEntered(userResponse);
        }

        public void NotifyWhenTransitionStepStarting(JobStepDescriptor descriptor, IWizardStepViewModel wizardStepViewModel)
        {
            var uiDescriptor = _transitionStepUiDescriptorResolver(descriptor);
            // Delegating here keeps logging and notification in one place for both kinds of
            // caller.
            NotifyWhenTransitionStepStarting(uiDescriptor, wizardStepViewModel);
        }

        public void NotifyWhenTransitionStepStarting(JobStepUIDescriptor uiDescriptor, IWizardStepViewModel wizardStepViewModel)
        {
            // The name comes from the descriptor wrapped inside the UI descriptor, not from the UI
            // descriptor itself.
            _logger.LogTransitionStepIsStarting(uiDescriptor.Descriptor.Name);
            wizardStepViewModel.NotifyWhenTransitionStepStarting(uiDescriptor);
        }

        public void NotifyWhenTransitionStepDone(JobStepDescriptor descriptor, IWizardStepViewModel wizardStepViewModel, IResponse<TransitionResponseData> stepResponse)
        {
            var uiDescriptor = _transitionStepUiDescriptorResolver(descriptor);
            NotifyWhenTransitionStepDone(uiDescriptor, wizardStepViewModel, stepResponse);
        }

        public void NotifyWhenTransitionStepDone(JobStepUIDescriptor uiDescriptor, IWizardStepViewModel wizardStepViewModel, IResponse<TransitionResponseData> stepResponse)
        {
            _logger.LogTransitionStepYieldedResult(uiDescriptor.Descriptor.Name, stepResponse);
            // The view model gets this user response, not the raw stepResponse, together with the
            // UI descriptor.
            var userResponse = UserResponse.Create(stepResponse, _messageResolver);
            _logger.LogTransitionStepIsDone(uiDescriptor.Descriptor.Name, userResponse);
            wizardStepViewModel.NotifyWhenTransitionStepDone(uiDescriptor, userResponse);
        }
    }
}
