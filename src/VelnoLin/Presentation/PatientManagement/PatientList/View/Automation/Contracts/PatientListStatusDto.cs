
/*
 * A snapshot of the patient list: busy flag, active text and dentist constraints, sort column and
 * direction, selected patient, viewport offset and size, total count, and available dentists.
 */
namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal sealed class PatientListStatusDto
{
    public bool IsBusy { get; set; }
    public string TextConstraint { get; set; }
    public DentistDto DentistConstraint { get; set; }
    public string SortColumn { get; set; }
    /// <summary>
    /// Uses the standard ascending/descending enum from System.ComponentModel.
    /// </summary>
    public System.ComponentModel.ListSortDirection SortDirection { get; set; }
    public PatientEntryDto SelectedPatient { get; set; }
    public int ViewportOffset { get; set; }
    public int ViewportSize { get; set; }
    public int PatientCount { get; set; }
    public DentistDto[] AvailableDentists { get; set; }
}
