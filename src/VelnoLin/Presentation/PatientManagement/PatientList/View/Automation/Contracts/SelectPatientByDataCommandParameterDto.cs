
/*
 * Parameters for selecting a patient given as entry data, with a scroll flag.
 */
namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal class SelectPatientByDataCommandParameterDto
{
    public PatientEntryDto Patient { get; set; }
    public bool ScrollToSelection { get; set; }
}
