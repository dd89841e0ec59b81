namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the fmx acquisition continue or retake device selection view
    /// </summary>
    public interface IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext
    {
        /// <summary>
        /// Show the fmx acquisition continue or retake device selection screen.
        /// </summary>
        void ShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload);

        /// <summary>
        /// Check if the fmx continue or retake device selection screen can be shown.
        /// </summary>
        /// <param name="payload">Payload needed to check if can be shown</param>
        /// <returns>True: The continue or retake device selection can be performed; False: The continue or retake device selection can not be performed.</returns>
        bool CanShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload);
    }
}
