/*
 * Defines an event signalling that the user list changed; its argument type carries no data.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.UserManagement.Contracts.Events
{
    public class UserListChangedEvent : FenterixEvent<UserListChangedEventArgs>
    {
    }

    public class UserListChangedEventArgs
    {
    }
}
