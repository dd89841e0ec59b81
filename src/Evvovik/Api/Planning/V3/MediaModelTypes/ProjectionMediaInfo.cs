/*
 * Describes media derived from a volume. It carries the shared base fields, and its parent is
 * typed as VolumeMediaInfo rather than any MediaInfo.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public sealed class ProjectionMediaInfo : MediaInfo
    {
        internal ProjectionMediaInfo(
            VolumeMediaInfo parentMedia,
            Guid guid,
            string name,
            DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid)
            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
            ParentMedia = parentMedia;
        }

        public VolumeMediaInfo ParentMedia { get; private set; }
    }
}
