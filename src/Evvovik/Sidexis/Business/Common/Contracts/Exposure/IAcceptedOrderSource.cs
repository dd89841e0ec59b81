namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IAcceptedOrderSource : IOrderSource
    {
        /// <summary>
        /// Will be called when order is scheduled, and exposure is about to start
        /// </summary>
        /// <returns></returns>
        IInProgressOrderSource StartExposure();

        /// <summary>
        /// Will be called when order is scheduled, and should leave this state
        /// </summary>
        /// <returns></returns>
        IScheduledOrderSource ReleaseOrder();
    }
}
