using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents a workflow step to show the home view
    /// </summary>
    public interface IHomeWorkflowStepContext
    {
        /// <summary>
        /// Show the home screen.
        /// </summary>
        /// <param name="orderToSelect">The Order that should be selected at Home</param>
        void ShowHomeScreen(Guid? orderToSelect = null);

        /// <summary>
        /// Check if the Home screen can be shown.
        /// </summary>
        /// <returns>True: The Home can be performed; False: The Home can not be performed.</returns>
        bool CanShowHomeScreen { get; }
    }
}
