/*
 * Event type carrying PatientRegistrationUpdatedEventArgs through the FenterixEvent base.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientRegistrationUpdatedEvent : FenterixEvent<PatientRegistrationUpdatedEventArgs>
    {
    }
}
