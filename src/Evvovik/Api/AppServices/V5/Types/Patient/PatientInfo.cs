/*
 * Describes one patient: id, card id, read-only flag, names, sex, birth date, entry date,
 * insurance number, last media date, birthplace, attending doctor and a media list URL. Nullable
 * dates may be unknown, while EntryDate always holds a value and reads DateTime.MinValue when
 * unset.
 */
using System;
using Evvovik.Api.AppServices.V5.Types.UsersAndRoles;

namespace Evvovik.Api.AppServices.V5.Types.Patient
{
    public class PatientInfo
    {
        public Guid Id { get; set; }

        public string CardId { get; set; }

        public bool IsReadOnly { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public DateTime EntryDate { get; set; }

        public string InsuranceNumber { get; set; }

        public DateTime? LastMediaDate { get; set; }

        public string Birthplace { get; set; }

        public UserInfo AttendingDoctor { get; set; }

        public string MediaListUrl { get; set; }
    }
}
