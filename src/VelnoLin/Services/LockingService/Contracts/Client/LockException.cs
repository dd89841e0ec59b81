/*
 * Exception that carries only a message and adds nothing to Exception.
 */
using System;

namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public class LockException : Exception
    {
        public LockException(string message)
            : base(message)
        { }

    }
}
