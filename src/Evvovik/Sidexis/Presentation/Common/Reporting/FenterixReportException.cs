using VelnoLin.Infrastructure.Core.Exceptions;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// Thrown when generation of a report failed
    /// </summary>
    public class FenterixReportException : FenterixBaseException
    {
        /// <summary>
        /// With no message given, the base class supplies the message.
        /// </summary>
        public FenterixReportException()
        {
        }
        public FenterixReportException(string message)
            : base(message)
        {
        }
    }
}
