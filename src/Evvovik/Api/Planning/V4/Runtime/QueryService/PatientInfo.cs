using System;
using VelnoLin.Services.LockingService.Contracts;

namespace Evvovik.Api.Planning.V4.Runtime.QueryService
{
	/// <summary>
	/// Contains information about a patient required by the extension.
	/// </summary>
	/// <seealso cref="SirionaExtensionHostServices.GetAllPatients"/>
	public sealed class PatientInfo
	{
		/// <summary>
		/// Every value is stored as given, with no null checks or defaulting, so the string fields
		/// may be null.
		/// </summary>
		internal PatientInfo(Guid guid, string lastName, string firstName, Sex sex, DateTime? birthDate,
			DateTime entryDate, string insuranceNumber, string cardId, string birthplace, DateTime? latestMediaDate)
		{
			Guid = guid;
			LastName = lastName;
			FirstName = firstName;
			Sex = sex;
			BirthDate = birthDate;
			EntryDate = entryDate;
			InsuranceNumber = insuranceNumber;
			CardId = cardId;
			Birthplace = birthplace;
			LatestMediaDate = latestMediaDate;
		}

		/// <summary>
		/// Gets the patient's unique identifier.
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Gets the patient's last name.
		/// </summary>
		public string LastName { get; private set; }

		/// <summary>
		/// Gets the patient's first name.
		/// </summary>
		public string FirstName { get; private set; }

		/// <summary>
		/// Gets the patient's gender.
		/// </summary>
		public Sex Sex { get; private set; }

		/// <summary>
		/// Gets the patient's birth date.
		/// May be null if the birth date is unknown.
		/// </summary>
		public DateTime? BirthDate { get; private set; }

		/// <summary>
		/// Gets the timestamp at which the patient has been entered into the system.
		/// </summary>
		public DateTime EntryDate { get; private set; }

		/// <summary>
		/// Gets the patient's insurance number.
		/// </summary>
		public string InsuranceNumber { get; private set; }

		/// <summary>
		/// Gets the patient's card identifier.
		/// </summary>
		public string CardId { get; private set; }

		/// <summary>
		/// Gets the patient's birth place.
		/// </summary>
		public string Birthplace { get; private set; }

		/// <summary>
		/// Gets the date of the last performed acquisition of all media belonging to the patient.
		/// May be null if no media are assigned/linked to the patient.
		/// </summary>
		public DateTime? LatestMediaDate { get; private set; }
	}
}
