/*
 * Exception type for this library; its three constructors pass their arguments straight to
 * Exception.
 */
using System;

namespace Evvovik.Quatato.Utilities
{
    public class QuatatoException : Exception
    {
        public QuatatoException() : base() { }

        public QuatatoException(string message) : base(message) { }

        public QuatatoException(string message, Exception innerException) : base(message, innerException) { }
    }
}
