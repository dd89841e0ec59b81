/*
 * Copies a patient DTO's names, birth date and both card ids into a PatientInfo.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Patient;

namespace Evvovik.Galdedor.SlidaCore.Extensions
{
    public static class PatientDtoExtensions
    {
        public static PatientInfo ToPatientInfo(this PatientDto dto)
        {
            return new PatientInfo(dto.FirstName, dto.LastName, dto.BirthDate, dto.ExternalPatientId, dto.InternalCardId);
        }
    }
}
