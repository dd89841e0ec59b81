/*
 * Exception that carries only a message, for a workflow step that cannot be performed.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class CannotPerformWorkflowStepException : Exception
    {
        public CannotPerformWorkflowStepException(string message) : base(message) { }
    }
}
