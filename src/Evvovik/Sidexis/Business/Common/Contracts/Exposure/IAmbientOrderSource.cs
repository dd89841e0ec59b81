namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IAmbientOrderSource : IAcceptedOrderSource, IScheduledOrderSource
    {
        /// <summary>
        /// Refreshed by RefreshDeltaTime.
        /// </summary>
        string DeltaTime {get;}

        /// <summary>
        /// Must be called cyclic while PIM is not in standby
        /// according to legacy SidexisApp, cyclic means every minute!
        /// </summary>
        void RefreshDeltaTime();

        /// <summary>
        /// Both readable and writable by callers.
        /// </summary>
        bool ContinueWithRetake { get; set; }
    }
}
