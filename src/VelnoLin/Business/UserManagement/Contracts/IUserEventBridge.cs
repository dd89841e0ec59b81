using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace VelnoLin.Business.UserManagement.Contracts
{
    /// <summary>
    /// Publishes the user list notifications as user events.
    /// </summary>
    public interface IUserEventBridge : IEventBridge
    {
    }
}
