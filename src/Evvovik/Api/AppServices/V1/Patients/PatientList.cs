using VelnoLin.Data.Dto;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// Information for a paginated patient list
    /// </summary>
    public class PatientList
    {
        /// <summary>
        /// Amount of patients in this overall patient list.
        /// The PatientList may contain less patient records if 
        /// pagination is used
        /// </summary>
        public int OverallCount { get; set; }

        /// <summary>
        /// A list of patients. May be less elements than <see cref="OverallCount"/> if pagination is used
        /// </summary>
        public PatientInfo[] Patients { get; set; }
    }
}
