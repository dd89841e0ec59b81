/*
 * Internal ProvisioningException subtype whose only constructor, also internal, passes its message
 * straight to the base class.
 */
using System;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.Provisioning.Contracts
{
    class SqlBackupShareValidationException : ProvisioningException
    {
        internal SqlBackupShareValidationException(String message)
            : base(message)
        {
        }
    }
}
