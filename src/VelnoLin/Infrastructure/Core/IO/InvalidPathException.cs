/*
 * Exception type that carries only a caller-supplied message and adds no state.
 */
namespace VelnoLin.Infrastructure.Core.IO
{
    public class InvalidPathException : System.Exception
    {
        public InvalidPathException(string message) : base(message) { }
    }
}
