/*
 * Filter that adds separate first and last name to the shared search text, doctor and deleted
 * criteria; neither name is checked for null.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public sealed class FullNameFilterInfo : FilterInfo
    {
        public string FirstName { get; }

        public string LastName { get; }

        public FullNameFilterInfo(string firstName, string lastName, string searchText, DoctorFilterConstraint attendingDoctor, bool? deletedFlag)
            : base(searchText, attendingDoctor, deletedFlag)
        {
            FirstName = firstName;
            LastName = lastName;
        }
    }
}
