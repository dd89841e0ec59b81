using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Event class for the publication of a modified patient demography
  /// </summary>
  public class PatientModifiedEvent : FenterixEvent<IPatientModel>
  {
  }
}
