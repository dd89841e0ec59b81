using System;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// Wrapper for an action step that can be run asynchronously..
    /// </summary>
    public class AsyncActionStep
    {
        private readonly JobStepDescriptor _descriptor;
        private readonly IActionStep _step;
        private readonly Func<IActionRequest> _acquireRequest;

        /// <summary>
        /// All three arguments are checked before any field is assigned, so an instance never holds
        /// a null descriptor, step or request factory.
        /// </summary>
        internal AsyncActionStep(JobStepDescriptor descriptor, IActionStep step, Func<IActionRequest> acquireRequest)        {
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(descriptor, () => descriptor);
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(step, () => step);
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(acquireRequest, () => acquireRequest);

            _descriptor = descriptor;
            _step = step;
            // The factory is stored rather than invoked, so a request is only obtained when a
            // caller invokes AcquireRequest.
            _acquireRequest = acquireRequest;
        }

        /// <summary>
        /// Descriptor for an action step.
        /// </summary>
        public JobStepDescriptor Descriptor => _descriptor;

        /// <summary>
        /// Action step.
        /// </summary>
        public IActionStep Step => _step;

        /// <summary>
        /// Factory functionality to obtain an action request.
        /// </summary>
        public Func<IActionRequest> AcquireRequest => _acquireRequest;
    }
}
