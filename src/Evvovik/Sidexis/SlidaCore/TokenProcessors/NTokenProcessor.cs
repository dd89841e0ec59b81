/*
 * Turns N-Tokens into patient records: it creates a patient for each unknown card holder and
 * updates the stored record for each known one, then reports one result per token. Tokens with an
 * invalid card id are rejected before any database work. The valid ones are matched to database
 * patients, either by external id or internal card id, or by first name, last name and birth date
 * when the token has no id. The guids of the patients chosen for insert and update are kept in
 * instance fields, which `Process` reads to send one bulk-save notification after the valid tokens
 * are handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Types;

using Evvovik.Business.Slida.SidexisExecutionLogic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenValidation;
using Evvovik.Sidexis.SlidaCore.Tokens;
using ValidationResult = VelnoLin.Data.Services.Contracts.Base.ValidationResult;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    /// <summary>
    /// Contains the logic that processes N-Tokens.
    /// </summary>
    public class NTokenProcessor : ISlidaTokenProcessor<NToken>
    {
        private readonly ILogger _logger;
        private readonly IPatientDataService _patientDataService;
        private readonly INotificationSender _notificationSender;
        /// <summary>
        /// Wraps the injected user manager; used to look up dentists by last name and to create a
        /// new one when none matches.
        /// </summary>
        private readonly CachedUserManager _cachedUserManager;
        /// <summary>
        /// Set by `ProcessValidTokens` on every `Process` call and read right after by the bulk
        /// notification, so they only describe the most recent call.
        /// </summary>
        private Guid[] _newPatientGuids = new Guid[0];
        private Guid[] _changedPatientGuids = new Guid[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="NTokenProcessor" /> class.
        /// </summary>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="patientDataService">The patient data service.</param>
        /// <param name="fenterixUserManager">The user manager.</param>
        /// <param name="notificationSender">The notification sender.</param>
        public NTokenProcessor(ILoggerService loggerService, IPatientDataService patientDataService, IUserManager fenterixUserManager, INotificationSender notificationSender)
        {
            _logger = loggerService.GetLogger(GetType());
            _patientDataService = patientDataService;
            _cachedUserManager = new CachedUserManager(fenterixUserManager);
            _notificationSender = notificationSender;
        }

        /// <summary>
        /// Processes the specified N-Tokens.
        /// </summary>
        /// <param name="tokens">N-Tokens to process.</param>
        /// <returns>
        /// Returns a list of <see cref="TokenProcessResult" /> for all N-Tokens to indicate if the N-Token was proccessed.
        /// </returns>
        public IEnumerable<TokenProcessResult> Process(IEnumerable<NToken> tokens)
        {
            // Materialized once, so the validity check and the later `Except` see the same token
            // instances without enumerating the source twice.
            var enumNTokens = tokens as NToken[] ?? tokens.ToArray();
            _logger.Debug($"Starting to process '{enumNTokens.Length}' tokens.");

            // A token is invalid only when `BinaryTokenValidator` rejects its external card id;
            // such tokens never reach the database.
            var invalidTokens = enumNTokens
                .Where(t => !BinaryTokenValidator.IsValidCardId(t.IdData.ExternalCardId))
                .ToArray();

            // `Except` also drops repeats under `NToken`'s equality, so a token listed twice is
            // processed once.
            var validTokens = enumNTokens
                .Except(invalidTokens);

            // `ProcessValidTokens` runs its database work here, before the notification below.
            // That order matters because it sets the guid fields the notification reads. The
            // invalid-token part is a deferred `Select` and costs nothing until the caller
            // enumerates the results.
            var successfullyProcessedTokens = ProcessValidTokens(validTokens).Concat(ProcessInvalidTokens(invalidTokens));

            // Sent on every call, even when no patient was inserted or updated, in which case both
            // guid arrays are empty.
            _notificationSender.Inform(new PatientBulkSaveNotification(_newPatientGuids, _changedPatientGuids));

            return successfullyProcessedTokens;
        }

        private IEnumerable<TokenProcessResult> ProcessInvalidTokens(NToken[] invalidTokens)
        {
            if (invalidTokens.Any())
            {
                _logger.Warn($"Found {invalidTokens.Length} invalid n-tokens.");
            }

            // Builds one failed result per rejected token, naming the card id and the last name.
            // The `Select` is lazy and is evaluated when the caller enumerates the returned
            // sequence.
            return invalidTokens
                .Select(t => new TokenProcessResult
                {
                    Success = false,
                    Token = t,
                    Message = $"The card id {t.IdData.ExternalCardId} for patient {t.IdData.LastName} is not existing",
                });
        }

        private IEnumerable<TokenProcessResult> ProcessValidTokens(IEnumerable<NToken> validTokens)
        {
            // `ToArray` is required: `CreatePatientsWithTokens` is an iterator that calls
            // `Guid.NewGuid`, so enumerating it again would produce new patient objects with new
            // guids, and the `Except` below would then match nothing.
            var newPatientsWithTokens = CreatePatientsWithTokens(validTokens).ToArray();
            // Holds the token entries that have a matching database record. The next line treats
            // every other token entry as a new patient.
            var existingPatients = GetExistingPatientsWithTokens(newPatientsWithTokens).ToArray();
            var patientsToCreate = newPatientsWithTokens.Except(existingPatients).ToArray();

            var patientSaveResultsForInsert = InsertPatientsByNTokens(patientsToCreate);
            var patientSaveResultsForUpdate = UpdatePatientsByNTokens(existingPatients);

            var patientSaveResults = patientSaveResultsForInsert.Concat(patientSaveResultsForUpdate);
            // Holds the generated guids of every patient chosen for insert, taken from the input
            // array and not from the save results.
            _newPatientGuids = patientsToCreate.Select(p => p.Patient.Guid).ToArray();
            // Read after `UpdatePatientsByNTokens` has swapped each entry's `Patient` for its
            // database record, so these are the stored patients' guids and not the freshly
            // generated ones.
            _changedPatientGuids = existingPatients.Select(p => p.Patient.Guid).ToArray();

            return patientSaveResults;
        }

        /// <summary>
        /// Runs the update path for tokens that already have a database record. Any exception
        /// thrown here, including from the database or from `First` lookups, makes every token in
        /// the batch a failed result carrying the exception text.
        /// </summary>
        private IEnumerable<TokenProcessResult> UpdatePatientsByNTokens(PatientWithToken[] newPatientsWithTokens)
        {
            if (!newPatientsWithTokens.Any())
            {
                return Enumerable.Empty<TokenProcessResult>();
            }

            var processResults = new List<TokenProcessResult>();

            try
            {
                // Queries the database a second time with the same lookup that classified these
                // tokens as existing.
                var patientsInDb = FindPatientsInDb(newPatientsWithTokens).ToArray();
                // Edits the records in `patientsInDb` in place and saves the allowed ones. Records
                // the change check rejects come back in `UnsavedPatients` without being saved.
                var updatedPatientsWithTokens = UpdatePatients(patientsInDb, newPatientsWithTokens);

                // Points each token entry at its database record. This step must happen before the
                // results are built, because save results carry the database guid and
                // `CreateTokenProcessResult` pairs them with tokens by that guid. An entry with no
                // database match keeps its generated patient.
                newPatientsWithTokens.ForEach(pt =>
                {
                    var updatedPatient = GetUpdatedPatient(pt.Patient, patientsInDb);
                    if (updatedPatient != null)
                    {
                        pt.Patient = updatedPatient;
                    }
                });

                _logger.Debug($"Updated {patientsInDb.Count()} patients");

                // Saved and unsaved results are appended separately, so the result order follows
                // save outcome and not token order.
                processResults.AddRange(CreateTokenProcessResult(updatedPatientsWithTokens.SavedPatients, newPatientsWithTokens));
                processResults.AddRange(CreateTokenProcessResult(updatedPatientsWithTokens.UnsavedPatients, newPatientsWithTokens));
            }
            catch (Exception ex)
            {
                _logger.Error($"An error occurred when updating {newPatientsWithTokens.Count()} patients", ex);

                processResults.AddRange(newPatientsWithTokens.Select(p => new TokenProcessResult
                {
                    Success = false,
                    Token = p.Token,
                    Message = $"Could not update patient due to: '{ex}'"
                }));
            }

            return processResults;
        }

        /// <summary>
        /// Runs the insert path. It has the same all-or-nothing failure handling as the update
        /// path: an exception turns every patient in the batch into a failed result.
        /// </summary>
        private IEnumerable<TokenProcessResult> InsertPatientsByNTokens(PatientWithToken[] patientsToCreate)
        {
            if (!patientsToCreate.Any())
            {
                return Enumerable.Empty<TokenProcessResult>();
            }

            var processResults = new List<TokenProcessResult>();

            try
            {
                var patientsWithSaveResults = InsertPatients(patientsToCreate);

                _logger.Debug($"Created {patientsToCreate.Count()} patients");
                processResults.AddRange(CreateTokenProcessResult(patientsWithSaveResults.SavedPatients, patientsToCreate));
                processResults.AddRange(CreateTokenProcessResult(patientsWithSaveResults.UnsavedPatients, patientsToCreate));
            }
            catch (Exception ex)
            {
                _logger.Error($"An error occurred when inserting {patientsToCreate.Count()} patients", ex);

                processResults.AddRange(patientsToCreate.Select(p => new TokenProcessResult
                {
                    Success = false,
                    Token = p.Token,
                    Message = $"Could not insert patient due to: '{ex}'"
                }));
            }

            return processResults;
        }

        /// <summary>
        /// Pairs each save result with its token by patient guid and copies the validation success
        /// flag and text. `First` throws when no token patient has that guid, and the caller's
        /// catch block turns that into batch-wide failures.
        /// </summary>
        private static IEnumerable<TokenProcessResult> CreateTokenProcessResult(IEnumerable<PatientSaveResult> patientSaveResults, PatientWithToken[] originalPatientsAndTheirTokens)
        {
            foreach (var patientSaveResult in patientSaveResults)
            {
                var patientToken = originalPatientsAndTheirTokens.First(ptc => ptc.Patient.Guid == patientSaveResult.Patient.Guid);

                yield return new TokenProcessResult
                {
                    Success = patientSaveResult.ValidationResult.Success,
                    Token = patientToken.Token,
                    Message = $"{patientSaveResult.ValidationResult}"
                };
            }
        }

        /// <summary>
        /// Splits the database records into rejected and allowed changes, applies token data to the
        /// allowed ones, saves them, and merges the rejections into the unsaved list.
        /// </summary>
        private PatientSaveResults UpdatePatients(PatientDto[] patientsInDb, PatientWithToken[] newPatientsWithTokens)
        {
            // Each database record is checked by `ChangeValidation` against the data of its
            // matching token.
            var patientsNotAllowedToModify = GetPatientsNotAllowedToModify(patientsInDb, newPatientsWithTokens).ToArray();
            var patientsAllowedToModify = patientsInDb.Except(patientsNotAllowedToModify).ToArray();
            var updatableAndInsertedPatients = UpdatePatientProperties(patientsAllowedToModify, newPatientsWithTokens);

            // Only the allowed records are passed to `SaveAll`; the rejected ones keep their
            // pre-token values and are never written.
            var saveResults = _patientDataService.SaveAll(updatableAndInsertedPatients);

            // Rejected records get a synthetic save result, so their tokens still receive a
            // failure message.
            var unsavedPatientSaveResults = patientsNotAllowedToModify.Select(CreateInvalidCombinationOfChangesResult());

            var unsavedPatients = new List<PatientSaveResult>();
            unsavedPatients.AddRange(saveResults.UnsavedPatients);
            unsavedPatients.AddRange(unsavedPatientSaveResults);

            return new PatientSaveResults(saveResults.SavedPatients, unsavedPatients);
        }

        /// <summary>
        /// Tokens that carry an external patient id are looked up by id. Tokens without one fall
        /// back to a name and birth-date lookup.
        /// </summary>
        private IEnumerable<PatientDto> FindPatientsInDb(PatientWithToken[] patients)
        {
            var patientsForIdSearch = patients.Where(p => !string.IsNullOrEmpty(p.Patient.ExternalPatientId)).ToArray();
            var patientsForNameSearch = patients.Where(p => string.IsNullOrEmpty(p.Patient.ExternalPatientId)).ToArray();

            var foundPatientsById = SearchPatientsById(patientsForIdSearch.Select(pt => pt.Patient).ToArray()).ToArray();
            var foundPatientsByName = SearchPatientsByName(patientsForNameSearch.Select(pt => pt.Patient).ToArray()).ToArray();

            return foundPatientsById.Concat(foundPatientsByName);
        }

        private IEnumerable<PatientWithToken> GetMatchingPatientsWithTokens(
            PatientDto patientFromDb,
            PatientWithToken[] allPatientsWithTokens)
        {
            // First tries an id match, where the token's external id equals either the database
            // external id or the database internal card id. Several tokens can match one record.
            var nearestMatchingPatients = allPatientsWithTokens
                .Where(pt => pt.Patient.ExternalPatientId == patientFromDb.ExternalPatientId || pt.Patient.ExternalPatientId == patientFromDb.InternalCardId)
                .ToList();
            if (nearestMatchingPatients.Any())
            {
                return nearestMatchingPatients;
            }

            // `CurrentCultureIgnoreCase` reads the thread culture, so German is set for the name
            // comparison; for example "Müller" and "MÜLLER" compare equal. The original culture is
            // put back afterwards.
            var originalCultureInfo = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");

            nearestMatchingPatients = allPatientsWithTokens
            .Where(pt =>
                    string.Equals(pt.Patient.FirstName, patientFromDb.FirstName, StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(pt.Patient.LastName, patientFromDb.LastName, StringComparison.CurrentCultureIgnoreCase)
                    && pt.Patient.BirthDate == patientFromDb.BirthDate)
            .ToList();

            Thread.CurrentThread.CurrentCulture = originalCultureInfo;
            return nearestMatchingPatients;
        }

        /// <summary>
        /// Single-result form of `GetMatchingPatientsWithTokens`, using the same id-then-name rules
        /// but returning the first match.
        /// </summary>
        private PatientWithToken GetMatchingPatientWithToken(PatientDto patientFromDb, PatientWithToken[] allPatientsWithTokens)
        {
            var patientWithToken = allPatientsWithTokens.FirstOrDefault(pt => pt.Patient.ExternalPatientId == patientFromDb.ExternalPatientId || pt.Patient.ExternalPatientId == patientFromDb.InternalCardId);
            if (patientWithToken != null)
            {
                return patientWithToken;
            }

            var originalCultureInfo = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            // `First` throws when neither the id nor the name and birth date match. In the update
            // path that exception fails the whole batch.
            patientWithToken = allPatientsWithTokens.First(
                pt => string.Equals(pt.Patient.FirstName, patientFromDb.FirstName, StringComparison.CurrentCultureIgnoreCase)
                      && string.Equals(pt.Patient.LastName, patientFromDb.LastName, StringComparison.CurrentCultureIgnoreCase)
                      && pt.Patient.BirthDate == patientFromDb.BirthDate);
            Thread.CurrentThread.CurrentCulture = originalCultureInfo;
            return patientWithToken;
        }

        /// <summary>
        /// Finds the database record for one token patient, or returns null when there is none. It
        /// passes the German culture to `string.Compare` directly instead of changing the thread
        /// culture.
        /// </summary>
        private PatientDto GetUpdatedPatient(PatientDto patientForUpdate, PatientDto[] allUpdatedPatients)
        {
            // Id match: the token's external id equals the record's external id or its internal
            // card id.
            var patient = allUpdatedPatients.FirstOrDefault(p => p.ExternalPatientId == patientForUpdate.ExternalPatientId || p.InternalCardId == patientForUpdate.ExternalPatientId);
            var germanCulture = CultureInfo.GetCultureInfo("de-DE");
            return patient ?? allUpdatedPatients.FirstOrDefault(p => string.Compare(p.FirstName, patientForUpdate.FirstName, germanCulture, CompareOptions.IgnoreCase) == 0 && string.Compare(p.LastName, patientForUpdate.LastName, germanCulture, CompareOptions.IgnoreCase) == 0 && p.BirthDate == patientForUpdate.BirthDate);
        }

        /// <summary>
        /// Returns wether the patient at the current index is allowed to be updated with the token at the current index. <see cref="ChangeValidation.CombinationOfChangesIsAllowed(PatientInfo, PatientInfo, bool)"/>.
        /// </summary>
        /// <param name="patientsFromDb">Patients that are already existing.</param>
        /// <param name="existingPatients">Patients to update whitch also contain the token data belonging to the patients.</param>
        /// <returns>A list of patients which aren't allowed to modify.</returns>
        private IEnumerable<PatientDto> GetPatientsNotAllowedToModify(
            IEnumerable<PatientDto> patientsFromDb,
            PatientWithToken[] existingPatients)
        {
            // Collects every database record whose change, from stored data to token data,
            // `ChangeValidation` rejects. The final `false` argument is passed as is.
            var patientsNotAllowedToModify = new List<PatientDto>();

            foreach (var patientDto in patientsFromDb)
            {
                var patientWithToken = GetMatchingPatientWithToken(patientDto, existingPatients);

                bool allowed = ChangeValidation.CombinationOfChangesIsAllowed(
                    patientDto.ToPatientInfo(),
                    patientWithToken.Patient.ToPatientInfo(),
                    false);

                if (!allowed)
                {
                    patientsNotAllowedToModify.Add(patientDto);
                }
            }

            return patientsNotAllowedToModify;
        }

        /// <summary>
        /// Creates an PatientSaveResult that the combination of changes is not allowed.
        /// </summary>
        /// <returns>An PatientSaveResult of a PatientDto with an ValidationResult that the combination of changes is not allowed.</returns>
        private static Func<PatientDto, PatientSaveResult> CreateInvalidCombinationOfChangesResult()
        {
            // Returned as a delegate so it can be used directly in `Select`. Each call builds a
            // fresh `ValidationResult` with the single violation message.
            return p =>
            {
                var validationResult = new ValidationResult
                {
                    Violations =
                    {
                        "Combination of changes is not allowed."
                    }
                };

                return new PatientSaveResult(p, validationResult);
            };
        }

        /// <summary>
        /// Changes the given database records in place and returns the same array, so the caller's
        /// `patientsInDb` already holds the new values.
        /// </summary>
        private IEnumerable<PatientDto> UpdatePatientProperties(
            PatientDto[] patientsInDb,
            PatientWithToken[] patientsWithTokens)
        {
            foreach (var databasePatient in patientsInDb)
            {
                var patientWithToken = GetMatchingPatientWithToken(databasePatient, patientsWithTokens);

                // Runs for every matched record. Tokens with an external id overwrite both names
                // just below, so this has a lasting effect only for tokens matched by name.
                ReplaceSzInPatientNames(databasePatient, patientWithToken.Token);

                // Only tokens with an external id copy names, birth date, sex and attending
                // doctor. Records matched by name and birth date keep their stored values.
                if (!string.IsNullOrEmpty(patientWithToken.Patient.ExternalPatientId))
                {
                    databasePatient.FirstName = patientWithToken.Patient.FirstName;
                    databasePatient.LastName = patientWithToken.Patient.LastName;
                    databasePatient.BirthDate = patientWithToken.Patient.BirthDate;
                    databasePatient.Sex = patientWithToken.Patient.Sex;
                    databasePatient.AttendingDoctorId = patientWithToken.Patient.AttendingDoctorId;

                    // When the record was matched through its internal card id, the id moves over.
                    // For example, a record with internal card id "A" matched by token id "A" ends
                    // up with external id "A" and an empty internal card id.
                    if (!patientWithToken.Patient.ExternalPatientId.Equals(databasePatient.ExternalPatientId))
                    {
                        databasePatient.InternalCardId = string.Empty;
                        databasePatient.ExternalPatientId = patientWithToken.Patient.ExternalPatientId;
                    }
                }
            }

            return patientsInDb;
        }

        private PatientSaveResults InsertPatients(PatientWithToken[] patientsToCreate)
        {
            // Stamps every new patient with the local current time before the single bulk save.
            patientsToCreate.ForEach(p => p.Patient.EntryDate = DateTime.Now);

            return _patientDataService.SaveAll(patientsToCreate.Select(pt => pt.Patient));
        }

        /// <summary>
        /// An iterator: each enumeration creates new patients with new guids, so callers must
        /// materialize it once.
        /// </summary>
        private IEnumerable<PatientWithToken> CreatePatientsWithTokens(
            IEnumerable<NToken> tokens)
        {
            foreach (var token in tokens)
            {
                var patient = CreatePatient(token);

                yield return new PatientWithToken
                {
                    Patient = patient,
                    Token = token
                };
            }
        }

        /// <summary>
        /// Maps the token's id data to a new patient with a fresh guid. The token's external card
        /// id becomes the patient's external id.
        /// </summary>
        private PatientDto CreatePatient(INToken token)
        {
            var patientInfo = token.IdData.ToPatientInfo();

            // `TryGetAttendingDoctorKey` can save a new user as a side effect of building this
            // object.
            var patient = new PatientDto
            {
                Guid = Guid.NewGuid(),
                FirstName = patientInfo.FirstName,
                LastName = patientInfo.LastName,
                BirthDate = patientInfo.BirthDate,
                ExternalPatientId = patientInfo.ExternalCardId,
                InternalCardId = patientInfo.InternalCardId,
                AttendingDoctorId = TryGetAttendingDoctorKey(token),
                Sex = GenderConverter.Convert(token.Sex)
            };

            return patient;
        }

        /// <summary>
        /// Resolves the token's permanent dentist to a user key. A blank name gives null. No user
        /// with that last name creates a new user and returns its key. Exactly one match returns
        /// that user's key. Several matches return null because the name is ambiguous.
        /// </summary>
        private int? TryGetAttendingDoctorKey(INToken token)
        {
            if (string.IsNullOrWhiteSpace(token.PermanentDentist))
            {
                return null;
            }

            var allUsers = _cachedUserManager.GetAllUsers();
            // The last-name comparison ignores case under the thread's current culture.
            var matchingUsers = allUsers.Where(d => string.Equals(d.LastName, token.PermanentDentist, StringComparison.CurrentCultureIgnoreCase)).ToArray();

            if (!matchingUsers.Any())
            {
                return CreateAttendingDoctor(token).Key;
            }

            return matchingUsers.Count() > 1
                ? (int?)null
                : matchingUsers.First().Key;
        }

        /// <summary>
        /// `Distinct` keeps a token entry once, even when several database records match it.
        /// </summary>
        private IEnumerable<PatientWithToken> GetExistingPatientsWithTokens(PatientWithToken[] patientsWithTokens)
        {
            var patientsInDatabase = FindPatientsInDb(patientsWithTokens);

            // Returns token entries, not database records, so the caller can subtract them from
            // the full token list.
            return patientsInDatabase
                .SelectMany(p => GetMatchingPatientsWithTokens(p, patientsWithTokens))
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Searches the external id field first. Patients not found there are searched again in the
        /// internal card id field, still using their external id value.
        /// </summary>
        private IEnumerable<PatientDto> SearchPatientsById(PatientDto[] patients)
        {
            var foundPatients = SearchPatients(patients, "ExternalPatientId", p => p.ExternalPatientId).ToArray();
            // Keeps only the patients whose external id appeared in none of the first search's
            // results.
            var patientsNotFoundById = patients
                .Where(p => foundPatients.All(f => f.ExternalPatientId != p.ExternalPatientId))
                .ToArray();

            return foundPatients.Concat(SearchPatients(patientsNotFoundById, "InternalCardId", p => p.ExternalPatientId));
        }

        /// <summary>
        /// Builds one OR query with a `key = value` entry per patient. An empty input returns no
        /// results without querying.
        /// </summary>
        private IEnumerable<PatientDto> SearchPatients(PatientDto[] patients, string key, Func<PatientDto, string> getPropertyValueFunc)
        {
            if (!patients.Any())
            {
                return Enumerable.Empty<PatientDto>();
            }

            // All entries go into one `OrQueryList`, so the database is queried once however many
            // patients there are.
            var querySearchByExternalId = new OrQueryList();
            foreach (var patient in patients)
            {
                querySearchByExternalId.AddQueryEntry(key, getPropertyValueFunc(patient));
            }

            return _patientDataService.SearchPatients(querySearchByExternalId, 0, 0, false);
        }

        /// <summary>
        /// Searches for the patient in the database by we don't have any id so we search if there's a patient with the same name and birthdate.
        /// It is necessary to bypass the internalCardId, because if we don't have any id we also don't have any internal card id as well.
        /// </summary>
        /// <param name="patients">The list of patients to search by there names.</param>
        /// <returns>A list of found patients in the database with the same name, birthdate and without ids.</returns>
        private IEnumerable<PatientDto> SearchPatientsByName(PatientDto[] patients)
        {
            // Callers can pass an empty array when every token has an id; returning early avoids
            // an empty query.
            if (!patients.Any())
            {
                return Enumerable.Empty<PatientDto>();
            }

            // Fetches candidates by last name only. The exact name and birth-date check happens in
            // memory below.
            var patientsByLastName = GetPatientsByLastName(patients);

            // Keeps only records with neither an external id nor an internal card id. A record
            // that already has an id is therefore never matched by name.
            var foundPatientsByName = patientsByLastName
                .Where(p => string.IsNullOrEmpty(p.ExternalPatientId) && string.IsNullOrEmpty(p.InternalCardId))
                .Where(p =>
                {
                    // The culture is switched around each comparison, so German case rules apply
                    // while the thread culture is left as it was.
                    var originalCultureInfo = Thread.CurrentThread.CurrentCulture;
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");

                    var detectedPatient = patients.Any(x =>
                         string.Equals(p.LastName, x.LastName, StringComparison.CurrentCultureIgnoreCase) &&
                         string.Equals(p.FirstName, x.FirstName, StringComparison.CurrentCultureIgnoreCase) &&
                         p.BirthDate == x.BirthDate);

                    Thread.CurrentThread.CurrentCulture = originalCultureInfo;
                    return detectedPatient;
                })
                .ToArray();
            return foundPatientsByName;
        }

        /// <summary>
        /// Runs one OR query over all the last names. Callers guarantee the input is not empty.
        /// </summary>
        private IEnumerable<PatientDto> GetPatientsByLastName(PatientDto[] patients)
        {
            var queryGetPatientsByName = new OrQueryList();
            foreach (var patient in patients)
            {
                queryGetPatientsByName.AddQueryEntry("LastName", patient.LastName);
            }

            return _patientDataService.SearchPatients(queryGetPatientsByName, 0, 0, false);
        }

        /// <summary>
        /// Creates and saves an active user whose last name is the token's permanent-dentist text.
        /// It sets no other name fields.
        /// </summary>
        private IUserModel CreateAttendingDoctor(INToken token)
        {
            var newUserModel = _cachedUserManager.CreateUserModel();

            newUserModel.LastName = token.PermanentDentist;
            newUserModel.IsActive = true;
            // A one-element role array holding the default value of `RoleNames`.
            newUserModel.Roles = new RoleNames[1];
            
            _cachedUserManager.Save(newUserModel);

            return newUserModel;
        }

        /// <summary>
        /// Replaces the ß with ss in the piece to change, if the file piece is exactly the same in ß and ss format.
        /// </summary>
        /// <param name="patientToUpdate">
        /// The patient which is changed by the token and
        /// in which the ß have to be replaced.</param>
        /// <param name="token">The token which is to check for the first and last names to change.</param>
        private void ReplaceSzInPatientNames(PatientDto patientToUpdate, INToken token)
        {
            // Continues only if the stored first name has "ß" and the token's first name has "ss",
            // or if the same holds for the last names; otherwise nothing changes.
            if (!patientToUpdate.FirstName.Contains("ß") || !token.IdData.FirstName.Contains("ss"))
            {
                if (!patientToUpdate.LastName.Contains("ß") || !token.IdData.LastName.Contains("ss"))
                {
                    return;
                }
            }

            // Both names are converted together. For example, stored "Strauß" becomes "Strauss",
            // and a name without "ß" stays the same.
            var firstNamChangedWithSsInsteadOfSz = patientToUpdate.FirstName.Replace("ß", "ss");
            var lastNameChangedWithSsInsteadOfSz = patientToUpdate.LastName.Replace("ß", "ss");

            // The change is applied only when both converted names equal the token's names
            // ordinally. Stored "Strauß"/"Jörg" with token "Strauss"/"Jörg" is updated, but any
            // other difference, including letter case, leaves both names untouched.
            if (string.CompareOrdinal(firstNamChangedWithSsInsteadOfSz, token.IdData.FirstName) != 0
                || string.CompareOrdinal(lastNameChangedWithSsInsteadOfSz, token.IdData.LastName) != 0)
            {
                return;
            }

            patientToUpdate.FirstName = firstNamChangedWithSsInsteadOfSz;
            patientToUpdate.LastName = lastNameChangedWithSsInsteadOfSz;
        }
    }
}
