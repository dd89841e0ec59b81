using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Shell
{
  public class PatientRegisteredPayload
  {
    /// <summary>
    /// Carries both the old and the new patient so subscribers can relate the two records.
    /// </summary>
    public PatientRegisteredPayload(IPatientSummary oldPatient, IPatientSummary newPatient)
    {
      this.OldPatient = oldPatient;
      this.NewPatient = newPatient;
    }

    public IPatientSummary OldPatient { get; private set; }
    public IPatientSummary NewPatient { get; private set; }
  }
}
