using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.MediaManagement.Contracts.EventBridge
{
    /// <summary>
    /// Publishes the media notifications as media events.
    /// </summary>
    public interface IMediaEventBridge : IEventBridge
    {
    }
}
