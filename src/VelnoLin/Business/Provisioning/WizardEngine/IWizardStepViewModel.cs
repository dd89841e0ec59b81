using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    ///     Interface that represents a wizard step view model.
    ///     The view model holds the UI elements and interacts with the model layer.
    /// </summary>
    public interface IWizardStepViewModel
    {
        /// <summary>
        ///     Gets the <see cref="IStateData" />, that was made available the last time this step was executed.
        /// </summary>
        /// <returns>Returns a <see cref="IStateData" /> instance with the made available state data.</returns>
        IStateData GetStateData();

        /// <summary>
        ///     Sets the <see cref="IStateData" /> to be available for the next execution of this step.
        /// </summary>
        /// <param name="stateData">The <see cref="IStateData" /> instance to set. Must not be null.</param>
        void SetStateData(IStateData stateData);

        /// <summary>
        ///     Is called to notify the view model that this wizard has been entered.
        /// </summary>
        /// <param name="response">The <see cref="IUserResponse" /> instance to write the result of the step to.</param>
        void NotifyWhenWizardStepEntered(IUserResponse response);

        /// <summary>
        ///     Called when the view executed the transition step, to notify the view model, that the transition step is starting.
        /// </summary>
        /// <param name="stepDescriptor">The <see cref="JobStepUIDescriptor" /> instance of the transition step that is starting. Must not be null.</param>
        void NotifyWhenTransitionStepStarting(JobStepUIDescriptor stepDescriptor);

        /// <summary>
        ///     Called when the view executed the transition step, to notify the view model, that the transition step is finished.
        /// </summary>
        /// <param name="stepDescriptor">The <see cref="JobStepUIDescriptor" /> instance of the transition step that is finished. Must not be null.</param>
        /// <param name="response">An <see cref="IUserResponse" /> instance contain the result of the transition step execution.</param>
        void NotifyWhenTransitionStepDone(JobStepUIDescriptor stepDescriptor, IUserResponse response);
    }
}
