/*
 * A step exception with an optional error descriptor; unlike the validation exceptions here it
 * derives directly from Exception.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Services.Core;
    using System;

    public class ProvisioningStepException: Exception
    {
        private readonly ErrorDescriptor _errorDescriptor;

        /// <summary>
        /// With this constructor ErrorDescriptor stays null.
        /// </summary>
        public ProvisioningStepException(string message): base(message)
        {
        }

        public ProvisioningStepException(string message, ErrorDescriptor errorDescriptor): base(message)
        {
            _errorDescriptor = errorDescriptor;
        }

        public ErrorDescriptor ErrorDescriptor { get { return _errorDescriptor; } }
    }
}
