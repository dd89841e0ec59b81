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
			// Existing patients are looked up from the entered data. Zero matches start a new
			// patient, one match is edited, and more than one throws.
			IPatientModel[] existingPatients = GetPatients(patientInfo, true).ToArray();

			// An ambiguous match is rejected rather than guessing which patient is meant.
			if (existingPatients.Length > 1)
				throw new InvalidOperationException("The patient cannot be created, because the patient information is ambiguous and there are multiple possible patients with the same data in the system.");

			var editModel = existingPatients.Length == 1
				? ToEditModel(((IDtoAccess<PatientCompactDto>)existingPatients.Single()).Dto)
				: ToEditModel(new PatientCompactDto());

			// Entered values are applied with Set on top of the loaded defaults, so they count as
			// changes against the stored patient.
			editModel.FirstName.Set(patientInfo.FirstName);
			editModel.LastName.Set(patientInfo.LastName);
			editModel.BirthDate.Set(patientInfo.BirthDate);
			editModel.CardId.Set(patientInfo.CardId);
			editModel.IsCardIdExternal.Set(patientInfo.IsCardIdExternal);
			// The entry date is only a default, so it is not recorded as a user change.
			editModel.EntryDate.SetDefault(GetCurrentTime());

			return editModel;
		}

		public IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo)
		{
			IPatientModel[] existingPatients = GetPatients(patientImportInfo).ToArray();

			if (existingPatients.Length > 1)
				throw new InvalidOperationException(
					"The patient cannot be created, because the patient information is ambiguous and there are multiple possible patients with the same data in the system.");

			var editModel = existingPatients.Length == 1 ? ToEditModel(((IDtoAccess<PatientCompactDto>)existingPatients.Single()).Dto) : ToEditModel(new PatientCompactDto());

			// Unlike the entered-data path, the import path also carries gender, birthplace, image
			// and attending doctor.
			editModel.Gender.Set(patientImportInfo.Sex);

			// A missing birthplace leaves the stored value in place instead of clearing it.
			if (patientImportInfo.Birthplace != null)
				editModel.BirthPlace.Set(patientImportInfo.Birthplace);

			editModel.BirthDate.Set(patientImportInfo.BirthDate);
			editModel.FirstName.Set(patientImportInfo.FirstName);
			editModel.LastName.Set(patientImportInfo.LastName);
			editModel.EntryDate.SetDefault(GetCurrentTime());

			// The imported bytes are wrapped in a new stream each time a model is prepared.
			if (patientImportInfo.PatientImage != null)
				editModel.PatientImage.Set(new MemoryStream(patientImportInfo.PatientImage));

			// The doctor is looked up or created through the user manager before it is attached to
			// the patient.
			if (patientImportInfo.AttendingDoctor != null)
				editModel.AttendingDoctor.Set((IUserEditModel)GetOrCreateUserFromImport(_userManager, patientImportInfo.AttendingDoctor.Value));

			return editModel;
		}

		public IPatientEditModel GetEditModel(IPatientModel patient)
		{
			// A null patient gives a blank model with only the entry date defaulted.
			if (patient != null)
				return ToEditModel(((IDtoAccess<PatientCompactDto>)patient).Dto);

			var editModel = new PatientEditModel();
			editModel.EntryDate.SetDefault(GetCurrentTime());
			return editModel;
		}

		/// <summary>
		/// This runs the asynchronous check and blocks the caller until it completes.
		/// </summary>
		public bool CanCreateOrUpdate(IPatientEditModel editModel, out ImpedimentSet impediments)
		{
			var context = new CanCreateOrUpdateContext();
			context.Manager = this;
			context.editModel = editModel;

			impediments = RunSynchronously<ImpedimentSet>(context.CheckCreateOrUpdateAsync);
			// Success means no impediment at all was found.
			return IsImpedimentSetEmpty(impediments);
		}

		public Task<ImpedimentSet> CanCreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
		{
			var stateMachine = new CanCreateOrUpdateAsyncStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder<ImpedimentSet>.Create();
			stateMachine.Owner = this;
			stateMachine.editModel = editModel;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		public IPatientModel CreateOrUpdate(IPatientEditModel editModel)
		{
			var context = new CreateOrUpdateContext();
			context.Owner = this;
			context.editModel = editModel;

			return RunSynchronously<IPatientModel>(context.CreateOrUpdate2);
		}

		public Task<IPatientModel> CreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
		{
			var stateMachine = new CreateOrUpdateAsyncStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder<IPatientModel>.Create();
			stateMachine.Owner = this;
			stateMachine.editModel = editModel;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		public IPatientModel UndeletePatient(IPatientModel patient)
		{
			var closure = new UndeleteClosure();
			closure.manager = this;
			closure.patient = patient;

			return RunSynchronously<IPatientModel>(closure.RunUndelete);
		}

		public IPatientModel DeletePatient(IPatientModel patient)
		{
			var closure = new DeleteClosure();
			closure.manager = this;
			closure.patient = patient;

			return RunSynchronously<IPatientModel>(closure.RunDelete);
		}

		/// <summary>
		/// All impediments are collected, so the caller sees every reason at once, not only the
		/// first.
		/// </summary>
		public bool CanDelete(IPatientModel patient, out ImpedimentSet impediments)
		{
			impediments = new ImpedimentSet();

			// Without a patient, no further checks are possible, so only NoPatient is reported.
			if (patient == null)
			{
				impediments.Add(BasicPatientManagementImpediments.NoPatient);
				return false;
			}

			if (patient.IsDeleted)
				impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);

			// This only tests whether a soft write lock could be taken. It takes no lock, so the
			// state can change before the delete runs.
			if (!CanAcquireLock(_locker, GetIdentifierGuid(patient), LockLevel.WriteSoft))
				impediments.Add(BasicPatientManagementImpediments.PatientIsLocked);

			return IsImpedimentSetEmpty(impediments);
		}

		public bool CanUndelete(IPatientModel patient, out ImpedimentSet impediments)
		{
			impediments = new ImpedimentSet();

			if (patient == null)
			{
				impediments.Add(BasicPatientManagementImpediments.NoPatient);
				return false;
			}

			// Restoring requires a patient that is currently deleted, the reverse of CanDelete.
			if (!patient.IsDeleted)
				impediments.Add(BasicPatientManagementImpediments.PatientIsNotDeleted);

			if (!CanAcquireLock(_locker, GetIdentifierGuid(patient), LockLevel.WriteSoft))
				impediments.Add(BasicPatientManagementImpediments.PatientIsLocked);

			return IsImpedimentSetEmpty(impediments);
		}

		public Task<IPatientModel> UndeletePatientAsync(IPatientModel patient, CancellationToken cancellationToken)
		{
			var stateMachine = new UndeletePatientAsyncStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder<IPatientModel>.Create();
			stateMachine.manager = this;
			stateMachine.patient = patient;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		public Task<IPatientModel> DeletePatientAsync(IPatientModel patient, CancellationToken cancellationToken)
		{
			var stateMachine = new DeletePatientStateMachine();
			stateMachine.builder = AsyncTaskMethodBuilder<IPatientModel>.Create();
			stateMachine.manager = this;
			stateMachine.patient = patient;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}
		#endregion

		#region Legacy access

		public IEnumerable<IPatientLegacyModel> GetPatientsLegacy(int from, int count, QueryList query)
		{
			var context = new GetPatientsLegacyContext();
			context.Manager = this;
			context.from = from;
			context.count = count;
			context.query = query;

			// The result is materialized so the returned sequence does not rerun the query when
			// enumerated again.
			return RunSynchronously<IEnumerable<PatientCompactDto>>(context.FetchPatients)
				.Select(_patientLegacyModelFactory.GetModel).ToArray();
		}

		public void SavePatientLegacy(IPatientLegacyModel patientLegacyModel)
		{
			var context = new SavePatientContext();
			context.Manager = this;
			context.CompactDto = ((IDtoAccess<PatientCompactDto>)patientLegacyModel).Dto;

			RunSynchronously(new Func<Task>(context.SavePatientAsync));
		}
		#endregion

		#region Non-public members

		/// <summary>
		/// Builds an edit model whose fields hold the stored values as defaults, so later Set calls
		/// count as changes.
		/// </summary>
		private PatientEditModel ToEditModel(PatientCompactDto dto)
		{
			var imageLoader = new PatientImageLoader();
			imageLoader.Manager = this;
			imageLoader.dto = dto;

			var editModel = new PatientEditModel();

			// A key of 0 is treated as a patient not yet stored, and the model key is left unset.
			if (GetDtoKey(dto) != 0)
				editModel.Key = GetDtoKey(dto);

			SetEditModelGuid(editModel, GetDtoGuid(dto));
			editModel.FirstName.SetDefault((string)GetFirstName(dto));
			editModel.LastName.SetDefault((string)GetLastName(dto));
			editModel.Gender.SetDefault(GetGender(dto));
			editModel.BirthDate.SetDefault(dto.BirthDate);
			editModel.BirthPlace.SetDefault((string)GetBirthPlace(dto));
			editModel.EntryDate.SetDefault(GetEntryDate(dto));
			editModel.InsuranceNumber.SetDefault((string)GetInsuranceNumber(dto));
			editModel.CardId.SetDefault(dto.CardId);
			editModel.IsCardIdExternal.SetDefault(dto.IsCardIdExternal);
			editModel.LatestMediaDate.SetDefault(dto.LatestMediaDate);
			// The image is not read here. The loader delegate fetches it only when the default is
			// first needed.
			editModel.PatientImage.SetDefault(new ChangeTrackerContainer<MemoryStream>.AcquireDefaultDelegate(imageLoader.LoadImageAsync));

			// A doctor id that resolves to no user leaves the attending doctor without a default.
			IUserModel attendingDoctor = dto.AttendingDoctorId.HasValue
				? _userManager.GetUserModel(dto.AttendingDoctorId.Value)
				: null;

			if (attendingDoctor != null)
				editModel.AttendingDoctor.SetDefault((IUserEditModel)GetUserEditModel(_userManager, attendingDoctor));

			return editModel;
		}

		/// <summary>
		/// Returns a disposable that holds the lock until it is disposed.
		/// </summary>
		private Task<IDisposable> AcquireCascadedExclusiveLockAsync(PatientCompactDto dto, LockLevel lockLevel, CancellationToken cancellationToken)
		{
			var stateMachine = new AcquireCascadedExclusiveLockAsyncStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder<IDisposable>.Create();
			stateMachine.Owner = this;
			stateMachine.dto = dto;
			stateMachine.lockLevel = lockLevel;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		/// <summary>
		/// Builds one lock request per related media and per distinct session, all at the same lock
		/// level.
		/// </summary>
		private Task<ILockContainer> AcquireAssetLocksAsync(PatientCompactDto dto, Assets assets, LockLevel lockLevel, CancellationToken cancellationToken)
		{
			var context = new AcquireAssetLocksContext();
			context.lockLevel = lockLevel;
			context.dto = dto;

			// Media requests are not deduplicated, so each media item appears once per entry in
			// the asset list.
			IEnumerable<LockRequest> mediaLockRequests = assets.Media.Select(context.CreateMediaLockRequest);
			// Several media can share one session, so session guids are deduplicated to avoid
			// requesting the same session lock twice.
			IEnumerable<LockRequest> sessionLockRequests = assets.Sessions
				.Select(DelegateCache.Instance.GetSessionGuid)
				.Distinct()
				.Select(context.CreateDtoLockRequest);

			// All requests are passed to the locker in a single call. Media requests come first,
			// then session requests.
			LockRequest[] lockRequests = mediaLockRequests.Concat(sessionLockRequests).ToArray();

			return _locker.AcquireAsync(lockRequests, cancellationToken);
		}

		/// <summary>
		/// Loads the media and sessions tied to the patient, which the cascaded locks are built
		/// from.
		/// </summary>
		private Task<Assets> GetRelatedAssetsAsync(PatientCompactDto dto, CancellationToken cancellationToken)
		{
			var stateMachine = new AssetLoadStateMachine();
			stateMachine.Builder = AsyncTaskMethodBuilder<Assets>.Create();
			stateMachine.Manager = this;
			stateMachine.dto = dto;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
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
