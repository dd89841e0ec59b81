using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Assertions;

namespace VelnoLin.Data.PatientManagement
{
	/// <summary>
	///     Service that handles data operations relating to patients
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public sealed class PatientDataService : DataServiceBase<PatientDto>, IPatientDataService
	{
		private readonly ILogger _logger;
		private readonly INotificationSender _notificationSender;

		/// <summary>
		///     ctor
		/// </summary>
		/// <param name="dataRepository">Data repository</param>
		/// <param name="notificationSender">Notification sender proxy</param>
		/// <param name="loggerService">Logging service</param>
		public PatientDataService(IDataRepository dataRepository, INotificationSender notificationSender,
			ILoggerService loggerService) : base(dataRepository)
		{
			_notificationSender = notificationSender;
			_logger = loggerService.GetLogger(GetType());
		}

		/// <summary>
		///     Get by guid
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public override PatientDto GetByGuid(Guid guid)
		{
			ArgumentAssert.NotEmptyGuid(guid, nameof(guid));

			try
			{
				var searchList = new AndQueryList();
				searchList.AddQueryEntry("Guid", guid);
				// pageSize and pageIndex of 0 are passed for an unpaged search, with deleted
				// records included. SingleOrDefault throws if more than one record has this Guid,
				// and that error is wrapped below.
				return Search(searchList, 0, 0, true).SingleOrDefault();
			}
			catch (Exception ex)
			{
				throw new FenterixReadException("Error getting patient by guid", ex);
			}
		}

		/// <summary>
		///     Search for patients
		/// </summary>
		/// <param name="queryList">Search parameters</param>
		/// <param name="pageSize">Number of patient records per page</param>
		/// <param name="pageIndex">Index of current patient page</param>
		/// <param name="includeDeleted">Perform search against deleted patients also</param>
		/// <returns>A list of patient entries</returns>
		public List<PatientDto> SearchPatients(QueryList queryList, int pageSize, int pageIndex,
			bool includeDeleted = false)
		{
			// 0 is allowed for both values. With pageSize 0 the search is assumed to be unpaged,
			// matching the other internal calls.
			ArgumentAssert.InRange(pageIndex >= 0, pageIndex, "pageIndex", "Invalid page index");
			ArgumentAssert.InRange(pageSize >= 0, pageSize, "pageSize", "Invalid page size");

			var stopWatch = new Stopwatch();
			stopWatch.Start();
			var result = Search(queryList, pageSize, pageIndex, includeDeleted).ToList();
			stopWatch.Stop();
			// Only searches slower than 200 ms are logged. queryList.Dump() is evaluated only in
			// that case.
			if (stopWatch.ElapsedMilliseconds > 200)
			{
				_logger.Debug(
					$"The execution of SearchPatients with parameters {queryList.Dump()}, {pageSize}, {pageIndex}, {includeDeleted} took {stopWatch.ElapsedMilliseconds} ms.");
			}

			return result;
		}

		/// <summary>
		///     Get all patients with <paramref name="keys" />
		/// </summary>
		/// <param name="keys">patients to search for</param>
		/// <param name="includeDeleted">Include deleted information</param>
		/// <returns>Patient objects with supplied keys</returns>
		public IList<PatientDto> GetAllByKey(IList<int> keys, bool includeDeleted = false)
		{
			var queryList = new AndQueryList();
			queryList.AddQueryEntry("Key", keys, QueryOperator.In);
			// Goes through Search so that includeDeleted is applied as the caller asked.
			return Search(queryList, 0, 0, includeDeleted).ToList();
		}

		/// <summary>
		///     Tells the number of patients that satisfies the query.
		/// </summary>
		/// <param name="queryList">Search parameters</param>
		/// <param name="includeDeleted">Whether or not to include deleted records in the search</param>
		/// <returns></returns>
		public int PostPatientQueryCount(QueryList queryList, bool includeDeleted = false)
		{
			Assertion.NotNull(queryList, () => queryList);
			return SearchCount(queryList, includeDeleted);
		}

		/// <summary>
		///     Get initial letter counts
		/// </summary>
		/// <param name="descendingOrder">Whether to sort count descending or not</param>
		/// <param name="includeDeleted">Whether to search filter on deleted items</param>
		/// <returns></returns>
		public Dictionary<string, int> GetInitialLetterCount(bool descendingOrder, bool includeDeleted = false)
		{
			// The named query is chosen by suffix, for example "GetInitialLetterCountDESC". A
			// query must exist under each suffixed name.
			var namedQuery = "GetInitialLetterCount";
			if (descendingOrder)
				namedQuery += "DESC";
			else
				namedQuery += "ASC";

			return SearchDictionaryWithNamedQueryString(namedQuery, null, includeDeleted);
		}

		/// <summary>
		///     Get first name initial letters of all patients and corresponding counts
		/// </summary>
		/// <param name="descendingOrder"></param>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		public Dictionary<string, int> GetFirstNameInitialLetterCount(bool descendingOrder, bool includeDeleted = false)
		{
			var namedQuery = "GetFirstNameInitialLetterCount";
			if (descendingOrder)
				namedQuery += "DESC";
			else
				namedQuery += "ASC";

			return SearchDictionaryWithNamedQueryString(namedQuery, null, includeDeleted);
		}

		/// <summary>
		///     Get YOB of all patients and corresponding counts
		/// </summary>
		/// <param name="descendingOrder"></param>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		public Dictionary<string, int> GetYearOfBirthCount(bool descendingOrder, bool includeDeleted = false)
		{
			var namedQuery = "GetYearOfBirthCount";
			if (descendingOrder)
				namedQuery += "DESC";
			else
				namedQuery += "ASC";

			return SearchDictionaryWithNamedQueryString(namedQuery, null, includeDeleted);
		}

		/// <summary>
		///     Get Last Image year of all patients and corresponding counts
		/// </summary>
		/// <param name="descendingOrder"></param>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		public Dictionary<string, int> GetLastImageYearCount(bool descendingOrder, bool includeDeleted = false)
		{
			var namedQuery = "GetLastImageYearCount";
			if (descendingOrder)
				namedQuery += "DESC";
			else
				namedQuery += "ASC";

			return SearchDictionaryWithNamedQueryString(namedQuery, null, includeDeleted);
		}

		/// <summary>
		///     Gets the card index for patient records
		/// </summary>
		/// <param name="descendingOrder"></param>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		public Dictionary<string, int> GetCardIndexCount(bool descendingOrder, bool includeDeleted = false)
		{
			var namedQuery = "GetCardIndexCount";
			if (descendingOrder)
				namedQuery += "DESC";
			else
				namedQuery += "ASC";

			return SearchDictionaryWithNamedQueryString(namedQuery, null, includeDeleted);
		}

		/// <summary>
		///     Gets the index rowId for patient table names
		/// </summary>
		/// <param name="descendingOrder"></param>
		/// <param name="parameters"></param>
		/// <param name="includeDeleted"></param>
		/// <returns></returns>
		public Dictionary<string, string> GetPatientRowId(bool descendingOrder,
			IDictionary<string, object> parameters = null, bool includeDeleted = false)
		{
			if (parameters == null)
			{
				// A caller-supplied dictionary is changed in place when SortDirection is added. A
				// value the caller already gave takes priority over descendingOrder.
				parameters = new ConcurrentDictionary<string, object>();
			}

			if (!parameters.ContainsKey("SortDirection"))
			{
				parameters.Add("SortDirection", descendingOrder ? "DESC" : "ASC");
			}

			return SearchStringDictionaryWithNamedQueryString("GetPatientRowId", parameters, includeDeleted);
		}

		/// <summary>
		///     Save all patients
		/// </summary>
		/// <param name="patients">Collection of patients to save</param>
		/// <returns>The saved and the rejected patients with their validation results</returns>
		public PatientSaveResults SaveAll(IEnumerable<PatientDto> patients)
		{
			// Remove trailing spaces from the card IDs
			var patientArray = patients.Select(TrimId).ToArray();

			var validator = new PatientsValidator(patientArray, this);
			var validPatients = validator.GetValidPatients().Select(v => v.Patient).ToArray();

			var invalidPatients = validator.GetInvalidPatients();

			var postConditionsValid = true;

			// First try to save all patients in one go. 
			// This is much faster than saving one at a time
			// and the probability of this failing is rather small.
			var savedPatients = DoSaveAll(validPatients, () =>
			{
				// Only check for duplicates while the DB holds a transaction
				postConditionsValid = validator.ValidatePostConditions();

				if (!postConditionsValid)
					// Cancel the validation, since some other process saved an identical patient while this
					// import was running. We have to do a rollback and re-check for each row one at a time.
					throw new CancelTransactionException("Patient table post validation is invalid");
			}).ToArray();

			// This is lazy. The selector runs only when the result is enumerated, which may happen
			// after SaveAll returns.
			var invalidResults = invalidPatients.Select(p =>
				new PatientSaveResult(p.Patient, p.ValidationResult));

			// No errors, so we are done.
			IEnumerable<PatientSaveResult> myResults;
			if (postConditionsValid)
			{
				myResults = savedPatients.Select(p =>
					new PatientSaveResult(p, new ValidationResult()));

				// Valid patients that are missing from the bulk result are re-validated one by one
				// to get a reason for each. This relies on Except matching PatientDto instances by
				// equality, so it depends on how the returned objects compare with the inputs.
				var postValidationErrors = validPatients.Except(savedPatients)
					.Select(GetPatientSaveResult);

				invalidResults = invalidResults.Concat(postValidationErrors);
			}
			// An error occurred, so instead do the saving one by one.
			else
			{
				// Fallback path: each patient is saved in its own transaction, so one duplicate
				// rolls back only that row. ToArray forces the lazy iterator to run once here,
				// because both Where calls below read the results.
				var results = PerformSingleInserts(validPatients).ToArray();

				myResults = results.Where(s => s.ValidationResult.Success);

				// Add the patients that failed the post validation
				invalidResults = invalidResults.Concat(results.Where(s => !s.ValidationResult.Success));
			}

			return new PatientSaveResults(myResults, invalidResults);
		}

		/// <summary>
		///     Add deletion tag to patient
		/// </summary>
		/// <param name="patientId">Patient ID</param>
		/// <param name="stationId">Station ID</param>
		/// <param name="userId">User ID</param>
		public void AddDeletionTag(int patientId, string stationId, int userId)
		{
			UpdateDeletionTag(patientId, stationId, userId, true);
		}

		/// <summary>
		///     Remove deletion tag from patient
		/// </summary>
		/// <param name="patientId">Patient ID</param>
		/// <param name="stationId">Station ID</param>
		/// <param name="userId">User ID</param>
		public void RemoveDeletionTag(int patientId, string stationId, int userId)
		{
			UpdateDeletionTag(patientId, stationId, userId, false);
		}

		/// <summary>
		///     Save a single patient but do not send any notification
		///     of the change. This is only intended for situations
		///     where the patient was not modified by a user, but by
		///     an application, i.e. an import script. 
		/// </summary>
		/// <param name="patient">Patient data transfer object</param>
		/// <returns>The saved patient</returns>
		public PatientDto SaveWithoutNotification(PatientDto patient)
		{
			return Save(patient, false);
		}

		#region Data repository overrides

		/// <summary>
		///     Performs actions just before saving patient
		/// </summary>
		/// <param name="saveContext">Data transfer object</param>
		protected override void OnSaving(SaveContext<PatientDto> saveContext)
		{
			// This reassignment changes only the local variable; the caller's context object is
			// not replaced. The trim still reaches the caller's DTO because TrimId changes the
			// patient object in place.
			saveContext = new SaveContext<PatientDto>(TrimId(saveContext.Dto), saveContext.IsNew);

			var validationResult = GetValidationResult(saveContext.Dto);

			validationResult.ThrowOnFault();
		}

		/// <summary>
		///     Called immediately after saving a patient
		/// </summary>
		/// <param name="saveContext">Data transfer object</param>
		protected override void OnSaved(SaveContext<PatientDto> saveContext)
		{
			// The duplicate check runs after the row is written, so it can see conflicting rows. A
			// fault thrown here happens before any notification is sent.
			var validator = new PatientsValidator(new[] { saveContext.Dto }, this);

			if (!validator.ValidatePostConditions())
			{
				var result = new ValidationResult();

				result.Violations.Add("Post validation failed - duplicate/similiar patient already exists");
				result.ThrowOnFault();
			}

			var messageType = saveContext.IsNew ? "Created" : "Updated";
			// This is logged whether or not a notification is actually sent.
			_logger.Debug($"Sending <{messageType}> notification");
			if (saveContext.SendNotification)
			{
				var notificationAction = saveContext.IsNew
					? NotificationAction.Created
					: NotificationAction.Updated;
				_notificationSender.Inform(new PatientNotification(saveContext.Dto, notificationAction));
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// TrimId changes the passed instance and returns that same object, so callers keep using
		/// the same DTO. A null CardId is left unchanged.
		/// </summary>
		private static PatientDto TrimId(PatientDto patient)
		{
			if (patient.CardId != null)
			{
				patient.CardId = patient.CardId.TrimEnd();
			}

			return patient;
		}

		private void UpdateDeletionTag(int patientId, string stationId, int userId, bool markForDeletion)
		{
			var queryList = new AndQueryList();
			queryList.AddQueryEntry("Key", patientId, QueryOperator.EQUAL);
			// includeDeleted is true so that already-deleted patients can be found and un-deleted.
			// An unknown key is ignored without an error.
			var patient = Search(queryList, 0, 0, true).SingleOrDefault();
			if (patient == null)
			{
				return;
			}

			// The deletion date uses local server time, not UTC. Unmarking clears the date.
			patient.DeletionDate = markForDeletion ? DateTime.Now : (DateTime?)null;
			patient.IsDeleted = markForDeletion;

			// This goes through the normal Save path, so OnSaving validation, the post-condition
			// check and an Updated notification all apply.
			Save(patient);
		}

		/// <summary>
		/// This is a lazy iterator. Nothing is saved until it is enumerated, and enumerating it
		/// twice would save twice.
		/// </summary>
		private IEnumerable<PatientSaveResult> PerformSingleInserts(PatientDto[] patients)
		{
			foreach (var patient in patients)
			{
				var validationResult = new ValidationResult();

				// Runs inside the single-row transaction. The violation is recorded in the
				// captured validationResult before throwing, so the yielded result reports a
				// failure even though DoSave was cancelled.
				void PostValidation(SaveContext<PatientDto> context)
				{
					var validator = new PatientsValidator(new[] { context.Dto }, this);

					if (!validator.ValidatePostConditions())
					{
						validationResult.Violations.Add(
							"Post validation failed - duplicate/similiar patient already exists");
						throw new CancelTransactionException("Patient table post validation is invalid");
					}
				}

				var myPatient = DoSave(patient, null, PostValidation, true);

				// myPatient is still yielded when the transaction was cancelled. SaveAll tells
				// success from failure only through validationResult.Success.
				yield return new PatientSaveResult(myPatient, validationResult);
			}
		}

		private PatientSaveResult GetPatientSaveResult(PatientDto p)
		{
			return new PatientSaveResult(p, GetValidationResult(p));
		}

		private ValidationResult GetValidationResult(PatientDto patient)
		{
			var validator = new PatientsValidator(new[] { patient }, this);

			var validPatients = validator.GetValidPatients().ToArray();

			// With a single input, exactly one of the two lists is expected to hold the patient.
			// First() throws if the validator returns neither.
			return !validPatients.Any()
				? validator.GetInvalidPatients().First().ValidationResult
				: validPatients.First().ValidationResult;
		}

		#endregion
	}
}
