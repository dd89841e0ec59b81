/*
 * Selective event type whose payload is PatientCreatedEventArgs.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientCreatedEvent : SelectiveEvent<PatientCreatedEventArgs>
    {
    }
}
