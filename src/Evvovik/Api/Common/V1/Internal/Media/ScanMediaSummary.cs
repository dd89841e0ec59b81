using System;
using System.Collections.Generic;
using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <inheritdoc cref="IScanMediaSummary"/>
    internal class ScanMediaSummary : MediaSummary, IScanMediaSummary
    {
        /// <summary>
        /// Same base fields as the raster image summary, plus an order Guid.
        /// </summary>
        internal ScanMediaSummary(
            Guid guid, 
            string name,
            bool isInitial,
            DateTime acquisitionOrImportTimeStamp, 
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid,
            Guid? orderGuid)
            : base(guid, name, isInitial, acquisitionOrImportTimeStamp,
                descriptorLogicalName, anatomicRegions, patientGuid)
        {
            // Stored as given; a null order Guid stays null for callers.
            OrderGuid = orderGuid;
        }

        /// <inheritdoc/>
        public Guid? OrderGuid { get; private set; }
    }
}
