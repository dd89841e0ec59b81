/*
 * Builds patient edit models for the patient manager, checks whether a patient may be deleted or
 * undeleted, and offers blocking wrappers around its asynchronous operations. Edit models start
 * from a stored patient record when exactly one matches, or from an empty record otherwise. Values
 * from storage are put in as defaults, and incoming patient or import data is then set over them.
 * Delete and undelete checks gather every impediment they find, including whether a write lock on
 * the patient could be acquired. Legacy members read and save patients through the same data
 * service and save path.
 */
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Internal;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement
{
	public sealed partial class PatientManager : IPatientManager
	{
		#region Public methods

		/// <summary>
		/// Gets the edit model of an existing patient, if exactly one existing patient matches the provided information.
		/// Otherwise creates a new edit model.
		/// </summary>
		public IPatientEditModel GetOrCreateFromPatientInfo(PatientInfo patientInfo)
		{
			// Zero matches lead to a blank record, one match to the stored patient, and more than
			// one match is refused below.
			IPatientModel[] existingPatients = GetPatients(patientInfo, true).ToArray();

			if (existingPatients.Length > 1)
				throw new InvalidOperationException("The patient cannot be created, because the patient information is ambiguous and there are multiple possible patients with the same data in the system.");

			// The cast requires the model to expose its DTO through IDtoAccess; any other model
			// type fails with InvalidCastException.
			var editModel = existingPatients.Length == 1
				? ToEditModel(((IDtoAccess<PatientCompactDto>)existingPatients.Single()).Dto)
				: ToEditModel(new PatientCompactDto());

			// These incoming values are set over the defaults taken from the stored record, so
			// they win over stored data.
			editModel.FirstName.Set(patientInfo.FirstName);
			editModel.LastName.Set(patientInfo.LastName);
			editModel.BirthDate.Set(patientInfo.BirthDate);
			editModel.CardId.Set(patientInfo.CardId);
			editModel.IsCardIdExternal.Set(patientInfo.IsCardIdExternal);
			editModel.EntryDate.SetDefault(DateTime.Now);

			return editModel;
		}

		public IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo)
		{
			// Same matching rule as for patient info: ambiguity throws, and a single match is
			// reused.
			IPatientModel[] existingPatients = GetPatients(patientImportInfo).ToArray();

			if (existingPatients.Length > 1)
				throw new InvalidOperationException(
					"The patient cannot be created, because the patient information is ambiguous and there are multiple possible patients with the same data in the system.");

			var editModel = existingPatients.Length == 1 ? ToEditModel(((IDtoAccess<PatientCompactDto>)existingPatients.Single()).Dto) : ToEditModel(new PatientCompactDto());

			editModel.Gender.Set(patientImportInfo.Sex);

			// A missing birthplace leaves the stored default untouched instead of clearing it.
			if (patientImportInfo.Birthplace != null)
				editModel.BirthPlace.Set(patientImportInfo.Birthplace);

			editModel.BirthDate.Set(patientImportInfo.BirthDate);
			editModel.FirstName.Set(patientImportInfo.FirstName);
			editModel.LastName.Set(patientImportInfo.LastName);
			editModel.EntryDate.SetDefault(DateTime.Now);

			// The image bytes are wrapped in a new MemoryStream, which the edit model then holds.
			if (patientImportInfo.PatientImage != null)
				editModel.PatientImage.Set(new MemoryStream(patientImportInfo.PatientImage));

			// The doctor is resolved or created by the user manager from the import data, so the
			// edit model holds a user edit model rather than raw data.
			if (patientImportInfo.AttendingDoctor != null)
				editModel.AttendingDoctor.Set(_userManager.GetOrCreateFromImportInfo(patientImportInfo.AttendingDoctor.Value));

			return editModel;
		}

		public IPatientEditModel GetEditModel(IPatientModel patient)
		{
			// A null patient yields a blank model whose only preset value is an entry date default
			// of the current local time.
			if (patient != null)
				return ToEditModel(((IDtoAccess<PatientCompactDto>)patient).Dto);

			var editModel = new PatientEditModel();
			editModel.EntryDate.SetDefault(DateTime.Now);
			return editModel;
		}

		public bool CanCreateOrUpdate(IPatientEditModel editModel, out ImpedimentSet impediments)
		{
			// Blocks on the asynchronous check; the result is true only when no impediment was
			// reported.
			impediments = RunSynchronously(() => CanCreateOrUpdateAsync(editModel, CancellationToken.None));
			return impediments.IsEmpty();
		}

		public IPatientModel CreateOrUpdate(IPatientEditModel editModel)
		{
			return RunSynchronously(() => CreateOrUpdateAsync(editModel, CancellationToken.None));
		}

		public Task<IPatientModel> CreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
		{
			return TryCreateOrUpdateAsync(editModel, cancellationToken);
		}

		public IPatientModel UndeletePatient(IPatientModel patient)
		{
			return RunSynchronously(() => UndeletePatientAsync(patient, CancellationToken.None));
		}

		public IPatientModel DeletePatient(IPatientModel patient)
		{
			return RunSynchronously(() => DeletePatientAsync(patient, CancellationToken.None));
		}

		public bool CanDelete(IPatientModel patient, out ImpedimentSet impediments)
		{
			impediments = new ImpedimentSet();

			// Returns early because the later checks read members of the patient.
			if (patient == null)
			{
				impediments.Add(BasicPatientManagementImpediments.NoPatient);
				return false;
			}

			// Checks are not short-circuited, so a deleted and locked patient reports both
			// impediments.
			if (patient.IsDeleted)
				impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);

			// Only tests whether a write lock could be taken; no lock is held afterwards.
			if (!_locker.CanAcquire(patient.Guid, LockLevel.Write))
				impediments.Add(BasicPatientManagementImpediments.PatientIsLocked);

			return impediments.IsEmpty();
		}

		public bool CanUndelete(IPatientModel patient, out ImpedimentSet impediments)
		{
			impediments = new ImpedimentSet();

			if (patient == null)
			{
				impediments.Add(BasicPatientManagementImpediments.NoPatient);
				return false;
			}

			// Undelete mirrors delete: the patient must currently be deleted and lockable for
			// writing.
			if (!patient.IsDeleted)
				impediments.Add(BasicPatientManagementImpediments.PatientIsNotDeleted);

			if (!_locker.CanAcquire(patient.Guid, LockLevel.Write))
				impediments.Add(BasicPatientManagementImpediments.PatientIsLocked);

			return impediments.IsEmpty();
		}

		/// <summary>
		/// Reads the registered patient again from storage and announces it as updated, so that what shows the current
		/// patient takes the stored state, e.g. after media were moved to or from that patient.
		/// </summary>
		public void RefreshHack_OnlyCallThisIfYouKnowWhatYouAreDoing()
		{
			// Nothing happens when no patient is current or the stored patient can no longer be
			// read.
			var current = CurrentPatientModel;
			var reloaded = current == null ? null : TryGetPatient(current.Guid, true);
			if (reloaded == null)
				return;

			CurrentPatientModel = reloaded;
			// The event carries both the reloaded and the previous model so listeners can compare
			// them.
			_eventAggregator.GetEvent<Contracts.Events.PatientUpdatedEvent>().Publish(new Contracts.Events.PatientUpdatedEventArgs(reloaded.Guid, reloaded, current, VelnoLin.Tools.Extensions.Events.SelectiveEventTrigger.Manual));
		}

		#endregion

		#region Legacy access

		public IEnumerable<IPatientLegacyModel> GetPatientsLegacy(int from, int count, QueryList query)
		{
			// The data service pages by start index and count; the result is materialized so the
			// blocking call completes before returning.
			return RunSynchronously(() => _patientCompactDataService.GetPatientsAsync(from, count, query))
				.Select(_patientLegacyModelFactory.GetModel).ToArray();
		}

		public void SavePatientLegacy(IPatientLegacyModel patientLegacyModel)
		{
			// The legacy model must expose its DTO through IDtoAccess for this cast to succeed.
			RunSynchronously(() => SavePatientAsync(((IDtoAccess<PatientCompactDto>)patientLegacyModel).Dto));
		}
		#endregion

		#region Non-public members

		private PatientEditModel ToEditModel(PatientCompactDto dto)
		{
			var editModel = new PatientEditModel();

			// A key of 0 marks a record not yet stored, so the edit model's key is left unset.
			if (dto.Key != 0)
				editModel.Key = dto.Key;

			editModel.Guid = dto.Guid;
			editModel.FirstName.SetDefault(dto.FirstName);
			editModel.LastName.SetDefault(dto.LastName);
			editModel.Gender.SetDefault(dto.Gender);
			editModel.BirthDate.SetDefault(dto.BirthDate);
			editModel.BirthPlace.SetDefault(dto.BirthPlace);
			editModel.EntryDate.SetDefault(dto.EntryDate);
			editModel.InsuranceNumber.SetDefault(dto.InsuranceNumber);
			editModel.CardId.SetDefault(dto.CardId);
			editModel.IsCardIdExternal.SetDefault(dto.IsCardIdExternal);
			editModel.LatestMediaDate.SetDefault(dto.LatestMediaDate);
			// The image is not read here; the delegate loads it by patient Guid when the default
			// is first needed.
			editModel.PatientImage.SetDefault(new ChangeTrackerContainer<MemoryStream>.AcquireDefaultDelegate(token => TryGetPatientImageAsync(dto.Guid, token)));

			// A doctor id that the user manager cannot resolve leaves the edit model without an
			// attending doctor.
			IUserModel attendingDoctor = dto.AttendingDoctorId.HasValue
				? _userManager.GetUserModel(dto.AttendingDoctorId.Value)
				: null;

			if (attendingDoctor != null)
				editModel.AttendingDoctor.SetDefault(_userManager.GetEditModel(attendingDoctor));

			return editModel;
		}

		private Task<ILockContainer> AcquireAssetLocksAsync(PatientCompactDto dto, Assets assets, LockLevel lockLevel, CancellationToken cancellationToken)
		{
			// One lock request per media item, each tagged with the patient's Guid.
			IEnumerable<LockRequest> mediaLockRequests = assets.Media.Select(media => new LockRequest(media.Guid, lockLevel, LockType.Media, dto.Guid));
			// Several sessions may map to the same session Guid; Distinct keeps it to one request
			// per Guid, e.g. three entries sharing two Guids give two requests.
			IEnumerable<LockRequest> sessionLockRequests = assets.Sessions
				.Select(DelegateCache.Instance.GetSessionGuid)
				.Distinct()
				.Select(sessionGuid => new LockRequest(sessionGuid, lockLevel, LockType.Session, dto.Guid));

			LockRequest[] lockRequests = mediaLockRequests.Concat(sessionLockRequests).ToArray();

			// Media and session requests go to the locker in a single call, which returns one
			// container for all of them.
			return _locker.AcquireAsync(lockRequests, cancellationToken);
		}

		#endregion

		private static readonly DateTime MIN_BIRTH_DATE;
		#region Fields

		private readonly IFenterixEventAggregator _eventAggregator;
		private readonly ILogger _logger;
		private readonly IPatientCompactDataService _patientCompactDataService;
		private readonly IPatientModelFactory _patientModelFactory;
		private readonly IPatientLegacyModelFactory _patientLegacyModelFactory;
		private readonly IUserManager _userManager;
		private readonly IMediaQueryDataService _mediaQueryDataService;
		private readonly IMediaBaseDataService _mediaBaseDataService;
		private readonly IMediaSessionDataService _mediaSessionDataService;
		private readonly IPatientStorageService _patientStorageService;
		private ILocker _locker;
		#endregion
	}
}
