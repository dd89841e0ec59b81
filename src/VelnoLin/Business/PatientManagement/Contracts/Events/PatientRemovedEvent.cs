/*
 * Selective event type whose payload is PatientRemovedEventArgs.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientRemovedEvent : SelectiveEvent<PatientRemovedEventArgs>
    {
    }
}
