using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    public class AnatomicRegionChangedEvent : FenterixEvent<AnatomicRegionChangedEventArgs>
    {
    }

    /// <summary>
    /// EventArgs for AnatomicRegionChanged Event
    /// </summary>
    public class AnatomicRegionChangedEventArgs : EventArgs 
    {
        /// <summary>
        /// The regions arrive as a single string, not as a collection.
        /// </summary>
        public AnatomicRegionChangedEventArgs(Guid mediaGuid, string anatomicRegions, bool wasSentFromOtherClient)
        {
            MediaGuid = mediaGuid;
            AnatomicRegions = anatomicRegions;
            WasSentFromOtherClient = wasSentFromOtherClient;
        }

        /// <summary>
        /// Media Guid
        /// </summary>
        public Guid MediaGuid { get; }

        /// <summary>
        /// Anatomic Regions
        /// </summary>
        public string AnatomicRegions { get; }

        /// <summary>
        /// Update was caused by event from another client instance (needed to avoid endless loops)
        /// </summary>
        public bool WasSentFromOtherClient { get; }
    }
}
