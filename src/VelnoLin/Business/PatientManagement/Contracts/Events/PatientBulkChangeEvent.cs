/*
 * Event type carrying PatientBulkChangeEventArgs through the FenterixEvent base.
 */
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientBulkChangeEvent : FenterixEvent<PatientBulkChangeEventArgs>
    {
    }
}
