/*
 * Extension methods that write Debug-level lines for entering, stepping through and leaving a
 * method. The compiler fills in the caller's member name. A null logger turns each call into a
 * no-op.
 */
namespace VelnoLin.Tools.Extensions.Logging
{
    using System.Runtime.CompilerServices;

    using Contracts;

    public static class Helpers
    {
        /// <summary>
        /// Returns the calling member's name, which the compiler supplies unless the caller passes
        /// a value explicitly.
        /// </summary>
        public static string GetCallerName([CallerMemberName] string caller = null)
        {
            return caller;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogMethodEntry(this ILogger logger, string message = "", [CallerMemberName] string caller = null)
        {
            logger?.Debug($"{caller} - method entered {message}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogMethodStep(this ILogger logger, string step = "somewhere", [CallerMemberName] string caller = null)
        {
            logger?.Debug($"{caller} - method @step <{step}>");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogMethodExit(this ILogger logger, [CallerMemberName] string caller = null)
        {
            logger?.Debug($"{caller} - method leave");
        }
    }
}
