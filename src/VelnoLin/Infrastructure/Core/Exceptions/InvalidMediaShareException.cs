using System;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// An exception which is thrown if the media has not successfully been mounted though we tried to get its file path.
    /// </summary>
    public class InvalidMediaShareException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message"></param>
        public InvalidMediaShareException(string message) : base(message)
        { }
    }
}
