namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the fmx acquisition continue or retake validation view
    /// </summary>
    public interface IFmxContinueOrRetakeAcquisitionWorkflowStepContext
    {
        /// <summary>
        /// Show the fmx acquisition continue or retake acquisition screen.
        /// </summary>
        void ShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload);

        /// <summary>
        /// Check if the fmx continue or retake acquisition screen can be shown.
        /// </summary>
        /// <param name="payload">Payload needed to check if can be shown</param>
        /// <returns>True: The continue or retake acquisition can be performed; False: The continue or retake acquisition can not be performed.</returns>
        bool CanShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload);
    }
}
