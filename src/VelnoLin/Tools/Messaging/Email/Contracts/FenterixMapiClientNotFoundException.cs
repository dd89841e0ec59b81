/*
 * Thrown by MapiEmailService.WriteMail when no configured Outlook profile is detected; carries no
 * message.
 */
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Messaging.Email.Contracts
{
    /// <inheritdoc />
    public class FenterixMapiClientNotFoundException : FenterixBaseException
    {
        public FenterixMapiClientNotFoundException()
        {
        }
    }
}
