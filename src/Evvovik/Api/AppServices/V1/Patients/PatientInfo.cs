using System;
using VelnoLin.Data.Dto;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// This class contains relevant information for a patient 
    /// </summary>
    public class PatientInfo
    {
        /// <summary>
        /// The unique id of this object
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The id of the patient card.
        /// External Patient Cards have precedence over internal card ids if they are available.
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// True while the card is read-only. Cards are always read-only if they were created by external data sources
        /// </summary>
        public bool IsReadOnly { get; set; }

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
        /// The admission / entry date
        /// </summary>
        public DateTime EntryDate { get; set; }

        /// <summary>
        /// Insurance number of the patient
        /// </summary>
        public string InsuranceNumber { get; set; }

        
        /// <summary>
        /// Date of the last media item or null if no media is currently available
        /// </summary>
        public DateTime? LastMediaDate { get; set; }
        
        /// <summary>
        /// Birthplace of the patient
        /// </summary>
        public string Birthplace { get; set; }
        
        /// <summary>
        /// Attending doctor of the patient
        /// </summary>
        public UserInfo AttendingDoctor { get; set; }

        /// <summary>
        /// The url to this patients medias 
        /// </summary>
        public string MediaListUrl { get; set; }
    }
}
