using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Starts the acquisition of an order, or resumes a viewset at one of its positions, from the
    /// client's screens (home screen, patient card, light desk placeholders, retake).
    /// </summary>
    public interface IOrderProcessor
    {
        /// <summary>
        /// Processes the order; failures are reported to the user rather than thrown.
        /// </summary>
        void ProcessOrderSafe(IOrderModel orderModel, bool taskAwareExecution);

        /// <summary>
        /// Resumes the viewset hosted by the scan at the given position of its template; failures
        /// are reported to the user rather than thrown.
        /// </summary>
        void ResumeViewsetSafe(IScanModel viewsetScan, int orderPosition, bool taskAwareExecution);
    }
}
