/*
 * Immutable payload carrying the patient summary of a modified patient.
 */
using Evvovik.Api.Common.V1.DomainModel;

namespace Evvovik.Api.Common.V1.Shell
{
  public class PatientModifiedPayload
  {
    public PatientModifiedPayload(IPatientSummary patient)
    {
      this.Patient = patient;
    }

    public IPatientSummary Patient { get; private set; }
  }
}
