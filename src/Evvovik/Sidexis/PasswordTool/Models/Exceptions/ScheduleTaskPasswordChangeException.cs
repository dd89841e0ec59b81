/*
 * Declares a separate exception type so handlers can tell this failure apart; all four
 * constructors are plain pass-throughs to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    [Serializable]
    public class ScheduleTaskPasswordChangeException : Exception
    {
        public ScheduleTaskPasswordChangeException()
        {
        }

        public ScheduleTaskPasswordChangeException(string message)
            : base(message)
        {
        }

        public ScheduleTaskPasswordChangeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization entry point: base Exception reads its saved state from info, and
        /// [Serializable] relies on this overload existing.
        /// </summary>
        public ScheduleTaskPasswordChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
