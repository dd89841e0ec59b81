/*
 * Serves patient records over a WCF service. It searches by filter, key or guid, counts matches,
 * returns grouped counts from named queries, and saves single patients or batches. Single saves
 * run through DoSaveAsync: it loads the stored version, lets PatientModifiedUpdater compare old
 * and new, saves inside a repository transaction, and then starts a create or update notification
 * carrying compact old and new states, unless SaveWithoutNotification set a per-call flag. Batch
 * saves trim and validate first, try one transaction for all valid patients, and fall back to
 * saving each patient alone if that fails. An UpdateLastMediaEvent subscription made in the
 * constructor writes a patient's latest media date back through the normal save path.
 */
using System;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Management.Contracts;
using System.Collections.Generic;
using VelnoLin.Data.Services;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System.ServiceModel;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using System.Collections.Concurrent;
using System.Linq;
using VelnoLin.Data.Dto.Base;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.Contracts.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Data.Notifications.Dto.V1.Patients;
using PatientNotification = VelnoLin.Data.Notifications.Dto.V1.Patients.PatientNotification;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.PatientManagement
{
    /// <summary>
    /// One instance serves every call, and calls may run at the same time, so state for a single
    /// call cannot live in a plain field; that is why the notification switch is an AsyncLocal.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class LegacyPatientDataService : DataServiceBase<PatientDto>, ILegacyPatientDataService, IPatientDataService
    {
        private readonly ILogger _logger;
        private readonly INotificationSendingManager _notificationSendingManager;
        /// <summary>
        /// Holds the token returned when subscribing to UpdateLastMediaEvent; the subscription is
        /// what routes media updates to OnLastMediaDataUpdated.
        /// </summary>
        private readonly IFenterixSubscriptionToken _eventSubscriptionToken;
        // Set for the calls of one SaveWithoutNotification only (the service serves concurrent calls).
        private readonly AsyncLocal<bool> _withoutNotification = new AsyncLocal<bool>();
        
        #region Construction 

        public LegacyPatientDataService(IDataRepository dataRepository, INotificationManager notificationManager, INotificationSendingManager notificationSendingManager, ILoggerService loggerService, IFenterixEventAggregator eventAggregator) : base(dataRepository)
        {
            _notificationSendingManager = notificationSendingManager;
            _logger = loggerService.GetLogger(GetType());
            // From here on, each published UpdateLastMediaEvent invokes OnLastMediaDataUpdated,
            // which saves through this same service.
            _eventSubscriptionToken = eventAggregator.GetEvent<UpdateLastMediaEvent>().Subscribe(OnLastMediaDataUpdated, default, true);
        }

        #endregion


        #region Public	Members	

        public override PatientDto GetByGuid(Guid guid)
        {
            try
            {
                ArgumentAssert.NotEmptyGuid(guid, nameof(guid));


                var filter = new AndQueryList();

                filter.AddQueryEntry("Guid", guid);

                // Deleted patients are included, so a guid always resolves. No match gives null.
                // More than one match throws, and that error, like a failed empty-guid check,
                // surfaces as FenterixReadException.
                return Search(filter, 0, 0, includeDeleted: true).SingleOrDefault(); ;
            }
            catch (Exception e)
            {
                throw new FenterixReadException("Error getting patient by guid", e);
            }

        }

        public List<PatientDto> SearchPatients(QueryList queryList, int pageSize, int pageIndex, bool includeDeleted = false)
        {
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "Invalid page index");
            // Both indexes must be zero or more; elsewhere this class itself calls Search with 0
            // and 0.
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), "Invalid page size");

            return Search(queryList, pageSize, pageIndex, includeDeleted).ToList();
        }

        public IList<PatientDto> GetAllByKey(IList<int> keys, bool includeDeleted = false)
        {
            var filter = new AndQueryList();
            // Matches every patient whose Key is in the list, so duplicate keys still yield each
            // patient once from the query.
            filter.AddQueryEntry("Key", keys, QueryOperator.In);

            return Search(filter, 0, 0, includeDeleted);
        }
        
        public int PostPatientQueryCount(QueryList queryList, bool includeDeleted = false)
        {
            // A null filter fails here, before any query is built.
            Assertion.NotNull(queryList, () => queryList);
            return SearchCount(queryList, includeDeleted); ;
        }
        
        public Dictionary<string, int> GetInitialLetterCount(bool descendingOrder, bool includeDeleted = false)
        {
            // The named query is picked by suffix: descendingOrder true gives
            // "GetInitialLetterCountDESC", false gives "GetInitialLetterCountASC". The four count
            // methods below follow the same pattern with no extra parameters.
            var queryName = "GetInitialLetterCount";

            if (descendingOrder)
            {
                queryName += "DESC";
            }
            else
            {
                queryName += "ASC";
            }

            return SearchDictionaryWithNamedQueryString(queryName, null, includeDeleted);
        }

        public Dictionary<string, int> GetFirstNameInitialLetterCount(bool descendingOrder, bool includeDeleted = false)
        {
            var queryName = "GetFirstNameInitialLetterCount";

            if (descendingOrder)
            {
                queryName += "DESC";
            }
            else
            {
                queryName += "ASC";
            }

            return SearchDictionaryWithNamedQueryString(queryName, null, includeDeleted);
        }

        public Dictionary<string, int> GetYearOfBirthCount(bool descendingOrder, bool includeDeleted = false)
        {
            var queryName = "GetYearOfBirthCount";

            if (descendingOrder)
            {
                queryName += "DESC";
            }
            else
            {
                queryName += "ASC";
            }

            return SearchDictionaryWithNamedQueryString(queryName, null, includeDeleted);
        }

        public Dictionary<string, int> GetLastImageYearCount(bool descendingOrder, bool includeDeleted = false)
        {
            var queryName = "GetLastImageYearCount";

            if (descendingOrder)
            {
                queryName += "DESC";
            }
            else
            {
                queryName += "ASC";
            }

            return SearchDictionaryWithNamedQueryString(queryName, null, includeDeleted);
        }

        public Dictionary<string, int> GetCardIndexCount(bool descendingOrder, bool includeDeleted = false)
        {
            var queryName = "GetCardIndexCount";

            if (descendingOrder)
            {
                queryName += "DESC";
            }
            else
            {
                queryName += "ASC";
            }

            return SearchDictionaryWithNamedQueryString(queryName, null, includeDeleted);
        }
        
        public Dictionary<string, string> GetPatientRowId(bool descendingOrder, IDictionary<string, object> parameters = null,
            bool includeDeleted = false)
        {
            // With no caller dictionary a fresh one is made; a caller's dictionary is written into
            // directly.
            if (parameters == null)
                parameters = new ConcurrentDictionary<string, object>();

            // A SortDirection the caller already supplied wins over descendingOrder; otherwise it
            // is derived, e.g. descendingOrder false with empty parameters adds SortDirection
            // "ASC".
            if (!parameters.ContainsKey("SortDirection")) parameters.Add(key: "SortDirection", value: descendingOrder ? "DESC" : "ASC");

            return SearchStringDictionaryWithNamedQueryString("GetPatientRowId", parameters, includeDeleted);
        }
        
        public PatientSaveResults SaveAll(IEnumerable<PatientDto> patients)
        {
            // CardIds are trimmed in place on the caller's DTOs, and ToArray enumerates the input
            // once, so the validator and later steps all see the same trimmed objects.
            var patientsValidator = new PatientsValidator(patients.Select(TrimId).ToArray(), this);

            // The batch results are grouped by success: true holds saved patients, false holds
            // patients whose fallback single save threw.
            var validPatientSaveResults = PerformSaveAll(patientsValidator.GetValidPatients().Select(p => p.Patient).ToArray())
                .ToLookup(x => x.ValidationResult.Success);
            // Patients rejected by validation are never sent to the repository; they return with
            // their own violations.
            var invalidPatientsSaveResults = patientsValidator.GetInvalidPatients()
                .Select(p => new PatientSaveResult(p.Patient, p.ValidationResult));

            var failedSavesDueToFaults = validPatientSaveResults[false];

            // The failed list combines validation rejections with save faults, so callers get both
            // kinds of failure in one list.
            return new PatientSaveResults(
                validPatientSaveResults[true],
                invalidPatientsSaveResults.Concat(failedSavesDueToFaults));
        }

        /// <summary>
        /// Saves as <see cref="DataServiceBase{TDto}.Save"/> does, but sends no notification of the change: for a
        /// patient that an application (an import), not a user, changed.
        /// </summary>
        public PatientDto SaveWithoutNotification(PatientDto item)
        {
            // The flag flows into the awaited save, where DoSaveAsync reads it and skips the
            // notification.
            _withoutNotification.Value = true;
            try
            {
                return Save(item);
            }
            finally
            {
                // Resetting in finally keeps later saves in this flow from staying silent after a
                // throw.
                _withoutNotification.Value = false;
            }
        }

        public void AddDeletionTag(int patientId, string stationId, int userId)
        {
            // Only patientId selects the patient; the tag is written through a normal save, so it
            // raises an update notification.
            UpdateDeletionTag(patientId, true);
        }
        public void RemoveDeletionTag(int patientId, string stationId, int userId)
        {
            UpdateDeletionTag(patientId, false);
        }
        #endregion


        #region Protected	Members	

        protected override void OnSaving(SaveContext<PatientDto> saveContext)
        {
            // TrimId changes the DTO in place, so the trimmed CardId is what gets validated and
            // saved.
            saveContext = new SaveContext<PatientDto>(TrimId(saveContext.Dto), saveContext.IsNew);

            // A failed validation result is turned into an exception here, which stops the save
            // before DoSaveAsync runs.
            GetValidationResult(saveContext.Dto).ThrowOnFault();
        }

        protected override async Task<PatientDto> DoSaveAsync(PatientDto item,
            Action<SaveContext<PatientDto>> before = null, Action<SaveContext<PatientDto>> after = null,
            CancellationToken cancellationToken = default)
        {
            PatientDto oldDto = default, savedDto = default;

            Assertion.NotNull(item, nameof(item));
            var key = item.Key;
            var insert = DataServiceHelpers.IsToBeInserted(item);
            // For an update the stored version is read before the transaction, giving the
            // notification and PatientModifiedUpdater the state before this save.
            if (!insert)
                oldDto = DataRepository.Load<PatientDto>(key);

            await DataRepository.InvokeInTransactionContextAsync(async () =>
            {
                before?.Invoke(new SaveContext<PatientDto>(item, insert));
                // Runs after the before hook and ahead of SaveAsync, so its changes to item are
                // part of what is stored.
                PatientModifiedUpdater.UpdatePatientModifiedIfNecessary(oldDto, item);
                savedDto = await DataRepository.SaveAsync(item, cancellationToken);
                after?.Invoke(new SaveContext<PatientDto>(savedDto, insert));

                // The notification's category follows insert: an insert sends Create with a null
                // old state, an update sends Update with both states.
                _logger.Debug("Sending <" + (insert ? "Created" : "Updated") + "> notification");
                var category = insert ? CrudCategory.Create : CrudCategory.Update;
                // SendPatientNotificationAsync is not awaited, so publishing neither delays this
                // save nor makes it fail.
                if (!_withoutNotification.Value)
                    SendPatientNotificationAsync(oldDto, savedDto, category);
            }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return savedDto;
        }

        #endregion


        #region Private Members	

        private void OnLastMediaDataUpdated(LastMediaUpdateArgs lastMediaUpdatedArgs)
        {
            // A media update for a patient key that matches nothing is ignored.
            var patient = GetByKey(lastMediaUpdatedArgs.PatientId);
            if (patient == null) return;

            patient.LatestMediaDate = lastMediaUpdatedArgs.LatestMediaDate;
            // Saving through Save applies validation and sends an update notification like any
            // other change.
            Save(patient);
        }

        private static PatientDto TrimId(PatientDto patient)
        {
            // Only trailing whitespace is removed, e.g. "A123  " becomes "A123"; a null CardId
            // stays null. Returning the same instance lets this serve as a Select projection.
            if (patient.CardId != null)
                patient.CardId = patient.CardId.TrimEnd();

            return patient;
        }

        private void UpdateDeletionTag(int patientId, bool markForDeletion)
        {
            var queryList = new AndQueryList();

            queryList.AddQueryEntry("Key", patientId, QueryOperator.Eq);

            // Deleted patients are included so a removal can find a patient already tagged as
            // deleted.
            var patientDto = Search(queryList, 0, 0, includeDeleted: true).SingleOrDefault();

            if (patientDto == null)
                return;

            // Tagging stamps the local current time; removing the tag clears both the date and the
            // flag.
            patientDto.DeletionDate = markForDeletion ? DateTime.Now : (DateTime?)null;
            patientDto.IsDeleted = markForDeletion;

            Save(patientDto);
        }

        private IEnumerable<PatientSaveResult> PerformSingleSaves(IEnumerable<PatientDto> patients)
        {
            return patients.Select(PerformSingleSave);
        }

        /// <summary>
        /// Saves one patient outside any shared batch. Whatever exception the save throws, the
        /// result carries the unsaved patient and the same duplicate/similar violation text.
        /// </summary>
        private PatientSaveResult PerformSingleSave(PatientDto patient)
        {
            var validationResult = new ValidationResult();
            PatientDto savedDto;

            try
            {
                savedDto = DoSave(patient);
            }
            catch (Exception)
            {
                savedDto = patient;
                validationResult.Violations.Add("Post validation failed - duplicate/similar patient already exists");
            }

            return new PatientSaveResult(savedDto, validationResult);
        }
        

        private PatientSaveResult GetPatientSaveResult(PatientDto p)
        {
            // Pairs the patient with the validation result computed by GetValidationResult.
            return new PatientSaveResult(p, GetValidationResult(p));
        }

        private ValidationResult GetValidationResult(PatientDto patient)
        {
            // Runs the batch validator on a single patient; the patient lands in either the valid
            // or the invalid set and that set's result is returned. If both sets were empty, First
            // would throw InvalidOperationException.
            var validator = new PatientsValidator(new[] { patient }, this);
            var result = validator.GetValidPatients().ToArray();

            if (result.Any())
            {
                return result.First().ValidationResult;
            }

            return validator.GetInvalidPatients().First().ValidationResult;
        }

        /// <summary>
        /// Declared async void, so exceptions cannot reach the caller; the catch logs any failure
        /// to build or publish the notification instead.
        /// </summary>
        private async void SendPatientNotificationAsync(PatientDto oldDto, PatientDto newDto, CrudCategory category)
        {
            try
            {
                var notification = new PatientNotification(ToCompactDto(oldDto), ToCompactDto(newDto));

                await _notificationSendingManager.PublishNotificationAsync(
                    new PublishCrudNotificationRequest(notification, category), default(CancellationToken)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Error($"Patient notification '{category}' could not be published", ex);
            }
        }

        private IEnumerable<PatientSaveResult> PerformSaveAll(IEnumerable<PatientDto> patients)
        {
            try
            {
                IList<PatientDto> savedPatients = null;

                DataRepository.InvokeInTransactionContext(() =>
                { 
                    // All patients are saved in one transaction; a nonzero Key loads the stored
                    // version for PatientModifiedUpdater, while Key 0 passes null as the old
                    // state.
                    savedPatients = DataRepository.SaveAll(patients.Select(p =>
                    {
                        PatientDto toSave = null;
                        if (p.Key != 0)
                            toSave = DataRepository.Load<PatientDto>(p.Key);
                        PatientModifiedUpdater.UpdatePatientModifiedIfNecessary(toSave, p);
                        return p;
                    }));
                });

                // Every patient saved in the batch gets an empty ValidationResult, which SaveAll
                // groups as success.
                return savedPatients.Select(p => new PatientSaveResult(p, new ValidationResult()));
            }
            catch (Exception)
            {
                // If the batch throws, each patient is retried alone, so one bad patient does not
                // fail the rest. The Select is lazy; these saves run when SaveAll's ToLookup
                // enumerates them.
                return PerformSingleSaves(patients);
            }
        }

        internal static PatientCompactDto ToCompactDto(PatientDto dto)
        {
            // Null maps to null, which is how an insert notification gets no old state.
            if (dto == null)
                return null;

            // Copies the notification fields; Sex becomes Gender and Birthplace becomes
            // BirthPlace.
            return new PatientCompactDto
            {
                Key = dto.Key,
                Guid = dto.Guid,
                IsDeleted = dto.IsDeleted,
                DeletionDate = dto.DeletionDate,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                CardId = dto.CardId,
                Gender = dto.Sex,
                InsuranceNumber = dto.InsuranceNumber,
                AttendingDoctorId = dto.AttendingDoctorId,
                BirthDate = dto.BirthDate,
                BirthPlace = dto.Birthplace,
                EntryDate = dto.EntryDate,
                IsCardIdExternal = dto.IsCardIdExternal,
                LatestMediaDate = dto.LatestMediaDate
            };
        }

        #endregion
    }
}
