/*
 * Describes patients as returned by the API, a paged list of them, the attending doctor's name,
 * and the enums for sex and for search sorting and matching.
 */
namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    public class PatientInfo
    {
        public System.Guid Id { get; set; }
        public string    CardId { get; set; }
        public bool      IsReadOnly { get; set; }
        public string    FirstName { get; set; }
        public string    LastName { get; set; }
        public Sex       Sex { get; set; }
        public System.DateTime? BirthDate { get; set; }
        public System.DateTime EntryDate { get; set; }
        public string InsuranceNumber { get; set; }
        public System.DateTime? LastMediaDate { get; set; }
        public string Birthplace { get; set; }
        public UserInfo AttendingDoctor { get; set; }
        public string MediaListUrl { get; set; }
    }

    public class PatientList
    {
        /// <summary>
        /// A count separate from Patients.Length; nothing here ties the two together.
        /// </summary>
        public int OverallCount { get; set; }
        public PatientInfo[] Patients { get; set; }
    }

    public class UserInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    /// <summary>
    /// Unknown is the zero member, so a PatientInfo or OrderPatientSnapshot with Sex unset reads as
    /// Unknown.
    /// </summary>
    public enum Sex { Unknown, Male, Female }

    public enum SearchOrder { asc, desc }

    public enum SearchMode { lax, strict }
}
