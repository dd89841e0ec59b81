using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Internal;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// The patient model that <see cref="PatientModelFactory"/> builds over a stored patient record: the properties read
    /// and write the held record; the attending doctor, the patient image and the media counts are asked of the user and
    /// patient managers. The card id is either an external one (<see cref="ExternalPatientId"/>) or one given here
    /// (<see cref="InternalCardId"/>), as <see cref="IsCardIdExternal"/> says.
    /// </summary>
    public class PatientModel : IPatientModel, IPatientModelInternal, IIdentifyable, IDtoAccess<PatientCompactDto>
    {
        private PatientCompactDto _dto;
        private readonly IPatientManager _patientManager;
        private readonly IUserManager _userManager;
        private MemoryStream _patientImage;
        private bool _isPatientImageLoaded;

        public PatientModel(PatientCompactDto dto, IPatientManager patientManager, IUserManager userManager)
        {
            _dto = dto;
            _patientManager = patientManager;
            _userManager = userManager;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PatientCompactDto Dto => _dto;

        public Guid Guid => _dto.Guid;

        public int Key => _dto.Key;

        public bool IsTransient => _dto.IsNew;

        public bool IsDeleted => _dto.IsDeleted;

        public string LastName { get => _dto.LastName; set => Set(() => _dto.LastName = value); }

        public string FirstName { get => _dto.FirstName; set => Set(() => _dto.FirstName = value); }

        public string Birthplace { get => _dto.BirthPlace; set => Set(() => _dto.BirthPlace = value); }

        public string BirthPlace => _dto.BirthPlace;

        public DateTime? BirthDate { get => _dto.BirthDate; set => Set(() => _dto.BirthDate = value); }

        public Sex Sex { get => _dto.Gender; set => Set(() => _dto.Gender = value); }

        public Sex Gender => _dto.Gender;

        public string CardId { get => _dto.CardId; set => Set(() => _dto.CardId = value); }

        public bool IsCardIdExternal { get => _dto.IsCardIdExternal; set => Set(() => _dto.IsCardIdExternal = value); }

        public string ExternalPatientId
        {
            get => _dto.IsCardIdExternal ? _dto.CardId : null;
            set
            {
                // An empty value clears only an external card id; an internal one stays.
                if (!string.IsNullOrEmpty(value))
                    SetCardId(value, true);
                else if (_dto.IsCardIdExternal)
                    SetCardId(null, false);
            }
        }

        public string InternalCardId
        {
            get => _dto.IsCardIdExternal ? null : _dto.CardId;
            set
            {
                if (!string.IsNullOrEmpty(value))
                    SetCardId(value, false);
                else if (!_dto.IsCardIdExternal)
                    SetCardId(null, false);
            }
        }

        public int? AttendingDoctorId => _dto.AttendingDoctorId;

        public IUserModel AttendingDoctorModel { get => TryGetAttendingDoctor(); set => Set(() => _dto.AttendingDoctorId = value?.Key); }

        public DateTime EntryDate { get => _dto.EntryDate; set => Set(() => _dto.EntryDate = value); }

        public string InsuranceNumber { get => _dto.InsuranceNumber; set => Set(() => _dto.InsuranceNumber = value); }

        public DateTime? LatestMediaDate { get => _dto.LatestMediaDate; set => Set(() => _dto.LatestMediaDate = value); }

        public bool CanEditPatientData => !_dto.IsDeleted;

        public bool HasPatientImage => GetHasPatientImage();

        public bool HasXRayImages => GetMediaCount(false) > 0;

        /// <summary>
        /// Loaded from the patient manager on first read and kept until <see cref="SetPatientImageUnloaded"/>; a set
        /// image is only held here, the patient manager saves images.
        /// </summary>
        public MemoryStream PatientImage
        {
            get => GetPatientImage();
            set
            {
                _patientImage = value;
                _isPatientImageLoaded = true;
                OnPropertyChanged();
            }
        }

        public async Task<MemoryStream> GetPatientImageAsync()
        {
            if (!_isPatientImageLoaded)
            {
                _patientImage = await TryGetPatientImageAsync().ConfigureAwait(false);
                _isPatientImageLoaded = true;
            }

            return _patientImage;
        }

        public MemoryStream GetPatientImage()
        {
            if (!_isPatientImageLoaded)
            {
                _patientImage = TryGetPatientImage();
                _isPatientImageLoaded = true;
            }

            return _patientImage;
        }

        public async Task<bool> GetHasPatientImageAsync() => await GetPatientImageAsync().ConfigureAwait(false) != null;

        public bool GetHasPatientImage() => GetPatientImage() != null;

        public void SetPatientImageUnloaded()
        {
            _patientImage = null;
            _isPatientImageLoaded = false;
        }

        public MemoryStream TryGetPatientImage() => _patientManager.TryGetPatientImage(Guid);

        public Task<MemoryStream> TryGetPatientImageAsync(CancellationToken cancellationToken = default) => _patientManager.TryGetPatientImageAsync(Guid, cancellationToken);

        public IUserModel TryGetAttendingDoctor() => _dto.AttendingDoctorId.HasValue ? _userManager.GetUserModel(_dto.AttendingDoctorId.Value) : null;

        public async Task<IUserModel> TryGetAttendingDoctorAsync(CancellationToken cancellationToken = default)
            => _dto.AttendingDoctorId.HasValue ? await _userManager.GetUserModelAsync(_dto.AttendingDoctorId.Value, cancellationToken).ConfigureAwait(false) : null;

        public int GetMediaCount(bool includeDeleted) => _patientManager.GetPatientMediaCount(this, includeDeleted);

        public int GetDisplayableMediaCount(bool includeDeleted) => _patientManager.GetPatientDisplayableMediaCount(this, includeDeleted);

        public bool GetHasDisplayableMedia(bool includeDeleted = false) => GetDisplayableMediaCount(includeDeleted) > 0;

        public Task<bool> GetHasDisplayableMediaAsync(bool includeDeleted = false, CancellationToken cancellationToken = default)
            => Task.Run(() => GetHasDisplayableMedia(includeDeleted), cancellationToken);

        Guid IPatientModelInternal.Guid { get => _dto.Guid; set => _dto.Guid = value; }

        /// <summary>
        /// The held record in the form of the patient data service; a record set here replaces the held one.
        /// </summary>
        PatientDto IPatientModelInternal.Patient
        {
            get => new PatientDto
            {
                Key = _dto.Key, Guid = _dto.Guid, IsDeleted = _dto.IsDeleted, DeletionDate = _dto.DeletionDate, FirstName = _dto.FirstName,
                LastName = _dto.LastName, CardId = _dto.CardId, Sex = _dto.Gender, InsuranceNumber = _dto.InsuranceNumber,
                AttendingDoctorId = _dto.AttendingDoctorId, BirthDate = _dto.BirthDate, Birthplace = _dto.BirthPlace, EntryDate = _dto.EntryDate,
                IsCardIdExternal = _dto.IsCardIdExternal, LatestMediaDate = _dto.LatestMediaDate, EntityModified = _dto.EntityModified,
                PatientModified = _dto.PatientModified
            };
            set
            {
                _dto = value.ToCompactDto();
                OnPropertyChanged(nameof(IPatientModelInternal.Patient));
            }
        }

        /// <summary>
        /// Sets this model's values over its stored record through an edit model of that record, as the patient screen saves.
        /// </summary>
        void IPatientModelInternal.Save() => _patientManager.SaveOverStoredRecord(_userManager, this);

        void IPatientModelInternal.Delete() => _patientManager.DeletePatient(this);

        void IPatientModelInternal.Undelete() => _patientManager.UndeletePatient(this);

        int IPatientModelInternal.GetPatientMediaCount(bool includeDeleted) => GetMediaCount(includeDeleted);

        IPatientModel IPatientModelInternal.Clone() => new PatientModel(_dto.Clone(), _patientManager, _userManager);

        /// <summary>
        /// Another model of the same patient equals this one while it holds the same record, as the registration manager asks
        /// before it takes an updated or refreshed model of the open patient.
        /// </summary>
        public bool Equals(IPatientModel other) => other is PatientModel model ? Equals(model._dto) : other != null && other.Guid == Guid;

        /// <summary>
        /// Whether the record holds the same values as this model's record, so that the model still shows it.
        /// </summary>
        public bool Equals(PatientCompactDto other)
            => other != null && other.Key == _dto.Key && other.Guid == _dto.Guid && other.IsDeleted == _dto.IsDeleted
               && other.FirstName == _dto.FirstName && other.LastName == _dto.LastName && other.CardId == _dto.CardId
               && other.IsCardIdExternal == _dto.IsCardIdExternal && other.BirthDate == _dto.BirthDate && other.BirthPlace == _dto.BirthPlace
               && other.Gender == _dto.Gender && other.EntryDate == _dto.EntryDate && other.InsuranceNumber == _dto.InsuranceNumber
               && other.LatestMediaDate == _dto.LatestMediaDate && other.AttendingDoctorId == _dto.AttendingDoctorId
               && other.PatientModified == _dto.PatientModified;

        public override bool Equals(object obj) => obj is PatientCompactDto dto ? Equals(dto) : Equals(obj as IPatientModel);

        public override int GetHashCode() => Guid.GetHashCode();

        private void SetCardId(string cardId, bool isExternal)
        {
            CardId = cardId;
            IsCardIdExternal = isExternal;
        }

        private void Set(Action assign, [CallerMemberName] string propertyName = null)
        {
            assign();
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
