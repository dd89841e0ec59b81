
/*
 * A base command carrying only its identifier; parameters come from the generic subclass.
 */
namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal class PatientListCommandDto
{
    public PatientListCommandId Command { get; set; }
}
