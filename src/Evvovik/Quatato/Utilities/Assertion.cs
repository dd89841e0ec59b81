using System;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Used for simple condition checking.
    /// </summary>
    public class Assertion
    {
        /// <summary>
        /// Asserts the given condition.
        /// </summary>
        public static void Assert(bool condition, String message)
        {
            // Throws a plain Exception rather than a debug assert, so the check runs in release
            // builds too and callers see a catchable failure.
            if (!condition)
            {
                throw new Exception(message);
            }
        }
    }
}
