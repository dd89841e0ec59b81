/*
 * Converts patient and user records between the data-layer DTOs and the V5 app-service types, in
 * both directions. Read mappings build fresh OrderPatientInfo or PatientInfo objects, and call the
 * UserDto mapping for the attending doctor, which in turn maps each role through a fixed key
 * table. Write mappings either create a new PatientDto or overwrite fields on one the caller
 * already loaded. Sex is converted between the two enums by member name. Read-only status is
 * derived from IsCardIdExternal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using Evvovik.Api.AppServices.V5.Types.Order;
using Evvovik.Api.AppServices.V5.Types.Patient;
using Evvovik.Api.AppServices.V5.Types.UsersAndRoles;
using Sex = Evvovik.Api.AppServices.V5.Types.Patient.Sex;

namespace Evvovik.Api.AppServices.V5.Patients
{
    static class Extensions
    {
        /// <summary>
        /// Builds the order view of a patient, adding pregnancy fields from the snapshot to the
        /// usual patient fields; patientSnapshot must be non-null. Sex is matched by name, so
        /// Enum.Parse throws if the data-layer value has no member of the same name in the target
        /// enum. A null attendingDoctor gives a null AttendingDoctor.
        /// </summary>
        public static OrderPatientInfo ToAppServiceDto(this PatientDto patientDto, UserDto attendingDoctor, PatientSnapshot patientSnapshot, string mediaListUrl)
            => new OrderPatientInfo
            {
                Id = patientDto.Guid,
                FirstName = patientDto.FirstName,
                LastName = patientDto.LastName,
                Sex = (Sex) Enum.Parse(typeof (Sex), patientDto.Sex.ToString()),
                BirthDate = patientDto.BirthDate,
                EntryDate = patientDto.EntryDate,
                InsuranceNumber = patientDto.InsuranceNumber,
                CardId = patientDto.CardId,
                IsReadOnly = patientDto.IsReadOnly(),
                LastMediaDate = patientDto.LatestMediaDate,
                Birthplace = patientDto.Birthplace,
                AttendingDoctor = attendingDoctor.ToAppServiceDto(),
                MediaListUrl = mediaListUrl,
                IsPatientPregnant = patientSnapshot.IsPatientPregnant,
                WeekOfPregnancy = patientSnapshot.WeekOfPregnancy
            };
        
        /// <summary>
        /// Same mapping as the order variant but without the snapshot, so no pregnancy fields are
        /// set.
        /// </summary>
        public static PatientInfo ToAppServiceDto(this PatientDto patientDto, UserDto attendingDoctor, string mediaListUrl)
            => new PatientInfo
            {
                Id = patientDto.Guid,
                FirstName = patientDto.FirstName,
                LastName = patientDto.LastName,
                Sex = (Sex)Enum.Parse(typeof (Sex), patientDto.Sex.ToString()),
                BirthDate = patientDto.BirthDate,
                EntryDate = patientDto.EntryDate,
                InsuranceNumber = patientDto.InsuranceNumber,
                CardId = patientDto.CardId,
                IsReadOnly = patientDto.IsReadOnly(),
                LastMediaDate = patientDto.LatestMediaDate,
                Birthplace = patientDto.Birthplace,
                AttendingDoctor = attendingDoctor.ToAppServiceDto(),
                MediaListUrl = mediaListUrl
            };

        /// <summary>
        /// Each call gets a new Guid, so mapping the same input twice yields two distinct patients.
        /// A missing EntryDate becomes local DateTime.Now. The card id is always marked internal,
        /// so the result is not read-only.
        /// </summary>
        public static PatientDto ToDataServiceDto(this PatientInfoCreate patientInfo, int? attendingDoctorKey)
            => new PatientDto
            {
                Guid = Guid.NewGuid(),
                FirstName = patientInfo.FirstName, 
                LastName = patientInfo.LastName,
                Sex = patientInfo.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>(),
                BirthDate = patientInfo.BirthDate,
                EntryDate = patientInfo.EntryDate ?? DateTime.Now,
                InsuranceNumber = patientInfo.InsuranceNumber,
                CardId = patientInfo.CardId,
                IsCardIdExternal = false,
                Birthplace = patientInfo.Birthplace,
                AttendingDoctorId = attendingDoctorKey
            };

        /// <summary>
        /// Mutates and returns the passed updateDto instead of copying it, so the caller's instance
        /// changes. Guid and EntryDate keep their stored values.
        /// </summary>
        public static PatientDto ToDataServiceDto(this PatientInfoUpdate patientInfo, PatientDto updateDto, int? attendingDoctorKey)
        {
            updateDto.CardId = patientInfo.CardId;
            // Resetting this to false makes IsReadOnly return false for every patient updated
            // through here.
            updateDto.IsCardIdExternal = false;
            updateDto.FirstName = patientInfo.FirstName;
            updateDto.LastName = patientInfo.LastName;
            updateDto.Sex = patientInfo.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>();
            updateDto.BirthDate = patientInfo.BirthDate;
            updateDto.InsuranceNumber = patientInfo.InsuranceNumber;
            updateDto.Birthplace = patientInfo.Birthplace;
            updateDto.AttendingDoctorId = attendingDoctorKey;
            return updateDto;
        }

        /// <summary>
        /// Null input gives null, which lets the patient mappings pass a missing attending doctor
        /// straight through.
        /// </summary>
        public static UserInfo ToAppServiceDto(this UserDto userDto)
        {
            if (userDto == null)
            {
                return null;
            }

            var userInfo = new UserInfo
            {
                FirstName = userDto.FirstName,
                LastName = userDto.LastName,
                Guid = userDto.Guid
            };

            // When Roles is null or empty, userInfo.Roles is left unset rather than set to an
            // empty array.
            if (userDto.Roles != null && userDto.Roles.Any())
            {
                var roleCount = userDto.Roles.Count();
                var roleInfos = new List<RoleInfo>(roleCount);

                foreach (var roleDto in userDto.Roles)
                {
                    roleInfos.Add(ToAppServiceDto(roleDto));
                }

                userInfo.Roles = roleInfos.ToArray();
            }

            return userInfo;
        }

        /// <summary>
        /// Keys 1 to 4 map to the four roles; any other key, e.g. 7, also falls through to
        /// ComputerSystemInstance.
        /// </summary>
        private static RoleInfo ToAppServiceDto(RoleDto roleDto)
        {
            switch (roleDto.Key)
            {
                case 1:
                    return RoleInfo.User;
                case 2:
                    return RoleInfo.Administrator;
                case 3:
                    return RoleInfo.DataOwner;
                case 4:
                    return RoleInfo.ComputerSystemInstance;
                default:
                    return RoleInfo.ComputerSystemInstance;
            }
        }

        /// <summary>
        /// A patient whose card id comes from outside is read-only; nothing else affects the
        /// result.
        /// </summary>
        public static bool IsReadOnly(this PatientDto patientDto)
        {
            return patientDto.IsCardIdExternal;
        }
    }
}
