using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.Import.Utils
{
	/// <summary>
	/// This EqualityComparer uses PatientImportInfo objects and compares them for equality
	/// The two objects should be the same, if they share the same values of FirstName, LastName and BirthDate.
	/// </summary>
	public class ConcatKeyPatientEqualityComparer : IEqualityComparer<PatientImportInfo>
	{
		/// <summary>
		/// Patients are equal when first name, last name and birth date match, however other fields
		/// differ.
		/// </summary>
		public bool Equals(PatientImportInfo x, PatientImportInfo y)
		{
			return CreateId(x).Equals(CreateId(y));
		}

		public int GetHashCode(PatientImportInfo obj)
		{
			return CreateId(obj).GetHashCode();
		}

		/// <summary>
		/// Creates a concatenated string containing the FirstName, LastName and BirthDate.
        /// The BirthDate will be replaced with an empty string, if the date is null.
		/// </summary>
		/// <param name="patient">The patient import info to create the string from.</param>
		/// <returns>A concatenated identifier in the format "FirstName_LastName_BirthDate".</returns>
		private static string CreateId(PatientImportInfo patient)
		{
			// A missing birth date yields a trailing empty part, so two patients without birth
			// date and with equal names are equal. Invariant culture keeps the key the same on
			// every machine culture.
			return $"{patient.FirstName}_{patient.LastName}_{(patient.BirthDate.HasValue ? patient.BirthDate.Value.ToString("G", CultureInfo.InvariantCulture) : string.Empty)}";
		}
	}
}
