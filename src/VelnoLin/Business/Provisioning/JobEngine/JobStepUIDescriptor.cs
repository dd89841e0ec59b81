/*
 * Bundles a job step's descriptor with its messages in one object. The constructor asserts that
 * both arguments are non-null before storing them, and the private setters keep both references
 * fixed afterwards. The messages object itself stays mutable through its own public setters.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public class JobStepUIDescriptor
    {
        public JobStepDescriptor Descriptor
        {
            get => _Descriptor;
            private set
            {
                _Descriptor = value;
            }
        }
        private JobStepDescriptor _Descriptor;

        public JobStepMessages Messages
        {
            get => _Messages;
            private set
            {
                _Messages = value;
            }
        }
        private JobStepMessages _Messages;

        public JobStepUIDescriptor(JobStepDescriptor descriptor, JobStepMessages messages)
        {
            Assertion.NotNull(descriptor, () => descriptor);
            Assertion.NotNull(messages, () => messages);
            Descriptor = descriptor;
            Messages = messages;
        }
    }
}
