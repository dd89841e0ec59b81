/*
 * Builds a patient model from either a compact or a full patient DTO.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.PatientManagement
{
    public interface IPatientModelFactory
    {
        IPatientModel GetModel(PatientCompactDto dto);

        IPatientModel GetModel(PatientDto dto);
    }
}
