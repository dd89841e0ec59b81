namespace Evvovik.Api.AppServices.V3.Types.Order
{
    /// <summary>
    /// The states of an order as V3 names them, one for each order state of the domain.
    /// </summary>
    public enum OrderState
    {
        Opened,
        Pending,
        Committed,
        Closed
    }
}
