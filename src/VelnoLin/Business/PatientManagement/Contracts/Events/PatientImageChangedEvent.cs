/*
 * Selective event type whose payload is PatientImageChangedEventArgs.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientImageChangedEvent : SelectiveEvent<PatientImageChangedEventArgs>
    {
    }
}
