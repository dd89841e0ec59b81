/*
 * Read-only bundle of everything needed to build one asynchronous transition step: its descriptor
 * and messages, a factory for the inner step, a callback that supplies the request, and start and
 * completion notifications. AsyncTransitionStepFactory reads these properties to construct an
 * AsyncTransitionStep and invokes only the step factory while doing so. Descriptor and Messages
 * also feed GetUiDescriptor.
 */
using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public class TransitionStepPrototype
    {

        private readonly JobStepDescriptor _descriptor;

        private readonly JobStepMessages _messages;

        /// <summary>
        /// Stored uninvoked; AsyncTransitionStepFactory passes it on to the step without calling
        /// it.
        /// </summary>
        private readonly Func<ITransitionRequest> _acquireRequest;

        /// <summary>
        /// Invoked once for each CreateAsyncTransitionStep call to produce the inner step.
        /// </summary>
        private readonly Func<ITransitionStep> _transitionStepFactory;

        private readonly Action<JobStepDescriptor> _notifyWhenStarting;

        private readonly Action<JobStepDescriptor, IResponse<TransitionResponseData>> _notifyWhenDone;

        public TransitionStepPrototype(JobStepDescriptor descriptor, JobStepMessages messages, Func<ITransitionStep> transitionStepFactory, Func<ITransitionRequest> acquireRequest, Action<JobStepDescriptor> notifyWhenStarting, Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
        {
            
            _descriptor = descriptor;
            _messages = messages;
            _transitionStepFactory = transitionStepFactory;
            _acquireRequest = acquireRequest;
            _notifyWhenStarting = notifyWhenStarting;
            _notifyWhenDone = notifyWhenDone;

        }

        public JobStepDescriptor Descriptor
        {
            get { return _descriptor; }
        }

        public JobStepMessages Messages
        {
            get { return _messages; }
        }

        public Func<ITransitionRequest> AcquireRequest
        {
            get { return _acquireRequest; }
        }

        public Func<ITransitionStep> TransitionStepFactory
        {
            get { return _transitionStepFactory; }
        }

        public Action<JobStepDescriptor> NotifyWhenStarting
        {
            get { return _notifyWhenStarting; }
        }

        public Action<JobStepDescriptor, IResponse<TransitionResponseData>> NotifyWhenDone
        {
            get { return _notifyWhenDone; }
        }

        /// <summary>
        /// Builds a new JobStepUIDescriptor from Descriptor and Messages on every call.
        /// </summary>
        public JobStepUIDescriptor GetUiDescriptor()
        {
            return new JobStepUIDescriptor(Descriptor, Messages);
        }
    }
}
