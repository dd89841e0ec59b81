/*
 * Base filter with search text, optional doctor and a three-state deleted flag.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public class FilterInfo
    {
        public string SearchText { get; }

        public DoctorFilterConstraint AttendingDoctor { get; }

        public bool? DeletedFlag { get; }

        public FilterInfo(string searchText, DoctorFilterConstraint attendingDoctor, bool? deletedFlag)
        {
            // Null search text becomes empty, so SearchText is never null.
            SearchText = searchText ?? string.Empty;
            AttendingDoctor = attendingDoctor;
            DeletedFlag = deletedFlag;
        }
    }
}
