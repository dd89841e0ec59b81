/*
 * Wraps device selection as a workflow step that can always be terminated; both checking and
 * performing are forwarded to the context. The parameterless overloads forward a null payload.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class DeviceSelectionWorkflowStep : IWorkflowStep<DeviceSelectionPayload>
    {
        /// <summary>
        /// The factory is called anew on each check or perform, so the step never holds on to one
        /// context object.
        /// </summary>
        private readonly Func<IDeviceSelectionWorkflowStepContext> _context;
        public DeviceSelectionWorkflowStep(Func<IDeviceSelectionWorkflowStepContext> context)
        {
            _context = context;
        }

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform() { return CanPerform(null); }

        public void Perform(DeviceSelectionPayload payload)
        {
            _context().ShowDeviceSelection(payload);
        }

        public void OnTerminated()
        {
        }

        public void Perform() { Perform(null); }
        public bool CanPerform(DeviceSelectionPayload payload)
        {
            return _context().CanShowDeviceSelection(payload);
        }
    }
}
