/*
 * Event type carrying PatientRegistrationChangedEventArgs through the FenterixEvent base.
 */
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientRegistrationChangedEvent : FenterixEvent<PatientRegistrationChangedEventArgs>
    {
    }
}
