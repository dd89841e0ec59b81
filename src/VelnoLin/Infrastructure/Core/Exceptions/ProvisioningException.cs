using System;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Represents an exception that is thrown when an item is requested to be provisioned (usually configured)
    /// but the provisioning failed either because of invalid values or missing values.
    /// </summary>
    public class ProvisioningException : Exception
    {
        /// <summary>
        /// Derives from Exception, not FenterixBaseException, so messages carry no LoggingId prefix.
        /// </summary>
        public ProvisioningException(string message) :
            base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as the inner exception.
        /// </summary>
        public ProvisioningException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }
}
