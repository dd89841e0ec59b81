/*
 * An exception type that only carries a message, passed straight to Exception.
 */
using System;

namespace VelnoLin.Data.Management.Contracts
{
    public class CancelTransactionException : Exception
    {
        public CancelTransactionException(string message) : base(message)
        {
        }
    }
}
