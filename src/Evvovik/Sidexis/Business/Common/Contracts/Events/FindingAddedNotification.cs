using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    /// <summary>
    /// Identifies the media that received a finding and its patient.
    /// </summary>
    public class FindingAddedNotification
    {
        public FindingAddedNotification(Guid mediaGuid, Guid patientGuid)
        {
            MediaGuid = mediaGuid;
            PatientGuid = patientGuid;
        }

        /// <summary>
        /// Gets the Guid of the added Media.
        /// </summary>
        /// <value>The media unique identifier.</value>
        public Guid MediaGuid { get; private set; }

        /// <summary>
        /// Gets the patient Unique identifier (Guid) for witch the media was created.
        /// </summary>
        /// <value>The patient unique identifier.</value>
        public Guid PatientGuid { get; private set; }
    }
}
