/*
 * Pairs a patient array with an overall count that may differ from the array's length.
 */
namespace Evvovik.Api.AppServices.V5.Types.Patient
{
    public class PatientList
    {
        public int OverallCount { get; set; }

        public PatientInfo[] Patients { get; set; }
    }
}
