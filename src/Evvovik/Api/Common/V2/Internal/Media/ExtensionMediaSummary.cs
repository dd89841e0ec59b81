/*
 * Media summary for extension media. It adds nothing of its own and passes identity, name, initial
 * flag, acquisition or import time, descriptor name, anatomic regions and patient to the base
 * class.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    class ExtensionMediaSummary : MediaSummary, Evvovik.Api.Common.V2.Media.IExtensionMediaSummary
    {
        public ExtensionMediaSummary(Guid guid,
            string name, 
            bool isInitial, 
            DateTime acquisitionOrImportTimeStamp, 
            string descriptorLogicalName, 
            IEnumerable<string> anatomicRegions, 
            Guid patientGuid) 
            : base(guid, name, isInitial, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {

        }
    }
}
