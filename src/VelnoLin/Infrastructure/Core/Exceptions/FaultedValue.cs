namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Provides strings for displaying a faulted value (which is not available).
    /// </summary>
    internal abstract class FaultedValue
    {
        /// <summary>
        /// Represents an unknown, faulted value.
        /// </summary>
        public static string Unknown = "unknown";
    }
}
