using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// The patient to register as the current one; <see cref="NoPatient"/> registers none, which
    /// closes the current patient.
    /// </summary>
    public class RegisterPatientPayload
    {
        public static readonly RegisterPatientPayload NoPatient = new RegisterPatientPayload(null);

        public RegisterPatientPayload(Guid? patientGuid)
        {
            PatientGuid = patientGuid;
        }

        public Guid? PatientGuid { get; }
    }
}
