/*
 * Editable view of one patient in which each field sits in an IChangeTrackerContainer, so changes
 * can be tracked per field.
 */
using VelnoLin.Tools.Data;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public interface IPatientEditModel
    {
        /* --- Service methods --------------------------------------------------------------------------------- */
        bool IsModelChanged { get; }

        /* --- Model interface --------------------------------------------------------------------------------- */
        int? Key { get; }

        /// <summary>
        /// Unlike Key, the Guid is not nullable.
        /// </summary>
        System.Guid Guid { get; }

        IChangeTrackerContainer<string> FirstName { get; }

        IChangeTrackerContainer<string> LastName { get; }

        IChangeTrackerContainer<string> CardId { get; }

        /// <summary>
        /// Birth date may be absent, while EntryDate below always holds a value.
        /// </summary>
        IChangeTrackerContainer<System.DateTime?> BirthDate { get; }

        /// <summary>
        /// The doctor is held as an edit model rather than a user id.
        /// </summary>
        IChangeTrackerContainer<UserManagement.Contracts.IUserEditModel> AttendingDoctor { get; }

        IChangeTrackerContainer<System.IO.MemoryStream> PatientImage { get; }

        IChangeTrackerContainer<bool> IsCardIdExternal { get; }

        IChangeTrackerContainer<string> BirthPlace { get; }

        IChangeTrackerContainer<string> InsuranceNumber { get; }

        IChangeTrackerContainer<System.DateTime> EntryDate { get; }

        IChangeTrackerContainer<VelnoLin.Tools.Sex> Gender { get; }

        IChangeTrackerContainer<System.DateTime?> LatestMediaDate { get; }
    }
}
