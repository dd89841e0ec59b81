using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.MediaManagement.Contracts.EventBridge
{
    /// <summary>
    /// Publishes the import, acquisition and exposure notifications as media events.
    /// </summary>
    public interface IImportEventBridge : IEventBridge
    {
    }
}
