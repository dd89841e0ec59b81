/*
 * Holds a column name and a ListSortDirection as a settable parameter for a sort command.
 */
using System.ComponentModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts
{
    internal class SetSortCommandParameterDto
    {
        public string Column { get; set; }

        public ListSortDirection Direction { get; set; }
    }
}
