/*
 * Concrete media description that adds nothing to the shared fields. It forwards every constructor
 * argument to MediaInfo, which is abstract and cannot be created directly.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public sealed class UnknownMediaInfo : MediaInfo
    {
        internal UnknownMediaInfo(
            Guid guid,
            string name,
            DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid)
            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }
    }
}
