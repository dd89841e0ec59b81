/*
 * Kinds of order event, each with a fixed explicit numeric value.
 */
namespace VelnoLin.Data.OrderManagement.Contracts
{
    public enum OrderNotificationAction
    {
        Created = 0,

        StateChanged = 1,

        Deleted = 2,

        Modified = 3
    }
}
