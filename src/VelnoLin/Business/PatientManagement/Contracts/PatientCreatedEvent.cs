using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Event class for the publication of a created patient
  /// </summary>
  public class PatientCreatedEvent : FenterixEvent<IPatientModel>
  {
  }
}
