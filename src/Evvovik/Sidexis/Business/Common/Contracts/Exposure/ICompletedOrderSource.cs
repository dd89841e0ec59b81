namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    /// <summary>
    /// The order source after its exposure is done; the order leaves no further state from here.
    /// </summary>
    public interface ICompletedOrderSource : IOrderSource
    {
    }
}
