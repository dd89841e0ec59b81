
/*
 * Parameters for selecting a patient by list position, plus a scroll flag.
 */
namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal class SelectPatientByIndexCommandParameterDto
{
    public int Index { get; set; }
    public bool ScrollToSelection { get; set; }
}
