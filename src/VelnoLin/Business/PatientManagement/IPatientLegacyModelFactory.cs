/*
 * Turns a compact patient DTO into a legacy patient model.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.PatientManagement
{
    public interface IPatientLegacyModelFactory
    {
        IPatientLegacyModel GetModel(PatientCompactDto dto);
    }
}
