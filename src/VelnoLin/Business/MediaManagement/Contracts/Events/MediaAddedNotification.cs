/*
 * Immutable notice of which media were added, with an optional patient guid; the constructor
 * copies the given sequence into its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Notification about media that were added.
    /// </summary>
    public class MediaAddedNotification
    {
        public MediaAddedNotification(IEnumerable<Guid> mediaList, Guid? patientGuid)
        {
            MediaList = new List<Guid>(mediaList);
            PatientGuid = patientGuid;
        }

        public IEnumerable<Guid> MediaList { get; }

        public Guid? PatientGuid { get; }

        public override string ToString()
        {
            // A null PatientGuid prints as empty, e.g. "(PatientGuid: , MediaList: (a, b)".
            return $"(PatientGuid: {PatientGuid}, MediaList: ({string.Join(", ", MediaList)})";
        }
    }
}
