namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IInProgressOrderSource : IOrderSource
    {
        /// <summary>
        /// Will be called when order is scheduled, and exposure is aborted
        /// </summary>
        /// <returns></returns>
        IAcceptedOrderSource AbortExposure();

        /// <summary>
        /// Will be called when order is scheduled, and exposure is done
        /// </summary>
        /// <returns></returns>
        ICompletedOrderSource FinishExposure();
    }
}
