/*
 * A provisioning exception for a failed media share validation, with an optional error descriptor
 * for callers.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Services.Core;

    public class MediaShareValidationException: ProvisioningException
    {
        private readonly ErrorDescriptor _errorDescriptor;

        /// <summary>
        /// With this constructor ErrorDescriptor stays null.
        /// </summary>
        public MediaShareValidationException(string message): base(message)
        {
        }

        public MediaShareValidationException(string message, ErrorDescriptor errorDescriptor): base(message)
        {
            _errorDescriptor = errorDescriptor;
        }

        public ErrorDescriptor ErrorDescriptor { get { return _errorDescriptor; } }
    }
}
