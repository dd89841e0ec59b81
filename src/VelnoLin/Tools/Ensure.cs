using System;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Argument checks that say what the caller had to provide.
    /// </summary>
    public static class Ensure
    {
        /// <summary>
        /// Throws an <see cref="ArgumentException"/> with the message when the condition over the arguments fails.
        /// </summary>
        public static void Arguable(Func<bool> condition, string message)
        {
            if (!condition())
            {
                throw new ArgumentException(message);
            }
        }
    }
}
