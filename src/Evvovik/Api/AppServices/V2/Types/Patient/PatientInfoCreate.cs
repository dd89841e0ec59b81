using System;

namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    /// <summary>
    /// A new patient as a client sends it; the server gives the Id. A missing entry date becomes
    /// the time of saving; an attending doctor who is not known yet is created.
    /// </summary>
    public class PatientInfoCreate
    {
        public string CardId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public DateTime? EntryDate { get; set; }

        public string InsuranceNumber { get; set; }

        public string Birthplace { get; set; }

        public UserInfo AttendingDoctor { get; set; }
    }
}
