/*
 * Holds a patient as shown in an order: the same fields as PatientInfo plus a pregnancy flag and
 * week. WeekOfPregnancy is a plain int, so it reads zero when unset, and nothing here ties it to
 * IsPatientPregnant.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public class OrderPatientInfo
    {
        public Guid Id { get; set; }

        public string CardId { get; set; }

        public bool IsReadOnly { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Evvovik.Api.AppServices.V5.Types.Patient.Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public DateTime EntryDate { get; set; }

        public string InsuranceNumber { get; set; }

        public DateTime? LastMediaDate { get; set; }

        public string Birthplace { get; set; }

        public Evvovik.Api.AppServices.V5.Types.UsersAndRoles.UserInfo AttendingDoctor { get; set; }

        public string MediaListUrl { get; set; }

        public bool IsPatientPregnant { get; set; }

        public int WeekOfPregnancy { get; set; }
    }
}
