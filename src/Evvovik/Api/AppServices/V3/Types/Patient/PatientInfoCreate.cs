using System;

namespace Evvovik.Api.AppServices.V3.Types.Patient
{
    /// <summary>
    /// A new patient as a client sends it; the server gives the Id.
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
    }
}
