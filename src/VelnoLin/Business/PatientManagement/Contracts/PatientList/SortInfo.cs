/*
 * Immutable pair of a column name and a ListSortDirection; the column string is stored as given.
 */
using System.ComponentModel;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public sealed class SortInfo
    {
        public string Column { get; }

        public ListSortDirection Direction { get; }

        public SortInfo(string column, ListSortDirection direction)
        {
            Column = column;
            Direction = direction;
        }
    }
}
