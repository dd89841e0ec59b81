/*
 * Exception carrying only a caller-supplied message, passed unchanged to the FenterixBaseException
 * base constructor.
 */
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    public class FenterixDiscardAddMediaException : FenterixBaseException
    {
        public FenterixDiscardAddMediaException(string message)
            : base(message)
        {
        }
    }
}
