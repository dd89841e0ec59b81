/*
 * Checks a compact patient record against field rules and builds a predicate that finds another
 * stored patient with the same identity. Validate lazily yields one impediment for each rule that
 * fails. The expression method matches candidates by card id, or, when both card ids are null, by
 * first name, last name and birth date. The two methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;

namespace VelnoLin.Data.PatientManagement
{
	public static class PatientCompactValidator
	{
		public static IEnumerable<Impediment> Validate(PatientCompactDto patient)
		{
			// Because this is an iterator, the null check runs only when enumeration starts, not
			// when Validate is called.
			if (patient == null)
				throw new ArgumentNullException(nameof(patient));

			// Whitespace-only names count as missing. The length limit applies only to present
			// names, so a 33-character first name yields FirstNameTooLong.
			if (string.IsNullOrWhiteSpace(patient.FirstName))
				yield return BasicPatientManagementImpediments.FirstNameMissing;
			else if (patient.FirstName.Length > 32)
				yield return BasicPatientManagementImpediments.FirstNameTooLong;

			if (string.IsNullOrWhiteSpace(patient.LastName))
				yield return BasicPatientManagementImpediments.LastNameMissing;
			else if (patient.LastName.Length > 32)
				yield return BasicPatientManagementImpediments.LastNameTooLong;

			// A null birth date passes both checks, since the lifted comparison with DateTime.Now
			// is false.
			if (patient.BirthDate.HasValue && patient.BirthDate.Value < new DateTime(1880, 1, 1))
				yield return BasicPatientManagementImpediments.InvalidBirthDate;
			else if (patient.BirthDate > DateTime.Now)
				yield return BasicPatientManagementImpediments.InvalidBirthDate;

			// At least one of birth date or card id must be given.
			if (!patient.BirthDate.HasValue && string.IsNullOrWhiteSpace(patient.CardId))
				yield return BasicPatientManagementImpediments.CardIdOrBirthDateRequired;

			// Trailing spaces are checked only when there is no birth date, so "A12 " fails
			// without a birth date but passes with one.
			if (!patient.BirthDate.HasValue && !string.IsNullOrWhiteSpace(patient.CardId) && !patient.CardId.Equals(patient.CardId.TrimEnd()))
				yield return BasicPatientManagementImpediments.CardIdMustNotContainTrailingSpaces;

			var tempTime = patient.EntryDate;
			// An unset entry date stays at DateTime.MinValue, so it is reported here.
			if (tempTime.Equals(DateTime.MinValue))
				yield return BasicPatientManagementImpediments.InvalidEntryDate;
		}

		public static Expression<Func<PatientCompactDto, bool>> GetDoesOtherPatientWithSameIdentityExistExpression(PatientCompactDto patient)
		{
			if (patient == null)
				throw new ArgumentNullException(nameof(patient));

			var parameter = Expression.Parameter(typeof(PatientCompactDto), "dbPatient");

			// The first condition requires a different Key, which keeps the patient from matching
			// itself. Requiring a non-null stored card id keeps the first branch from matching
			// records that have no card id.
			return Expression.Lambda<Func<PatientCompactDto, bool>>(
				Expression.AndAlso(
					Expression.NotEqual(
						Expression.Property(parameter, nameof(DtoBase.Key)),
						Expression.Property(Expression.Constant(patient), nameof(DtoBase.Key))
					),

					Expression.OrElse(
						Expression.AndAlso(
							Expression.NotEqual(Expression.Property(parameter, nameof(PatientCompactDto.CardId)), Expression.Constant(null, typeof(string))),
							Expression.Equal(
								Expression.Property(parameter, nameof(PatientCompactDto.CardId)),
								Expression.Property(Expression.Constant(patient), nameof(PatientCompactDto.CardId))
							)
						),

						Expression.AndAlso(
							Expression.AndAlso(
								Expression.AndAlso(
									Expression.AndAlso(
										Expression.Equal(
											Expression.Property(parameter, nameof(PatientCompactDto.CardId)),
											Expression.Constant(null, typeof(string))
										),
										Expression.Equal(
											Expression.Property(Expression.Constant(patient), nameof(PatientCompactDto.CardId)),
											Expression.Constant(null, typeof(string))
										)
									),
									Expression.Equal(
										Expression.Property(parameter, nameof(PatientCompactDto.FirstName)),
										Expression.Property(Expression.Constant(patient), nameof(PatientCompactDto.FirstName))
									)
								),
								Expression.Equal(
									Expression.Property(parameter, nameof(PatientCompactDto.LastName)),
									Expression.Property(Expression.Constant(patient), nameof(PatientCompactDto.LastName))
								)
							),
							Expression.Equal(
								Expression.Property(parameter, nameof(PatientCompactDto.BirthDate)),
								Expression.Property(Expression.Constant(patient), nameof(PatientCompactDto.BirthDate))
							)
						)
					)
				),
				parameter
			);
		}
	}
}
