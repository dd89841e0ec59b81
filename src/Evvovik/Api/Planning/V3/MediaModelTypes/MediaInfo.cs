/*
 * Abstract base for the descriptive fields shared by every media description: identity, display
 * name, timestamp, descriptor name, anatomic regions and owning patient. All values are set once
 * by the constructor, and every property has a private setter.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public abstract class MediaInfo
    {
        protected internal MediaInfo(
            Guid guid,
            string name,
            DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid)
        {
            Guid = guid;
            Name = name;
            AcquisitionOrImportTimeStamp = acquisitionOrImportTimeStamp;
            DescriptorLogicalName = descriptorLogicalName;
            AnatomicRegions = anatomicRegions;
            PatientGuid = patientGuid;
        }

        public Guid Guid { get; private set; }

        public string Name { get; private set; }

        public string DescriptorLogicalName { get; private set; }

        /// <summary>
        /// The given sequence reference is stored as is, so any later change to a mutable
        /// collection behind it shows through this property.
        /// </summary>
        public IEnumerable<string> AnatomicRegions { get; private set; }

        public Guid PatientGuid { get; private set; }

        public DateTime AcquisitionOrImportTimeStamp { get; private set; }
    }
}
