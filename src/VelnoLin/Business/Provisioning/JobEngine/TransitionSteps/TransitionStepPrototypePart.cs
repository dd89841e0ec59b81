/*
 * Holds the fixed half of a TransitionStepPrototype: the descriptor, the messages and the
 * inner-step factory, without the request and notification callbacks. AsyncTransitionStepFactory's
 * first overload combines a part with those callbacks into a full prototype, so one part can be
 * paired with different callbacks.
 */
using System;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    public class TransitionStepPrototypePart
    {

        private readonly JobStepDescriptor _descriptor;

        private readonly JobStepMessages _messages;

        private readonly Func<ITransitionStep> _transitionStepFactory;

        public TransitionStepPrototypePart(JobStepDescriptor descriptor, JobStepMessages messages, Func<ITransitionStep> transitionStepFactory)
        {

            _descriptor = descriptor;
            _messages = messages;
            _transitionStepFactory = transitionStepFactory;

        }

        public JobStepDescriptor Descriptor
        {
            get { return _descriptor; }
        }

        public JobStepMessages Messages
        {
            get { return _messages; }
        }

        public Func<ITransitionStep> TransitionStepFactory
        {
            get { return _transitionStepFactory; }
        }

        /// <summary>
        /// Gives the same result as TransitionStepPrototype.GetUiDescriptor for the same descriptor
        /// and messages.
        /// </summary>
        public JobStepUIDescriptor GetUiDescriptor()
        {
            return new JobStepUIDescriptor(Descriptor, Messages);
        }

    }
}
