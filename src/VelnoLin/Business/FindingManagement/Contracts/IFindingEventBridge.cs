using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    /// <summary>
    /// Publishes the created, modified and deleted finding notifications as finding events.
    /// </summary>
    public interface IFindingEventBridge : IEventBridge
    {
    }
}
