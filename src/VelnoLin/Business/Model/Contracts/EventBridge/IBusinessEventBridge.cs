using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.Model.Contracts.EventBridge
{
    /// <summary>
    /// Publishes the media base descriptor and configuration notifications as events.
    /// </summary>
    public interface IBusinessEventBridge : IEventBridge
    {
    }
}
