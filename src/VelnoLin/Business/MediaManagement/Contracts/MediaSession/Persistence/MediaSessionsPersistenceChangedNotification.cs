/*
 * Message announcing a change to a patient's stored sessions, with the sending client, patient and
 * session Guids, and a flag telling whether available functionality is affected.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
	public class MediaSessionsPersistenceChangedNotification
	{
		public MediaSessionsPersistenceChangedNotification(string clientName, Guid patientGuid, Guid sessionGuid, bool affectsAvailableFunctionality)
		{
			ClientName = clientName;
			PatientGuid = patientGuid;
			SessionGuid = sessionGuid;
			AffectsAvailableFunctionality = affectsAvailableFunctionality;
		}

		public string ClientName { get; }
		public Guid PatientGuid { get; }
		public Guid SessionGuid { get; }

		public bool AffectsAvailableFunctionality { get; }
	}
}
