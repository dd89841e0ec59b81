
/*
 * Adds a typed parameter to a command; T fixes its shape.
 */
namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal class PatientListCommandDto<T> : PatientListCommandDto
{
    public T Parameter { get; set; }
}
