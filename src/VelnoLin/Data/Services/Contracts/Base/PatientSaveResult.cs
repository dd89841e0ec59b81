/*
 * Carries one patient with the ValidationResult of its save, as a serializable data contract.
 */
using VelnoLin.Data.Dto;

using System.Runtime.Serialization;

namespace VelnoLin.Data.Services.Contracts.Base
{
	[DataContract]
	public class PatientSaveResult
	{
		/// <summary>
		/// Stores both arguments as given, without null checks.
		/// </summary>
		public PatientSaveResult(PatientDto patient, ValidationResult validationResult)
		{
			Patient = patient;
			ValidationResult = validationResult;

		}

		[DataMember]
		public PatientDto Patient { get; private set; }

		[DataMember]
		public ValidationResult ValidationResult { get; private set; }
	}
}
