using System;
using Evvovik.Api.AppServices.V5.Types.UsersAndRoles;

namespace Evvovik.Api.AppServices.V5.Types.Patient
{
    /// <summary>
    /// The new state of a stored patient, found by its Id; the entry date stays as stored.
    /// </summary>
    public class PatientInfoUpdate
    {
        public Guid Id { get; set; }

        public string CardId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public string InsuranceNumber { get; set; }

        public string Birthplace { get; set; }

        public UserInfo AttendingDoctor { get; set; }
    }
}
