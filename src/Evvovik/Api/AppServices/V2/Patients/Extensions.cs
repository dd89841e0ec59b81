namespace Evvovik.Api.AppServices.V2.Patients
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Data.Dto;
    using VelnoLin.Tools;
    using Evvovik.Api.AppServices.V2.Types.Patient;

    /// <summary>
    ///     Beinhaltet die statischen Erweiterungen der App-Service-Patienten-DTOs.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        ///     Wandelt den Data-Patienten-DTO in einen App-Service-Patienten-Info-DTO um.
        /// </summary>
        /// <param name="that">Die Data-Patienten-DTO-Instanz.</param>
        /// <param name="users">Die Benutzer des SiDeXis-System.</param>
        /// <param name="mediaListUrl">Medien-Listen-URL</param>
        /// <returns>
        ///     Der umgewandeltet &quot;Data&quot;-Patienten-DTO in einen &quot;App-Service&quot;-Patienten-Info-DTO mit den entsprechenden
        ///     Werten.
        /// </returns>
        public static PatientInfo ToAppServiceDto(this PatientDto that, IList<UserDto> users, string mediaListUrl)
        {
            // Sex is mapped by enum member name, so both Sex enums must keep matching member
            // names; a name missing on the target side makes Enum.Parse throw ArgumentException.
            return new PatientInfo
                   {
                       Id = that.Guid,
                       FirstName = that.FirstName,
                       LastName = that.LastName,
                       Sex = (Types.Patient.Sex)Enum.Parse(typeof(Types.Patient.Sex), that.Sex.ToString()),
                       BirthDate = that.BirthDate,
                       EntryDate = that.EntryDate,
                       InsuranceNumber = that.InsuranceNumber,
                       CardId = that.CardId,
                       IsReadOnly = that.IsReadOnly(),
                       LastMediaDate = that.LatestMediaDate,
                       Birthplace = that.Birthplace,
                       AttendingDoctor = users.FromKey(that.AttendingDoctorId),
                       MediaListUrl = mediaListUrl
                   };
        }

        /// <summary>
        ///     Wandelt den Data-Erfassung-DTO in einen App-Service-Erfassung-Erstell-DTO um.
        /// </summary>
        /// <param name="that">Die Data-Erfassung-DTO-Instanz.</param>
        /// <param name="attendingDoctorKey">Attending-Arzt-Schlüssel</param>
        /// <returns>
        ///     Der umgewandeltet &quot;Data&quot;-Erfassung-DTO in einen &quot;App-Service&quot;-Erfassung-Erstell-DTO mit den
        ///     entsprechenden Werten.
        /// </returns>
        public static PatientDto ToDataServiceDto(this PatientInfoCreate that, int? attendingDoctorKey)
        {
            // Converts a create request into a new data DTO with a new Guid, the card id is not
            // external, and a missing entry date defaults to the local server time.
            return new PatientDto
                   {
                       Guid = Guid.NewGuid(),
                       FirstName = that.FirstName,
                       LastName = that.LastName,
                       Sex = that.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>(),
                       BirthDate = that.BirthDate,
                       EntryDate = that.EntryDate ?? DateTime.Now,
                       InsuranceNumber = that.InsuranceNumber,
                       CardId = that.CardId,
                       Birthplace = that.Birthplace,
                       AttendingDoctorId = attendingDoctorKey
                   };
        }

        /// <summary>
        ///     Wandelt den Data-Erfassung-DTO in einen App-Service-Erfassung-Update-DTO um.
        /// </summary>
        /// <param name="that">Die Data-Erfassung-DTO-Instanz.</param>
        /// <param name="updatDto">Der zu aktualisierende DTO</param>
        /// <param name="attendingDoctorKey">Attending-Arzt-Schlüssel</param>
        /// <returns>
        ///     Der umgewandeltet &quot;Data&quot;-Erfassung-DTO in einen &quot;App-Service&quot;-Erfassung-Update-DTO mit den
        ///     entsprechenden Werten.
        /// </returns>
        public static PatientDto ToDataServiceDto(this PatientInfoUpdate that, PatientDto updatDto, int? attendingDoctorKey)
        {
            // Overwrites the fields of the passed DTO in place and returns that same instance;
            // fields not listed here, such as EntryDate and IsCardIdExternal, keep their stored
            // values.
            updatDto.CardId = that.CardId;
            updatDto.FirstName = that.FirstName;
            updatDto.LastName = that.LastName;
            updatDto.Sex = that.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>();
            updatDto.BirthDate = that.BirthDate;
            updatDto.InsuranceNumber = that.InsuranceNumber;
            updatDto.Birthplace = that.Birthplace;
            // The doctor is always overwritten, so a null key clears an existing attending doctor.
            updatDto.AttendingDoctorId = attendingDoctorKey;
            return updatDto;
        }

        /// <summary>
        ///     Wandelt den Schlüssel in einen Benutzer-Info-DTO um.
        /// </summary>
        /// <param name="that">Die Benutzer-Info-DTO-Instanz.</param>
        /// <param name="key">Der Schlüssel des Benutzers nachdem gefiltert wird.</param>
        /// <returns>Der umgewandelte Benutzer-Info-DTO mit entsprechenden Werten.</returns>
        private static UserInfo FromKey(this IEnumerable<UserDto> that, int? key)
        {
            // No doctor assigned: no lookup is done and no user info is produced.
            if (key == null)
            {
                return null;
            }

            // Matches on the first user with the key; duplicate keys in the list resolve to the
            // earliest entry.
            var user = that.FirstOrDefault(it => it.Key == key);

            if (user == null)
            {
                return null;
            }

            return new UserInfo
                   {
                       FirstName = user.FirstName,
                       LastName = user.LastName
                   };
        }

        /// <summary>
        ///     Prüfung auf Readonly
        /// </summary>
        /// <param name="patientDto">Der zu prüfende Patienten-DTO</param>
        /// <returns>Readonly-Flag</returns>
        public static bool IsReadOnly(this PatientDto patientDto)
        {
            // A patient is read-only exactly when its card id comes from an external system.
            return patientDto.IsCardIdExternal;
        }
    }
}
