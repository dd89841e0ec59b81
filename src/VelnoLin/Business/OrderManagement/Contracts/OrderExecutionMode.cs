namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// Represents the execution mode of an order.
    /// </summary>
    public enum OrderExecutionMode
    {
        /// <summary>
        /// The order is accepted by default.
        /// </summary>
        AutoAccept = 0,

        /// <summary>
        /// The order needs to be accepted manually.
        /// </summary>
        Manual = 1
    }
}
