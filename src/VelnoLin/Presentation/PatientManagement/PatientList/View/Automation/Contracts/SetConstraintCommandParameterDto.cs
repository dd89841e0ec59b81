
/*
 * Parameters that set the text and dentist constraints together in one command.
 */
namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal class SetConstraintCommandParameterDto
{
    public string Text { get; set; }
    public DentistDto Dentist { get; set; }
}
