/*
 * Selective event type whose payload is PatientUpdatedEventArgs.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientUpdatedEvent : SelectiveEvent<PatientUpdatedEventArgs>
    {
    }
}
