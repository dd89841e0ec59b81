#region Using Directives


#endregion

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Extensions for <see cref="IRequest"/>.
    /// </summary>
    public static class RequestExtensions
    {
        /// <summary>
        /// Converts <see cref="IRequest"/> to log message or returns "Request is null.".
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>Log message.</returns>
        public static string ToLogMessage(this IRequest request)
        {
            // A null request still produces a fixed text, so callers that log the request first
            // always get a line for it.
            if (request != null)
            {
                return request.ToLogMessageInternal();
            }

            return "Request is null.";
        }
    }
}
