using System;

namespace VelnoLin.Tools.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Converts a time to a <see cref="string"/>.
        /// </summary>
        /// <param name="timeSpan">The span to convert.</param>
        /// <returns>The span converted to a <see cref="string"/>.</returns>
        public static string ToTimeString(this TimeSpan timeSpan) => string.Format("{0:00}:{1:00}:{2:00}.{3:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds / 10);
    }
}
