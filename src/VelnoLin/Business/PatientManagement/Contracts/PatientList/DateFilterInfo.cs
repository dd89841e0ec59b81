/*
 * Filter that adds a single date to the shared search text, doctor and deleted criteria.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public sealed class DateFilterInfo : FilterInfo
    {
        public DateTime Date { get; }

        public DateFilterInfo(DateTime date, string searchText, DoctorFilterConstraint attendingDoctor, bool? deletedFlag)
            : base(searchText, attendingDoctor, deletedFlag)
        {
            Date = date;
        }
    }
}
