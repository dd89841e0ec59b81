using System;
using System.Runtime.ExceptionServices;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Rethrows a caught exception as one of the product's own exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Always throws: <paramref name="exception"/> itself, with its stack, when it already is
        /// one of the product's own exceptions, otherwise <paramref name="fenterixException"/>.
        /// </summary>
        public static void WrapToFenterixException(this Exception exception, FenterixBaseException fenterixException)
        {
            if (exception is FenterixBaseException)
                ExceptionDispatchInfo.Capture(exception).Throw();

            throw fenterixException;
        }
    }
}
