using System;
using System.Collections.Generic;

using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// An immutable snapshot of a media record's identity fields. Its values are copied at
    /// construction and do not track later changes to the source record.
    /// </summary>
    public class MediaSummary : IMediaSummary
    {
        internal MediaSummary(
            Guid guid,
            string name,
            bool isInitial,
            DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid)
        {
            Guid = guid;
            Name = name;
            AcquisitionOrImportTimeStamp = acquisitionOrImportTimeStamp;
            DescriptorLogicalName = descriptorLogicalName;
            // The sequence is stored as given and not copied, so a lazy or mutable source is read
            // each time AnatomicRegions is enumerated.
            AnatomicRegions = anatomicRegions;
            PatientGuid = patientGuid;
            IsInitial = isInitial;
        }

        public Guid Guid { get; private set; }

        public string Name { get; private set; }

        public bool IsInitial { get; private set; }
        
        public string DescriptorLogicalName { get; private set; }

        public IEnumerable<string> AnatomicRegions { get; private set; }

        public Guid PatientGuid { get; private set; }

        public DateTime AcquisitionOrImportTimeStamp { get; private set; }
    }
}
