using System.Threading.Tasks;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    ///     Interface defining the engine used to execution a wizard.
    /// </summary>
    public interface IWizardEngine
    {
        /// <summary>
        ///     Executes the first step of the wizard.
        /// </summary>
        /// <returns>Returns a <see cref="Response" /> instance with the result of the execution of the wizard.</returns>
        Task<Response> ExecuteFirstStep();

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
    }
}
