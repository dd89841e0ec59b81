namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Extensions of the <see cref="string"/> type.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the value as the format.
        /// </summary>
        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Determines whether the <paramref name="value"/> is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Determines whether the <paramref name="value"/> is neither null nor empty.
        /// </summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Determines whether the <paramref name="value"/> is null, empty or white space only.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Determines whether the <paramref name="value"/> holds more than white space.
        /// </summary>
        public static bool IsNotNullOrWhiteSpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Returns the <paramref name="value"/> with the <paramref name="ending"/> appended, unless it ends with it already.
        /// </summary>
        public static string WithEnding(this string value, string ending)
        {
            return value.EndsWith(ending, System.StringComparison.Ordinal) ? value : value + ending;
        }
    }
}
