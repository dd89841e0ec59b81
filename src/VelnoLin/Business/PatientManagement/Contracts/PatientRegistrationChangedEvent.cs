/*
 * Event published with an IPatientModel wrapped in FenterixValueChangedEventArgs.
 */
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  public class PatientRegistrationChangedEvent : FenterixEvent<FenterixValueChangedEventArgs<IPatientModel>>
  {
  }
}
