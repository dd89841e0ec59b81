using System;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// This class contains relevant information required updated a patient
    /// </summary>
    public class PatientInfoUpdate
    {
        /// <summary>
        /// Picks the stored patient to update. Unlike creation there is no EntryDate, so an update
        /// cannot change the admission date.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The id of the patient card.
        /// External Patient Cards have precedence over internal card ids if they are available.
        /// </summary>
        public string CardId { get; set; }
        
        /// <summary>
        /// First name of the patient
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name of the patient
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Either <see cref="Sex.Male"/> or <see cref="Sex.Female"/>
        /// </summary>
        public Sex Sex { get; set; }

        /// <summary>
        /// Birth date of the patient
        /// </summary>
        public DateTime? BirthDate { get; set; }
        
        /// <summary>
        /// Insurance number of the patient
        /// </summary>
        public string InsuranceNumber { get; set; }
        
        /// <summary>
        /// Birthplace of the patient
        /// </summary>
        public string Birthplace { get; set; }
        
        /// <summary>
        /// Attending doctor of the patient
        /// </summary>
        public UserInfo AttendingDoctor { get; set; }
    }
}
