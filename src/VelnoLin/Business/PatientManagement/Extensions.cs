using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Patient;
using System;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Predicates and copy helpers for patient data. Empty and valid are not opposites: a record
    /// can be neither empty nor valid.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Checks if the patient info is empty (no user data)
        /// </summary>
        /// <returns>Returns true, if patient info doesn't contain user data</returns>
        public static bool IsEmpty(this PatientInfo patientInfo)
            => string.IsNullOrEmpty(patientInfo.CardId) && string.IsNullOrWhiteSpace(patientInfo.FirstName)
               && string.IsNullOrWhiteSpace(patientInfo.LastName) && !patientInfo.BirthDate.HasValue;

        /// <summary>
        /// Checks if the patient imort info is empty (no user data)
        /// </summary>
        /// <returns>Returns true, if patient import info doesn't contain user data</returns>
        public static bool IsEmpty(this Contracts.PatientImportInfo patientImportInfo)
            => !patientImportInfo.BirthDate.HasValue && string.IsNullOrWhiteSpace(patientImportInfo.LastName) &&
               string.IsNullOrWhiteSpace(patientImportInfo.FirstName);

        /// <summary>
        /// Checks, if the patient info is valid (first and last name exist, as well as birth date or card id)
        /// </summary>
        /// <returns>Returns true, if patient info contains first and last name and either birth date or card id</returns>
        public static bool IsValid(this PatientInfo patientInfo)
            => !string.IsNullOrWhiteSpace(patientInfo.FirstName) &&
               !string.IsNullOrWhiteSpace(patientInfo.LastName) &&
               (patientInfo.BirthDate.HasValue || !string.IsNullOrEmpty(patientInfo.CardId));

        /// <summary>
        /// Checks, if the import info is valid (first name and birth date exist)
        /// </summary>
        /// <returns>Returns true, if import info contains first name and birth date</returns>
        public static bool IsValid(this Contracts.PatientImportInfo patientImportInfo)
            => !string.IsNullOrWhiteSpace(patientImportInfo.FirstName)
               && !string.IsNullOrWhiteSpace(patientImportInfo.LastName)
               && patientImportInfo.BirthDate.HasValue;

        /// <summary>
        /// Sets a patient's values over its stored record through an edit model of that record and stores it.
        /// </summary>
        public static void SaveOverStoredRecord(this Contracts.IPatientManager patientManager, IUserManager userManager, Contracts.IPatientModel patient)
            => patientManager.CreateOrUpdate(patientManager.GetEditModelOverStoredRecord(userManager, patient));

        /// <summary>
        /// An edit model of a patient's stored record that holds the patient's values.
        /// </summary>
        public static Contracts.IPatientEditModel GetEditModelOverStoredRecord(this Contracts.IPatientManager patientManager, IUserManager userManager, Contracts.IPatientModel patient)
        {
            var editModel = patientManager.GetEditModel(patientManager.TryGetPatient(patient.Guid, true));
            editModel.FirstName.Set(patient.FirstName);
            editModel.LastName.Set(patient.LastName);
            editModel.BirthDate.Set(patient.BirthDate);
            editModel.BirthPlace.Set(patient.Birthplace);
            editModel.Gender.Set(patient.Sex);
            editModel.EntryDate.Set(patient.EntryDate);
            editModel.InsuranceNumber.Set(patient.InsuranceNumber);
            editModel.CardId.Set(patient.CardId);
            editModel.IsCardIdExternal.Set(patient.IsCardIdExternal);
            // The patient manager stores the doctor that the edit model names (it takes no empty one).
            if (patient.AttendingDoctorModel != null)
                editModel.AttendingDoctor.Set(userManager.GetEditModel(patient.AttendingDoctorModel));
            if (patient.PatientImage != null)
                editModel.PatientImage.Set(patient.PatientImage);
            return editModel;
        }

        /// <summary>
        /// Converts patient to patient compact
        /// </summary>
        /// <returns>Returns patient compact</returns>
        public static PatientCompactDto ToCompactDto(this Contracts.IPatientModel patientModel)
            => Clone(((Internal.IDtoAccess<PatientCompactDto>)patientModel).Dto);

        /// <summary>
        /// Converts patient dto to patient compact dto
        /// </summary>
        /// <returns>Returns patient compact</returns>
        public static PatientCompactDto ToCompactDto(this PatientDto dto)
            => new PatientCompactDto
            {
                Key = dto.Key,
                Guid = dto.Guid,
                IsDeleted = dto.IsDeleted,
                DeletionDate = dto.DeletionDate,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                CardId = dto.CardId,
                Gender = dto.Sex,
                InsuranceNumber = dto.InsuranceNumber,
                AttendingDoctorId = dto.AttendingDoctorId,
                BirthDate = dto.BirthDate,
                BirthPlace = dto.Birthplace,
                EntryDate = dto.EntryDate,
                IsCardIdExternal = dto.IsCardIdExternal,
                LatestMediaDate = dto.LatestMediaDate,
                EntityModified = dto.EntityModified,
                PatientModified = dto.PatientModified
            };

        /// <summary>
        /// Clones a patient compact dto
        /// </summary>
        /// <returns>Returns patient compact</returns>
        public static PatientCompactDto Clone(this PatientCompactDto dto)
            => new PatientCompactDto
            {
                Key = dto.Key,
                Guid = dto.Guid,
                IsDeleted = dto.IsDeleted,
                DeletionDate = dto.DeletionDate,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                CardId = dto.CardId,
                Gender = dto.Gender,
                InsuranceNumber = dto.InsuranceNumber,
                AttendingDoctorId = dto.AttendingDoctorId,
                BirthDate = dto.BirthDate,
                BirthPlace = dto.BirthPlace,
                EntryDate = dto.EntryDate,
                IsCardIdExternal = dto.IsCardIdExternal,
                LatestMediaDate = dto.LatestMediaDate,
                EntityModified = dto.EntityModified,
                PatientModified = dto.PatientModified
            };

        /// <summary>
        /// Clones a patient dto
        /// </summary>
        /// <returns>Returns patient dto</returns>
        public static PatientDto Clone(this PatientDto dto)
            => new PatientDto
            {
                Key = dto.Key,
                Guid = dto.Guid,
                IsDeleted = dto.IsDeleted,
                DeletionDate = dto.DeletionDate,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                CardId = dto.CardId,
                Sex = dto.Sex,
                InsuranceNumber = dto.InsuranceNumber,
                AttendingDoctorId = dto.AttendingDoctorId,
                BirthDate = dto.BirthDate,
                Birthplace = dto.Birthplace,
                EntryDate = dto.EntryDate,
                IsCardIdExternal = dto.IsCardIdExternal,
                LatestMediaDate = dto.LatestMediaDate,
                EntityModified = dto.EntityModified,
                PatientModified = dto.PatientModified
            };
    }
}
