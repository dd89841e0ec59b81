/*
 * Holds eight boolean settings, five Show flags for patient fields and three UseOn flags for
 * views; each starts false, so a fresh instance enables nothing.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.Configuration
{
    public class HipaaConfigData
    {
        public bool ShowCardId { get; set; } = false;
        public bool ShowLastName { get; set; } = false;
        public bool ShowFirstName { get; set; } = false;
        public bool ShowBirthdate { get; set; } = false;
        public bool ShowPatientImage { get; set; } = false;
        public bool UseOnPatientDetails { get; set; } = false;
        public bool UseOnPatientTables { get; set; } = false;
        public bool UseOnPatientDisplay { get; set; } = false;
    }
}
