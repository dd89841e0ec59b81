/*
 * Holds a patient's editable fields, each in a change-tracking container that starts from a fixed
 * initial value, plus an untracked key and guid. Public container properties give callers the
 * concrete type. Explicit interface members hand the same instances out through IPatientEditModel,
 * so edits through either view land in one container. IsModelChanged scans the containers by
 * reflection and reports whether any of them reports a change.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Data;
using System;
using System.IO;
using System.Linq;

namespace VelnoLin.Business.PatientManagement
{
    public class PatientEditModel : IPatientEditModel
    {
        public int? Key { get; set; }

        private Guid guid;
        public Guid Guid 
        { 
            get => guid;
            set
            {
                guid = value;
            }
        }

        public ChangeTrackerContainer<string> FirstName { get; } = new ChangeTrackerContainer<string>(default);
        public ChangeTrackerContainer<string> LastName { get; } = new ChangeTrackerContainer<string>(default);
        public ChangeTrackerContainer<string> CardId { get; } = new ChangeTrackerContainer<string>(default);
        public ChangeTrackerContainer<DateTime?> BirthDate { get; } = new ChangeTrackerContainer<DateTime?>(default);
        public ChangeTrackerContainer<IUserEditModel> AttendingDoctor { get; } = new ChangeTrackerContainer<IUserEditModel>(default);
        public ChangeTrackerContainer<MemoryStream> PatientImage { get; } = new ChangeTrackerContainer<MemoryStream>(default);
        public ChangeTrackerContainer<bool> IsCardIdExternal { get; } = new ChangeTrackerContainer<bool>(default);
        public ChangeTrackerContainer<string> BirthPlace { get; } = new ChangeTrackerContainer<string>(default);
        public ChangeTrackerContainer<string> InsuranceNumber { get; } = new ChangeTrackerContainer<string>(default);
        /// <summary>
        /// Unlike the other containers, which start from their type's default, EntryDate starts
        /// from the local clock reading taken when this model is built.
        /// </summary>
        public ChangeTrackerContainer<DateTime> EntryDate { get; } = new ChangeTrackerContainer<DateTime>(DateTime.Now);
        public ChangeTrackerContainer<Sex> Gender { get; } = new ChangeTrackerContainer<Sex>(default);
        public ChangeTrackerContainer<DateTime?> LatestMediaDate { get; } = new ChangeTrackerContainer<DateTime?>(default);

        /// <summary>
        /// Each explicit member returns the same instance as its public counterpart, so edits
        /// through IPatientEditModel show on the class and are seen by IsModelChanged.
        /// </summary>
        IChangeTrackerContainer<string> IPatientEditModel.FirstName => FirstName;
        IChangeTrackerContainer<string> IPatientEditModel.LastName => LastName;
        IChangeTrackerContainer<string> IPatientEditModel.CardId => CardId;
        IChangeTrackerContainer<DateTime?> IPatientEditModel.BirthDate => BirthDate;
        IChangeTrackerContainer<IUserEditModel> IPatientEditModel.AttendingDoctor => AttendingDoctor;
        IChangeTrackerContainer<MemoryStream> IPatientEditModel.PatientImage => PatientImage;
        IChangeTrackerContainer<bool> IPatientEditModel.IsCardIdExternal => IsCardIdExternal;
        IChangeTrackerContainer<string> IPatientEditModel.BirthPlace => BirthPlace;
        IChangeTrackerContainer<string> IPatientEditModel.InsuranceNumber => InsuranceNumber;
        IChangeTrackerContainer<DateTime> IPatientEditModel.EntryDate => EntryDate;
        IChangeTrackerContainer<Sex> IPatientEditModel.Gender => Gender;
        IChangeTrackerContainer<DateTime?> IPatientEditModel.LatestMediaDate => LatestMediaDate;

        /// <summary>
        /// GetProperties returns only public properties, so the explicit interface members are
        /// never read here. Each public property whose type implements IChangeTrackerContainer is
        /// checked once. Key and Guid are not containers, so changing them never counts.
        /// </summary>
        public bool IsModelChanged => GetType()
            .GetProperties()
            .Where(prop => typeof(IChangeTrackerContainer).IsAssignableFrom(prop.PropertyType))
            .Select(prop => (IChangeTrackerContainer)prop.GetValue(this))
            .Any(changeTracker => changeTracker.IsChanged);
    }
}
