/*
 * Pairs a media Guid with an anatomic regions string, both assigned once in the constructor.
 */
using System;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public class AnatomicRegionsChangedNotification
    {
        public AnatomicRegionsChangedNotification(Guid mediaGuid, string anatomicRegions)
        {
            MediaGuid = mediaGuid;
            AnatomicRegions = anatomicRegions;
        }

        /// <summary>
        /// Private setters leave both values read-only outside this class.
        /// </summary>
        public Guid MediaGuid { get; private set; }

        public string AnatomicRegions { get; private set; }
    }
}
