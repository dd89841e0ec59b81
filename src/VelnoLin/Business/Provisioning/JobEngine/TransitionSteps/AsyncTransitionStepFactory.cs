/*
 * Builds AsyncTransitionStep instances. The part-based overload merges a
 * TransitionStepPrototypePart with the request and notification callbacks into a full
 * TransitionStepPrototype, then defers to the prototype overload.
 */
using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public abstract class AsyncTransitionStepFactory
    {
        public static AsyncTransitionStep CreateAsyncTransitionStep(TransitionStepPrototypePart prototypePart, Func<ITransitionRequest> acquireRequest, Action<JobStepDescriptor> notifyWhenStarting, Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
        {

            return CreateAsyncTransitionStep(new TransitionStepPrototype(prototypePart.Descriptor, prototypePart.Messages, prototypePart.TransitionStepFactory, acquireRequest, notifyWhenStarting, notifyWhenDone));
        }
        public static AsyncTransitionStep CreateAsyncTransitionStep(TransitionStepPrototype prototype)
        {

            // The step factory delegate is invoked on every call, while the request and
            // notification callbacks are handed on without being invoked.
            return new AsyncTransitionStep(prototype.Descriptor, prototype.TransitionStepFactory(), prototype.AcquireRequest, prototype.NotifyWhenStarting, prototype.NotifyWhenDone);

        }
    }
}
