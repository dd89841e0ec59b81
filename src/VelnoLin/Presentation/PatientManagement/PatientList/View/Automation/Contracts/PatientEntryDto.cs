/*
 * Holds one patient record as settable properties; each value-type field is nullable, so an unset
 * one reads null instead of a default.
 */
using System;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal sealed class PatientEntryDto
{
    public System.Nullable<Guid> Guid { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CardId { get; set; }
    public System.Nullable<DateTime> BirthDate { get; set; }
    public System.Nullable<DateTime> LatestMediaDate { get; set; }
    public System.Nullable<bool> IsDeleted { get; set; }
    public System.Nullable<bool> IsCardIdExternal { get; set; }
    /// <summary>
    /// The same dentist shape the status and constraint contracts use.
    /// </summary>
    public DentistDto Dentist { get; set; }
}
