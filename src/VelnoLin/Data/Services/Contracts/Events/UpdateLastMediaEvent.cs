/*
 * Defines an event whose payload gives a patient id and that patient's latest media date.
 */
using VelnoLin.Tools.Extensions.Events;
using System;

namespace VelnoLin.Data.Services.Contracts.Events
{
	public class UpdateLastMediaEvent : FenterixEvent<LastMediaUpdateArgs>
	{
	}

	public class LastMediaUpdateArgs
	{
		public LastMediaUpdateArgs(int patientId, DateTime? latestMediaDate)
		{
			PatientId = patientId;
			LatestMediaDate = latestMediaDate;
		}

		public int PatientId { get; private set; }
		/// <summary>
		/// Nullable, so the event can carry no date.
		/// </summary>
		public DateTime? LatestMediaDate { get; private set; }
	}
}
