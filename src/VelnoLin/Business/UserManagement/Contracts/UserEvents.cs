/*
 * Defines user event types: one over IUserModel, and a nested list-changed event over object.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.UserManagement.Contracts
{
    public class UserEvents : FenterixEvent<IUserModel>
    {
        public class FenterixUserListChanged : FenterixEvent<object>
        {
        }
    }
}
