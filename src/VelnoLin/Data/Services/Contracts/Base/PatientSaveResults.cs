/*
 * Splits the outcome of a multi-patient save into saved and unsaved PatientSaveResult sequences,
 * as a data contract.
 */
using VelnoLin.Data.Dto;

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Services.Contracts.Base
{
	[DataContract]
	public class PatientSaveResults
	{
		/// <summary>
		/// Stores both sequences by reference, without copying them.
		/// </summary>
		public PatientSaveResults(IEnumerable<PatientSaveResult> savedPatients, IEnumerable<PatientSaveResult> unsavedPatients)
		{
			SavedPatients = savedPatients;
			UnsavedPatients = unsavedPatients;
		}

		[DataMember]
		public IEnumerable<PatientSaveResult> SavedPatients { get; private set; }

		[DataMember]
		public IEnumerable<PatientSaveResult> UnsavedPatients { get; private set; }
	}
}
