using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// Extension methods that make tranforming one model into another easier
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// CardId is the stored card id, whether it came from an external system or not. Sex is mapped by enum name, so Enum.Parse throws if the stored value
        /// has no member of the same name.
        /// </summary>
        public static PatientInfo ToAppServiceDto(this PatientDto that, IList<UserDto> users, string mediaListUrl)
        {
            return new PatientInfo
            {
                Id = that.Guid,
                FirstName = that.FirstName,
                LastName = that.LastName,
                Sex = (Sex)System.Enum.Parse(typeof(Sex), that.Sex.ToString()),
                BirthDate = that.BirthDate,
                EntryDate = that.EntryDate,
                InsuranceNumber = that.InsuranceNumber,
                CardId = that.CardId,
                IsReadOnly = IsReadOnly(that),
                LastMediaDate =  that.LatestMediaDate,
                Birthplace = that.Birthplace,
                AttendingDoctor = users.FromKey(that.AttendingDoctorId),
                MediaListUrl = mediaListUrl
            };
        }

        /// <summary>
        /// Only fields the app can set are copied. The new record gets a new Guid and its card id is not
        /// external, so it is never read-only when it comes back.
        /// </summary>
        public static PatientDto ToDataServiceDto(this PatientInfoCreate that, int? attendingDoctorKey)
        {
            return new PatientDto
            {
                Guid = System.Guid.NewGuid(),
                FirstName = that.FirstName,
                LastName = that.LastName,
                Sex = that.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>(),
                BirthDate = that.BirthDate,
                EntryDate = that.EntryDate,
                InsuranceNumber = that.InsuranceNumber,
                CardId = that.CardId,
                Birthplace = that.Birthplace,
                AttendingDoctorId = attendingDoctorKey
            };
        }

        /// <summary>
        /// Changes the passed record in place and returns that same instance. EntryDate, Guid and
        /// whether the card id is external are left as they were.
        /// </summary>
        public static PatientDto ToDataServiceDto(this PatientInfoUpdate that, PatientDto updatDto, int? attendingDoctorKey)
        {            
            updatDto.CardId = that.CardId;
            updatDto.FirstName = that.FirstName;
            updatDto.LastName = that.LastName;
            updatDto.Sex = that.Sex.ToString().ToEnum<VelnoLin.Tools.Sex>();
            updatDto.BirthDate = that.BirthDate;
            updatDto.InsuranceNumber = that.InsuranceNumber;
            updatDto.Birthplace = that.Birthplace;
            updatDto.AttendingDoctorId = attendingDoctorKey;       
                        
             return updatDto;
        }

        /// <summary>
        /// Returns null when the key is null or no user has it, so a missing attending doctor never
        /// throws. If several users share a key, the first one wins.
        /// </summary>
        public static UserInfo FromKey(this IEnumerable<UserDto> that, int? key)
        {
            if (!key.HasValue)
                return null;

            var user = that.FirstOrDefault(it => it.Key == key);

            if (user == null)
                return null;

            return new UserInfo
            {
                FirstName = user.FirstName,
                LastName = user.LastName
            };
        }

        /// <summary>
        /// A patient counts as read-only exactly when its card id comes from an external system.
        /// </summary>
        public static bool IsReadOnly(this PatientDto patientDto)
        {
            return patientDto.IsCardIdExternal;
        }
    }
}
