/*
 * Contract that maps DTOs to virtual storage location strings: media for any DtoBase, patients
 * from either the full or the compact DTO.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IVirtualStorageLocationProvider
        {
                string GetMediaVirtualStorageLocation(DtoBase dto);

                string GetPatientVirtualStorageLocation(PatientDto patientDto);
                
                string GetPatientVirtualStorageLocation(PatientCompactDto patientDto);
        }
}
