/*
 * Carries a dentist's identifier, which may be null, and full name.
 */
using System;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal sealed class DentistDto
{
    public System.Nullable<Guid> Guid { get; set; }
    public string FullName { get; set; }
}
