using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.MediaManagement.Contracts.EventBridge
{
    /// <summary>
    /// Drops the cached preview image of a medium whose preview changed, and publishes the change
    /// as PreviewImageChangedEvent.
    /// </summary>
    public interface IPreviewImageCacheController : IEventBridge
    {
    }
}
