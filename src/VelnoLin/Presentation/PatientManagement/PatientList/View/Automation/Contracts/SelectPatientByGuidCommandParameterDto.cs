/*
 * Parameters for selecting a patient by Guid; unlike the entry contract, this Guid is not
 * nullable.
 */
using System;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;

internal class SelectPatientByGuidCommandParameterDto
{
    public Guid Guid { get; set; }
    public bool ScrollToSelection { get; set; }
}
