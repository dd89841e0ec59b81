/*
 * Exception carrying only a message and, optionally, the exception that caused it; it adds no
 * other data.
 */
using System;

namespace VelnoLin.Infrastructure.Core.IO
{
    public class FileCreateException : Exception
    {
        public FileCreateException(string message) : base(message)
        {
        }

        public FileCreateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
