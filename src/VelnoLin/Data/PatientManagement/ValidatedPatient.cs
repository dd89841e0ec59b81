/*
 * Pairs a patient record with the result of validating it, so both travel together as one value.
 * Neither property checks or links the two values it holds.
 */
namespace VelnoLin.Data.PatientManagement
{
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.Services.Contracts.Base;

    public class ValidatedPatient
    {
        private PatientDto patient;
        private ValidationResult validationResult;

        public PatientDto Patient
        {
            get => patient;
            set => patient = value;
        }

        public ValidationResult ValidationResult
        {
            get => validationResult;
            set => validationResult = value;
        }
    }
}
