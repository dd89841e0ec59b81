/*
 * Describes media derived from another media item. It carries the shared media fields, which it
 * passes to the base constructor, plus a reference to the parent item that is set once and
 * read-only afterwards.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public sealed class ExtensionMediaInfo : MediaInfo
    {
        internal ExtensionMediaInfo(
            MediaInfo parentMedia,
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

        public MediaInfo ParentMedia { get; private set; }
    }
}
