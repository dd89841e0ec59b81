/*
 * Sorts a batch of patient DTOs into inserts and updates, checks each one, and reports the results
 * as valid or invalid. The constructor splits the batch with DataServiceHelpers.IsToBeInserted.
 * The first call to either getter validates the batch once and caches the result. Inserts that
 * repeat an earlier insert are failed as duplicates. The other inserts, and all updates, go
 * through field checks that add the failing property name to Violations. Updates are also compared
 * with persisted patients fetched by guid from the legacy data service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Equality;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.PatientManagement
{
	internal class PatientsValidator
	{
		private readonly IList<PatientDto> _patientsToInsert;
		private readonly IList<PatientDto> _patientsToUpdate;
		private readonly ILegacyPatientDataService _legacyPatientDataService;

		/// <summary>
		/// Holds both passing and failing entries, despite its name, and stays null until the first
		/// getter call.
		/// </summary>
		private IList<ValidatedPatient> _validPatients;

		public PatientsValidator(PatientDto[] patients, ILegacyPatientDataService legacyPatientDataService)
		{
			_legacyPatientDataService = legacyPatientDataService;

			_patientsToInsert = patients.Where(DataServiceHelpers.IsToBeInserted).ToList();
			// Every patient not picked for insert becomes an update; Except also yields only
			// distinct elements under the DTO's default equality.
			_patientsToUpdate = patients.Except(_patientsToInsert).ToList();
		}

		public IEnumerable<ValidatedPatient> GetValidPatients()
		{
			if (_validPatients == null)
			{
				_validPatients = GetValidatedPatients().ToList();
			}
			// Both getters filter the same cached list, so validation runs at most once per
			// instance.
			return _validPatients.Where(validatedPatient => validatedPatient.ValidationResult.Success);
		}

		public IEnumerable<ValidatedPatient> GetInvalidPatients()
		{
			if (_validPatients == null)
			{
				_validPatients = GetValidatedPatients().ToList();
			}
			return _validPatients.Where(validatedPatient => !validatedPatient.ValidationResult.Success);
		}

		/// <summary>
		/// Duplicates get one fixed message and skip all field checks.
		/// </summary>
		private static ValidatedPatient CreateDuplicateValidatedPatient(object duplicatePatient) =>
			new ValidatedPatient
			{
				Patient = (PatientDto)duplicatePatient,
				ValidationResult = new ValidationResult
				{
					Violations = { "Patient already exists - can not insert duplicate" }
				}
			};

		private IList<ValidatedPatient> GetValidatedPatients()
        {
            var patientsWithSameCardId = GetPatientsWithSameCardId(_patientsToInsert);
            // The comparer is by reference, so only the exact instances already flagged are
            // removed, whatever equality PatientDto defines.
            var patientsWithSameNameAndBirthday = GetPatientsWithSameNameBirthday(_patientsToInsert.Except(patientsWithSameCardId, ReferenceEqualityComparer<PatientDto>.Default));

            var duplicates = patientsWithSameCardId.Concat(patientsWithSameNameAndBirthday).ToList();
            var patientDuplicates = duplicates.Select(CreateDuplicateValidatedPatient);

			// For example, with inserts A, B and C where B repeats A's card id, B becomes a
			// duplicate failure while A and C get the insert checks.
			var patientsToInsertWithoutDuplicates = _patientsToInsert.Except(duplicates, ReferenceEqualityComparer<PatientDto>.Default);
			var insertValidatedPatients = patientsToInsertWithoutDuplicates.Select(CreateInsertValidatedPatient);
			IEnumerable<ValidatedPatient> updateValidatedPatients = Enumerable.Empty<ValidatedPatient>();

			if (_patientsToUpdate.Any())
			{
                // Queries by the guid of every patient in the batch; the key and guid checks in
                // CreateUpdateValidatedPatient test updates against this result.
                var existingPatients = GetPersistedPatientsByGuid(_patientsToInsert.Concat(_patientsToUpdate));

				updateValidatedPatients = _patientsToUpdate.Select(patientDto => CreateUpdateValidatedPatient(patientDto, existingPatients));
			}

			// Results come in a fixed order: duplicates, then inserts, then updates.
			return patientDuplicates.Concat(insertValidatedPatients).Concat(updateValidatedPatients).ToList();
		}

		/// <summary>
		/// Every check runs and violations pile up. The key and guid are each matched against any
		/// persisted patient, not necessarily the same record.
		/// </summary>
		private ValidatedPatient CreateUpdateValidatedPatient(PatientDto patient, IList<PatientDto> existingPatients)
		{
			var validatedPatient = new ValidatedPatient {Patient = patient, ValidationResult = new ValidationResult()};

			ValidateGuidNotEmpty(validatedPatient);
			EnsurePatientWithKeyExists(existingPatients, validatedPatient);
			EnsurePatientWithGuidExists(existingPatients, validatedPatient);
			ValidateNamesAreValid(validatedPatient);
			ValidateCardIdOrBirthDataGiven(validatedPatient);

			return validatedPatient;
		}

		/// <summary>
		/// An insert must not carry a key yet, so any nonzero Key is a violation.
		/// </summary>
		private ValidatedPatient CreateInsertValidatedPatient(PatientDto patient)
		{
			var validatedPatient = new ValidatedPatient {Patient = patient, ValidationResult = new ValidationResult()};

			ValidateGuidNotEmpty(validatedPatient);
			ValidateKeyIsNotAssigned(validatedPatient);
			ValidateNamesAreValid(validatedPatient);
			ValidateCardIdOrBirthDataGiven(validatedPatient);

			return validatedPatient;
		}

		/// <summary>
		/// Only patients with no card id are compared by names and birth date. The first of each
		/// group is kept and the rest are flagged. For example, "Ann Smith" and "ann smith", both
		/// born on the same day, form one group and the second is flagged.
		/// </summary>
		private IList<PatientDto> GetPatientsWithSameNameBirthday(IEnumerable<PatientDto> patients)
        {
	        return patients
		        .Where(patient => string.IsNullOrEmpty(patient.CardId))
		        .GroupBy(patientDto => new PatientNameAndBirthdayIdentification(patientDto.FirstName, patientDto.LastName, patientDto.BirthDate))
		        .Where(grouping => grouping.Count() > 1)
		        .SelectMany(grouping => grouping.Skip(1))
		        .ToList();
        }

		/// <summary>
		/// Card ids are grouped ignoring case, so "ab12" and "AB12" match. The first entry of each
		/// group is kept and the later ones are flagged.
		/// </summary>
		private IList<PatientDto> GetPatientsWithSameCardId(IEnumerable<PatientDto> patients)
        {
	        return patients
				.Where(patientDto => !string.IsNullOrEmpty(patientDto.CardId))
				.GroupBy(patientDto => patientDto.CardId, StringComparer.InvariantCultureIgnoreCase)
				.Where(patientDtoGroup => patientDtoGroup.Count() > 1)
				.SelectMany(patientDtoGroup => patientDtoGroup.Skip(1))
				.ToList();
		}

		private IList<PatientDto> GetPersistedPatientsByGuid(IEnumerable<PatientDto> patients)
		{
			var queryList = new OrQueryList();

			// Adds one OR entry per guid, so the search matches any patient whose guid is in the
			// batch.
			patients.ForEach(patientDto => queryList.AddQueryEntry(nameof(PatientDto.Guid), patientDto.Guid));

			// The search is capped at the value passed here, which is the number of guids looked
			// up, so every existing patient can come back.
			return _legacyPatientDataService.SearchPatients(queryList, patients.Count(), 0, true);
		}

		private void ValidateGuidNotEmpty(ValidatedPatient validatedPatient)
		{
			if (validatedPatient.Patient.Guid == Guid.Empty)
			{
				validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.Guid));
			}
		}

		private void ValidateKeyIsNotAssigned(ValidatedPatient validatedPatient)
		{
			if (validatedPatient.Patient.Key != 0)
			{
				validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.Key));
			}
		}

		private void ValidateNamesAreValid(ValidatedPatient validatedPatient)
		{
			if (string.IsNullOrWhiteSpace(validatedPatient.Patient.FirstName))
			{
				validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.FirstName));
			}

			if (string.IsNullOrWhiteSpace(validatedPatient.Patient.LastName))
			{
				validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.LastName));
			}
		}

        /// <summary>
        /// A given birth date must fall between 1880-01-01 and now, and then no card id is needed.
        /// With no birth date, a non-blank card id is required, or both BirthDate and CardId are
        /// reported.
        /// </summary>
        private void ValidateCardIdOrBirthDataGiven(ValidatedPatient validatedPatient)
        {
            DateTime? birthDate = validatedPatient.Patient.BirthDate;
            if (birthDate != null)
            {
                DateTime virtualBirthday = new DateTime(1880, 1, 1);
                // DateTime.Now is local time, so the upper bound follows the machine's clock and
                // time zone.
                if (birthDate < virtualBirthday || birthDate > DateTime.Now)
                {
                    validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.BirthDate));
                }
                return;
            }

            var hasValidCardId = !string.IsNullOrWhiteSpace(validatedPatient.Patient.CardId);

            if (!hasValidCardId)
            {
                validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.BirthDate));
                validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.CardId));
            }
        }

		private void EnsurePatientWithKeyExists(IEnumerable<PatientDto> existingPatients, ValidatedPatient validatedPatient)
		{
			// All returns true on an empty list, so with no persisted patients every update gets a
			// Key violation.
			if (existingPatients.All(patientDto => patientDto.Key != validatedPatient.Patient.Key))
			{
				validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.Key));
			}
		}

		private void EnsurePatientWithGuidExists(IEnumerable<PatientDto> existingPatients, ValidatedPatient validatedPatient)
		{
			// As with the key check, an empty list of persisted patients yields a Guid violation.
			if (existingPatients.All(patientDto => patientDto.Guid != validatedPatient.Patient.Guid))
			{
				validatedPatient.ValidationResult.Violations.Add(nameof(PatientDto.Guid));
			}
		}

		/// <summary>
		/// Grouping key for the duplicate check. It treats names as equal ignoring case and birth
		/// dates as equal only when they match exactly, with null equal to null.
		/// </summary>
		private sealed class PatientNameAndBirthdayIdentification : IEquatable<PatientNameAndBirthdayIdentification>
		{
			private readonly string _firstName;
			private readonly string _lastName;
			private readonly DateTime? _birthDate;

			public PatientNameAndBirthdayIdentification(string firstName, string lastName, DateTime? birthDate)
			{
				_firstName = firstName;
				_lastName = lastName;
				_birthDate = birthDate;
			}

			private string FirstName => _firstName;

			private string LastName => _lastName;

			private DateTime? BirthDate => _birthDate;

			public bool Equals(PatientNameAndBirthdayIdentification other)
			{
				// The same instance is equal to itself before any field is compared.
				if (ReferenceEquals(this, other))
				{
					return true;
				}

				if (other == null)
				{
					return false;
				}

				if (!string.Equals(FirstName, other.FirstName, StringComparison.InvariantCultureIgnoreCase))
				{
					return false;
				}

				if (!string.Equals(LastName, other.LastName, StringComparison.InvariantCultureIgnoreCase))
				{
					return false;
				}

				return BirthDate == other.BirthDate;
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(this, obj))
				{
					return true;
				}

				return obj is PatientNameAndBirthdayIdentification patientNameAndBirthdayIdentification &&
				Equals(patientNameAndBirthdayIdentification);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// Names are hashed with the same case-insensitive comparer used in Equals, so
					// keys that compare equal hash the same. Unchecked lets the multiply by 397
					// wrap on overflow instead of throwing.
					int hashCode = FirstName != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(FirstName) : 0;
					hashCode = (hashCode * 397) ^ (LastName != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(LastName) : 0);
					hashCode = (hashCode*397) ^ BirthDate.GetHashCode();
					return hashCode;
				}
			}
		}
	}
}
