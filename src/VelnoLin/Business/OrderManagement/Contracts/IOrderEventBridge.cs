using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// Publishes the order, order state and reminder notifications as order events.
    /// </summary>
    public interface IOrderEventBridge : IEventBridge
    {
    }
}
