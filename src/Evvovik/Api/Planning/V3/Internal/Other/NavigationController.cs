/*
 * Exposes whether the output overview workflow step is currently allowed, and opens it through the
 * workflow manager only when it is.
 */
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V3.Internal.Other
{
    internal class NavigationController : INavigationController
    {
        private readonly IWorkflowManager _workflowManager;

        public NavigationController(IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
        }

        public bool CanOpenOutputPhase => _workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>();

        public bool OpenOutputPhase()
        {
            // Returning false instead of performing the step keeps the workflow manager from being
            // asked for a step it has just refused.
            if (!CanOpenOutputPhase)
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
            return true;
        }
    }
}
