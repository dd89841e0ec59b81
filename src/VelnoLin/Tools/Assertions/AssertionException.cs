using System;

namespace VelnoLin.Tools.Assertions
{
    /// <summary>
    /// An exception thrown when an assertion has failed.
    /// </summary>
    public class AssertionException : Exception
    {
        /// <summary>
        /// Only a message constructor exists, so no inner exception can be attached.
        /// </summary>
        public AssertionException(string message) : base(message) { }
    }
}
