/*
 * Groups the registration event types; CheckRegistrationEvent is a FenterixEvent typed on string.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Registration.Contracts
{
    public class RegistrationEvents
    {
        public class CheckRegistrationEvent : FenterixEvent<string>
        {
        }
    }
}
