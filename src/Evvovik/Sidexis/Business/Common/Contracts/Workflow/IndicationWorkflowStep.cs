/*
 * Workflow step that opens the acquisition view for an IndicationPayload through a context from a
 * factory. Only the payload overloads work, and the step can always be terminated.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class IndicationWorkflowStep : IWorkflowStep<IndicationPayload>
    {
        private readonly Func<IIndicationWorkflowStepContext> _context;

        public IndicationWorkflowStep(Func<IIndicationWorkflowStepContext> context)
        {
            _context = context;
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            throw new NotImplementedException("This workflow step has to be called with its payload");
        }

        public void Perform(IndicationPayload payload)
        {
            _context().ShowAcquisitionView(payload.DeviceModel, payload.OrderModel, payload.AutoAccept);
        }

        public void OnTerminated()
        {
        }

        public void Perform()
        {
            throw new NotImplementedException("This workflow step has to be called with its payload");
        }

        public bool CanPerform(IndicationPayload payload)
        {
            // The factory result is used without a null check, so the factory must return a
            // context. AutoAccept plays no part in this availability check and is used only in
            // Perform.
            return _context().CanShowAcquisitionView(payload.DeviceModel, payload.OrderModel);
        }
    }
}
