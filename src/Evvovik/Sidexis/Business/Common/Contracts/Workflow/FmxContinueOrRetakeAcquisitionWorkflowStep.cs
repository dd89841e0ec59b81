/*
 * Workflow step that shows the FMX continue-or-retake acquisition through a context taken from a
 * factory on each call. Only the payload overloads work, while the parameterless ones throw, and
 * the step cannot be terminated.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public sealed class FmxContinueOrRetakeAcquisitionWorkflowStep : IWorkflowStep<FmxContinueOrRetakePayload>
    {
        private readonly Func<IFmxContinueOrRetakeAcquisitionWorkflowStepContext> _context;

        public FmxContinueOrRetakeAcquisitionWorkflowStep(Func<IFmxContinueOrRetakeAcquisitionWorkflowStepContext> context)
        {
            Assertion.NotNull(context, () => context);

            _context = context;
        }

        public bool CanPerform()
        {
            // Throwing makes callers use the payload overload, since there is no answer without a
            // payload.
            throw new FenterixInvalidOperationException(
                $"A workflow step of type {GetType().FullName} can only be checked for a possible execution using the context of a valid payload.");
        }

        public bool CanTerminate()
        {
            return false;
        }

        public void OnTerminated()
        {
        }

        public void Perform()
        {
            throw new FenterixInvalidOperationException(
                $"A workflow step of type {GetType().FullName} can only be performed with a valid payload.");
        }

        public bool CanPerform(FmxContinueOrRetakePayload payload)
        {
            // The factory is called again here and in Perform; a null context makes CanPerform
            // return false and makes Perform do nothing, with no exception.
            return _context()?.CanShowFmxContinueOrRetakeAcquisition(payload) ?? false;
        }

        public void Perform(FmxContinueOrRetakePayload payload)
        {
            _context()?.ShowFmxContinueOrRetakeAcquisition(payload);
        }
    }
}
