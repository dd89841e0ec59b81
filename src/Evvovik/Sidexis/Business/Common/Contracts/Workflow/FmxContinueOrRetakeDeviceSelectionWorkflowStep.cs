/*
 * Workflow step that shows the FMX continue-or-retake device selection through a context taken
 * from a factory on each call; a null context makes the step unavailable and turns Perform into a
 * no-op.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public sealed class FmxContinueOrRetakeDeviceSelectionWorkflowStep : IWorkflowStep<FmxContinueOrRetakePayload>
    {
        private readonly Func<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext> _context;

        public FmxContinueOrRetakeDeviceSelectionWorkflowStep(
            Func<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext> context)
        {
            Assertion.NotNull(context, () => context);

            _context = context;
        }

        public bool CanPerform()
        {
            // Unlike the acquisition step, the parameterless overloads forward a null payload
            // instead of throwing, so the context receives null as its payload.
            return CanPerform(null);
        }

        public bool CanTerminate()
        {
            return true;
        }

        public void OnTerminated()
        {
        }

        public void Perform()
        {
            Perform(null);
        }

        public bool CanPerform(FmxContinueOrRetakePayload payload)
        {
            return _context()?.CanShowFmxContinueOrRetakeDeviceSelection(payload) ?? false;
        }

        public void Perform(FmxContinueOrRetakePayload payload)
        {
            _context()?.ShowFmxContinueOrRetakeDeviceSelection(payload);
        }
    }
}
