using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Event class for the publication of a saved patient
  /// </summary>
  public class PatientSavedEvent : FenterixEvent<IPatientModel>
  {
  }
}
