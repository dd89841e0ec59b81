using System;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine.Controller
{
    /// <summary>
    ///     Interface defining a controller providing the ability to execute a wizard.
    /// </summary>
    public interface IWizardStepController
    {
        /// <summary>
        ///     Executes the next step of the wizard.
        /// </summary>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ExecuteNextStep();

        /// <summary>
        ///     Executes the previous step of the wizard.
        /// </summary>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ExecutePreviousStep();

        /// <summary>
        ///     Executes a step of the wizard which has the given key.
        /// </summary>
        /// <param name="key">The key of the step to execute. Must not be null.</param>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ExecuteStep(string key);

        /// <summary>
        ///     Continues the execution of the wizard at a step which has the given key.
        /// </summary>
        /// <param name="key">The key of the step to continue. Must not be null.</param>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ContinueExecutionWithStep(string key);

        /// <summary>
        ///     Displays a step with the given UI elements.
        /// </summary>
        /// <param name="viewModel">An <see cref="IWizardStepViewModel" /> instance which contains the UI elements. Must not be null.</param>
        void DisplayStep(IWizardStepViewModel viewModel);

        /// <summary>
        ///     Executes the wizard in manual mode. This allows the user to go forth and back and execute every step manually.
        /// </summary>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ExecuteManual();

        /// <summary>
        ///     Executes the wizard in unattended mode. This runs the wizard forth automatically.
        /// </summary>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ExecuteUnattended();

        /// <summary>
        ///     Gets an <see cref="Action" /> instance, which can be used to indicate that a job execution state has been fulfilled.
        /// </summary>
        Action<bool> ReportJobExecutionState { get; }

        /// <summary>
        ///     Terminates the controller with the given exit code.
        /// </summary>
        /// <param name="exitCode">The exit code to terminate with.</param>
        void Terminate(ProcessExitCode exitCode);
    }
}
