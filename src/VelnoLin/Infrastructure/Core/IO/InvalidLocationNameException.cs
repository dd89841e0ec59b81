/*
 * Exception type that carries only a caller-supplied message and adds no state.
 */
namespace VelnoLin.Infrastructure.Core.IO
{
    public class InvalidLocationNameException : System.Exception
    {
        public InvalidLocationNameException(string message) : base(message) { }
    }
}
