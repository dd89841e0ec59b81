/*
 * An in-memory patient record that implements IPatientModel by holding every value in its own
 * properties. The getters, Try and async methods only hand back fields already set, with no
 * loading from a store. The async variants wrap those current values in completed tasks. CardId
 * routes reads and writes to one of the two id fields, depending on IsCardIdExternal. Equality
 * rests on Guid alone.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.ImportModule.Resources;
using System.Runtime.CompilerServices;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Business.OrderManagement.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.PatientManagement
{
    public class PatientData : IPatientModel, INotifyPropertyChanged
    {
        /// <summary>
        /// These two fields hold the external and internal ids separately, so switching
        /// IsCardIdExternal changes which one CardId exposes without losing the other.
        /// </summary>
        private string _externalPatientId;
        private string _internalCardId;

        /// <summary>
        /// A new record starts marked as modified, with every busy and edit flag false. The private
        /// setters leave these flags under this class's control.
        /// </summary>
        public PatientData()
        {
            CanModify = false;
            IsCreating = false;
            IsSaving = false;
            IsLoading = false;
            IsModified = true;
        }

        /// <summary>
        /// Copies only the names, birth date and the two ids. Key, Guid, sex, dates and the other
        /// fields keep their defaults, and the copy counts as modified.
        /// </summary>
        internal static PatientData FromPatientModel(IPatientModel patientModel) =>
            new PatientData()
            {
                FirstName = patientModel.FirstName,
                LastName = patientModel.LastName,
                BirthDate = patientModel.BirthDate,
                ExternalPatientId = patientModel.ExternalPatientId,
                InternalCardId = patientModel.InternalCardId
            };

        public int Key { get; set; }

        /// <summary>
        /// Equals compares only this value. Two records that both keep the default Guid, such as
        /// copies made by FromPatientModel, compare equal.
        /// </summary>
        public Guid Guid { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Sex Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime EntryDate { get; set; }
        public string InsuranceNumber { get; set; }

        public string ExternalPatientId
        {
            get { return _externalPatientId; }
            set { _externalPatientId = value; }
        }

        public string InternalCardId
        {
            get { return _internalCardId; }
            set { _internalCardId = value; }
        }
        public string PicturePath { get; set; }
        public int? AttendingDoctorId { get; set; }
        public DateTime? LatestMediaDate { get; set; }
        public string Birthplace { get; set; }

        public IUserModel AttendingDoctorModel { get; set; }
        public bool CanEditPatientData { get; private set; }
        public IOrderModel CurrentOrderModel { get; set; }
        /// <summary>
        /// Both GetHasDisplayableMedia overloads return this flag directly, whatever includeDeleted
        /// is.
        /// </summary>
        public bool HasXRayImages { get; private set; }
        public bool IsTransient { get; private set; }
        /// <summary>
        /// This flag is independent of PatientImage. GetHasPatientImage tests the stream instead,
        /// so the two can disagree.
        /// </summary>
        public bool HasPatientImage { get; set; }
        public MemoryStream PatientImage { get; set; }
        public bool IsModified { get; private set; }

        public bool IsLoading { get; private set; }
        public bool IsSaving { get; private set; }
        public bool IsCreating { get; private set; }
        public bool CanModify { get; private set; }

        public bool IsDeleted { get; set; }
        /// <summary>
        /// Gender and BirthPlace are read-only views of Sex and Birthplace and change whenever
        /// those do.
        /// </summary>
        public Sex Gender => Sex;
        public string BirthPlace => Birthplace;

        /// <summary>
        /// The external id when <see cref="IsCardIdExternal"/> is set, else the internal card id.
        /// </summary>
        public string CardId
        {
            get { return IsCardIdExternal ? ExternalPatientId : InternalCardId; }
            // For example, with IsCardIdExternal true, setting "A1" writes only ExternalPatientId.
            // Clearing the flag afterwards makes CardId return InternalCardId, which is unchanged.
            set { if (IsCardIdExternal) ExternalPatientId = value; else InternalCardId = value; }
        }

        public bool IsCardIdExternal { get; set; }

        public IUserModel TryGetAttendingDoctor() => AttendingDoctorModel;
        /// <summary>
        /// The async variants run the same property reads synchronously and return completed tasks.
        /// The cancellation tokens are never read.
        /// </summary>
        public Task<IUserModel> TryGetAttendingDoctorAsync(CancellationToken cancellationToken = default) => Task.FromResult(TryGetAttendingDoctor());
        public MemoryStream TryGetPatientImage() => PatientImage;
        public Task<MemoryStream> TryGetPatientImageAsync(CancellationToken cancellationToken = default) => Task.FromResult(PatientImage);
        public MemoryStream GetPatientImage() => PatientImage;
        public Task<MemoryStream> GetPatientImageAsync() => Task.FromResult(PatientImage);
        public bool GetHasPatientImage() => PatientImage != null;
        public Task<bool> GetHasPatientImageAsync() => Task.FromResult(GetHasPatientImage());
        /// <summary>
        /// This only drops the reference to the stream, so GetHasPatientImage returns false
        /// afterwards. HasPatientImage is left as it was.
        /// </summary>
        public void SetPatientImageUnloaded() => PatientImage = null;
        public bool GetHasDisplayableMedia(bool includeDeleted = false) => HasXRayImages;
        public Task<bool> GetHasDisplayableMediaAsync(bool includeDeleted = false, CancellationToken cancellationToken = default) => Task.FromResult(HasXRayImages);
        /// <summary>
        /// A null argument gives false. Otherwise only the Guids are compared, so names and ids
        /// play no part.
        /// </summary>
        public bool Equals(IPatientModel other) => other != null && other.Guid == Guid;
    }
}
