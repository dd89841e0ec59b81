/*
 * Walks an exception and its InnerException chain to tell whether any link is a WCF
 * CommunicationException or FaultException. A null exception, or reaching the end of the chain
 * without a match, gives false.
 */
using System;
using System.ServiceModel;

namespace VelnoLin
{
    public static class ExceptionExtensions
    {
        public static bool IsRemoteServerException(this Exception exception)
        {
            while (true)
            {
                if (exception == null)
                {
                    return false;
                }

                // FaultException derives from CommunicationException, so a fault anywhere in the
                // chain also makes this true.
                if (exception is CommunicationException)
                {
                    return true;
                }

                exception = exception.InnerException;
            }
        }

        public static bool IsFaultException(this Exception exception)
        {
            while (true)
            {
                if (exception == null)
                {
                    return false;
                }

                if (exception is FaultException)
                {
                    return true;
                }

                exception = exception.InnerException;
            }
        }
    }
}
