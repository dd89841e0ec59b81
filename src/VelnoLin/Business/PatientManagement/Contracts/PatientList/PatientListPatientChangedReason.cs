/*
 * Why a single patient entry in the list changed.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public enum PatientListPatientChangedReason
    {
        Modified,
        Added,
        Removed,
        NoReason,
    }
}
