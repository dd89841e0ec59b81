using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public class ImportFinishedNotification
    {
        /// <summary>
        /// Throws if mediaInfos is null.
        /// </summary>
        public ImportFinishedNotification(IEnumerable<Guid> mediaInfos, Guid clientGuid, string requestingStation, bool wasBackgroundImport, Guid? patientGuid = null)
        {
            // Copied into a list so later changes to the caller's sequence do not alter the
            // notification and it is enumerated once.
            MediaInfos = mediaInfos.ToList();
            ClientGuid = clientGuid;
            RequestingStation = requestingStation;
            WasBackgroundImport = wasBackgroundImport;
            PatientGuid = patientGuid;
        }

        /// <summary>
        /// Gets the media infos.
        /// </summary>
        /// <value>
        /// The media infos.
        /// </value>
        public IEnumerable<Guid> MediaInfos { get; private set; }

        /// <summary>
        /// Gets the client unique identifier.
        /// </summary>
        /// <value>
        /// The client unique identifier.
        /// </value>
        public Guid ClientGuid { get; private set; }

        /// <summary>
        /// Gets the requesting station.
        /// </summary>
        /// <value>
        /// The requesting station.
        /// </value>
        public string RequestingStation { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [was background import].
        /// </summary>
        /// <value>
        /// <c>true</c> if [was background import]; otherwise, <c>false</c>.
        /// </value>
        public bool WasBackgroundImport { get; private set; }

        /// <summary>
        /// The patient of the media, when the sender names one.
        /// </summary>
        public Guid? PatientGuid { get; private set; }
    }
}
