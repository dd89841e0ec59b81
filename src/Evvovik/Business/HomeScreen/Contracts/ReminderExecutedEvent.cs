/*
 * Event carrying an IReminderModel as its payload; it adds no members of its own.
 */
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.HomeScreen.Contracts
{
    public class ReminderExecutedEvent : FenterixEvent<IReminderModel>
    {
    }
}
