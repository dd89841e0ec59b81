namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// A filter chain element that knows the frame whose chain holds it; the frame sets and clears it.
    /// </summary>
    public interface IFilterChainElementInternal : IFilterChainElement
    {
        IFilterHost Host { get; set; }
    }
}
