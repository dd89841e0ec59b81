/*
 * Presents a patient record as a live model over a compact data object. Every editable property
 * reads from and writes to that object directly, so edits need no separate save step to reach it.
 * The attending doctor is held only as a key and is turned into a user model through the user
 * manager when read. The patient image is fetched through the patient manager using the patient's
 * Guid.
 */
using System;
using System.IO;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Internal;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement
{
    public class PatientLegacyModel : IPatientLegacyModel, IIdentifyable, IDtoAccess<PatientCompactDto>
    {
        /// <summary>
        /// The model keeps no copy of its own: setters change this object, and Dto hands the same
        /// instance out, so callers see edits at once.
        /// </summary>
        private readonly PatientCompactDto _dto;
        private readonly IUserManager _userManager;
        private readonly IPatientManager _patientManager;

        public PatientLegacyModel(PatientCompactDto dto, IPatientManager patientManager, IUserManager userManager)
        {
            _dto = dto;
            _patientManager = patientManager;
            _userManager = userManager;
        }

        public PatientCompactDto Dto => _dto;
        public int Key => _dto.Key;
        public Guid Guid => _dto.Guid;

        public string CardId
        {
            get => _dto.CardId;
            set
            {
                _dto.CardId = value;
            }
        }

        public string LastName
        {
            get => _dto.LastName;
            set
            {
                _dto.LastName = value;
            }
        }

        public string FirstName
        {
            get => _dto.FirstName;
            set
            {
                _dto.FirstName = value;
            }
        }

        public DateTime? BirthDate
        {
            get => _dto.BirthDate;
            set
            {
                _dto.BirthDate = value;
            }
        }

        public DateTime? LatestMediaDate
        {
            get => _dto.LatestMediaDate;
            set
            {
                _dto.LatestMediaDate = value;
            }
        }

        public IUserModel AttendingDoctor
        {
            get => GetAttendingDoctor();
            set
            {
                // Only the doctor's key is stored; assigning null clears it and leaves
                // AttendingDoctorId empty.
                Dto.AttendingDoctorId = value?.Key;
            }
        }

        public string BirthPlace
        {
            get => _dto.BirthPlace;
            set
            {
                _dto.BirthPlace = value;
            }
        }

        public string InsuranceNumber
        {
            get => _dto.InsuranceNumber;
            set
            {
                _dto.InsuranceNumber = value;
            }
        }

        public DateTime EntryDate
        {
            get => _dto.EntryDate;
            set
            {
                _dto.EntryDate = value;
            }
        }

        public Sex Gender
        {
            get => _dto.Gender;
            set
            {
                _dto.Gender = value;
            }
        }

        public bool IsDeleted
        {
            get => _dto.IsDeleted;
            set
            {
                _dto.IsDeleted = value;
            }
        }

        public bool IsCardIdExternal
        {
            get => _dto.IsCardIdExternal;
            set
            {
                _dto.IsCardIdExternal = value;
            }
        }

        /// <summary>
        /// Returns null without calling the user manager when no key is set; otherwise the result
        /// of GetUserModel is passed back unchanged, so a fresh lookup happens on every read.
        /// </summary>
        public IUserModel GetAttendingDoctor()
        {
            var key = _dto.AttendingDoctorId;

            if (!key.HasValue)
            {
                return null;
            }

            return _userManager.GetUserModel(key.Value);
        }

        public MemoryStream GetPatientImage()
        {
            // Looks up by Guid, not by the integer Key.
            return _patientManager.TryGetPatientImage(Guid);
        }
    }
}
