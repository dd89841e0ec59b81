namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Keyboard-driven next and back through the workflow.
    /// </summary>
    public interface IKeyWorkflow
    {
        /// <summary>
        /// Performs the next available workflow action, if multiple are available, the preferred workflow is chosen automatically/randomly. (also calls terminate if all other options are not available
        /// </summary>
        /// <returns>true if performed</returns>
        bool Next();
        /// <summary>
        /// Performs the inverse operation of the next available worklow action
        /// </summary>
        /// <returns>true if performed</returns>

        bool Back();
    }
}
